/*
 * Turns a graph of GSObject instances into nested string-keyed dictionaries ready to become JSON,
 * and rebuilds that graph from LitJson JsonData. Serializing gives each GSObject a fresh GUID on
 * first visit and writes a "~refGuid" stub on every later visit, so shared and cyclic references
 * survive. Deserializing walks the tree, creates instances and records GUIDs, but queues every
 * property write; the queue runs only after the whole tree is read, so references resolve
 * regardless of the order they appear in. Enums, DateTimes and nulls are wrapped in small marker
 * dictionaries keyed with "~" names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.ThirdParty.LitJson;
using System.Reflection;
using System.Collections;
using UnityEngine;

namespace SoltaVex.GenericStore
{
    public class JSONParser : IParser
    {
		/// <summary>
		/// Result of reading one JSON node: either a ready value or the GUID of a GSObject to look
		/// up once parsing ends. An array's value holds a List of these, resolved element by
		/// element at assignment time.
		/// </summary>
		private class ReferenceOrValue {
			public object value;
			public string referenceGuid;
		}

		private class PropertyAssignment {
			public object target;
			public string propertyOrField;
			public ReferenceOrValue value;

            /// <summary>
            /// Resolves the GUID or value, then writes it through
            /// GSObject.SetProperty/SetListProperty, or by reflection for other targets. Runs only
            /// from RootDeserialize, after all GUIDs are registered.
            /// </summary>
            public void Assign(JSONParser parser) {
				GSObject gsTarget = target as GSObject;
				object obj = value.referenceGuid != null ? parser._deserializingObjectReferences[value.referenceGuid] : value.value;

                if (gsTarget != null) {
					// Array nodes arrive as List<ReferenceOrValue>; each element is resolved here,
					// so a list may mix referenced objects and plain values.
					if (obj is List<ReferenceOrValue>) {
						List<object> objList = new List<object> ();
						foreach (ReferenceOrValue refOrVal in obj as List<ReferenceOrValue>) {
							object parsedObj = refOrVal.referenceGuid != null ? parser._deserializingObjectReferences[refOrVal.referenceGuid] : refOrVal.value;
							objList.Add (parsedObj);
						} 
						gsTarget.SetListProperty (objList, propertyOrField);
					} else {
						gsTarget.SetProperty (obj, propertyOrField);
					}
				} else {
					Type type = target.GetType ();
					// The field lookup includes non-public members, while GetProperty with no
					// flags finds only public ones.
					FieldInfo fieldInfo = type.GetField(propertyOrField, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					PropertyInfo propertyInfo = type.GetProperty(propertyOrField);
					// For list-typed members a new collection of the member's declared type is
					// built with Activator, so that type needs a public parameterless constructor;
					// the incoming value is expected to be an array node.
					if ((fieldInfo != null && typeof(IList).IsAssignableFrom(fieldInfo.FieldType)) || (propertyInfo != null && typeof(IList).IsAssignableFrom(propertyInfo.PropertyType))) {
						IList list = Activator.CreateInstance(fieldInfo != null ? fieldInfo.FieldType : propertyInfo.PropertyType) as IList;
						foreach (ReferenceOrValue refOrVal in obj as List<ReferenceOrValue>) {
							list.Add (refOrVal.referenceGuid != null ? parser._deserializingObjectReferences[refOrVal.referenceGuid] : refOrVal.value);
						}
						obj = list;
					}
					// If a field and a property share the name, both are set.
					if (fieldInfo != null) {
						fieldInfo.SetValue (target, obj);
					} 
					if (propertyInfo != null) {
						propertyInfo.SetValue (target, obj, null);
					}
				}



            }
        }

		/// <summary>
		/// Writes queued by Deserialize and run in order by RootDeserialize.
		/// </summary>
		private List<PropertyAssignment> _propertiesToSet;
		/// <summary>
		/// GUID to instance map, filled as "~type" nodes are read and looked up when references are
		/// resolved.
		/// </summary>
		private Dictionary<string, GSObject> _deserializingObjectReferences;
		/// <summary>
		/// Instances already written in the current RootSerialize call, with the GUID assigned to
		/// each.
		/// </summary>
		private Dictionary<GSObject,string> _serializingObjectReferences;

		#region public
		/// <summary>
		/// Resets the queue and GUID map, so each call is independent; data must be JsonData,
		/// otherwise the cast gives null.
		/// </summary>
		public GSObject RootDeserialize<T> (T data) {
			_propertiesToSet = new List<PropertyAssignment> ();
			_deserializingObjectReferences = new Dictionary<string, GSObject> ();
			// The root node must describe a GSObject; any other kind of node makes the "as" cast
			// return null.
			GSObject returnGSObject = Deserialize (data as JsonData).value as GSObject;
			foreach (PropertyAssignment propertyAssignment in _propertiesToSet) {
                propertyAssignment.Assign (this);
			}
			return returnGSObject;
		}

		/// <summary>
		/// A fresh reference map per call means GUIDs are not reused between serializations.
		/// </summary>
		public Dictionary<string, object> RootSerialize (GSObject gsObject) {
			_serializingObjectReferences = new Dictionary<GSObject, string>();
			return SerializeGSObject (gsObject);
		}
		#endregion

		#region private
		/// <summary>
		/// Marker keys are checked in a fixed order: "~dateTicks", "~null", "~type", "~refGuid",
		/// then "~enum" with "~enumValue". An object with none of these falls through to the final
		/// null result.
		/// </summary>
		private ReferenceOrValue Deserialize(JsonData data) {
			if (data.IsObject) {
				IDictionary dictionary = data as IDictionary;
				if (dictionary != null) {
					if (dictionary.Contains ("~dateTicks")) {
						return new ReferenceOrValue () {
							value = new DateTime((long)(dictionary["~dateTicks"] as JsonData))
						};
					}
					if (dictionary.Contains ("~null")
						&& (bool)(dictionary ["~null"] as JsonData)) {
						return new ReferenceOrValue () {
							value = null
						};
					}

					if (dictionary.Contains ("~type")) {
						string typeName = (string)(dictionary ["~type"] as JsonData);
						Type type = Type.GetType (typeName);

						object instance;
						// A missing type makes Type.GetType return null, IsAssignableFrom then
						// returns false, and the FormatException below is thrown.
						if (typeof(GSObject).IsAssignableFrom (type)) {
							instance = GenericStore.instance.InstantiateType(type);

							string guid = (string)(dictionary ["~guid"] as JsonData);
							bool hasKey = _deserializingObjectReferences.ContainsKey (guid);
							// On a repeated GUID the first instance stays registered, so
							// references resolve to it, not to this one.
							if (hasKey) {
								Debug.LogWarning ("Discarded duplicate key " + guid + " for object " + (instance as GSObject));
							} else {
								_deserializingObjectReferences.Add (guid, instance as GSObject);
							}

						} else {
							// Only GSObjects are written with a type name, so no other type is made from the data.
							throw new FormatException ("Saved data names a type that is no GSObject: " + typeName);
						}

						// Every other key becomes a queued assignment on the new instance,
						// including nested values, which are read recursively now but assigned
						// later.
						foreach (object obj in dictionary.Keys) {
							string key = obj as string;
							if (key == "~type" || key == "~refGuid" || key == "~guid") {
								continue;
							}
							ReferenceOrValue referenceOrValue = Deserialize (dictionary [key] as JsonData);
							_propertiesToSet.Add (new PropertyAssignment () {
								propertyOrField = key,
								target = instance,
								value = referenceOrValue,
							});
						}
						return new ReferenceOrValue () {
							value = instance,
						};
					} 
					if (dictionary.Contains ("~refGuid")) {
						return new ReferenceOrValue () {
							referenceGuid = (string)(dictionary ["~refGuid"] as JsonData)
						};
					} 
					if (dictionary.Contains ("~enum") && dictionary.Contains ("~enumValue")) {
						Type type = Type.GetType ((string)(dictionary ["~enum"] as JsonData));
						string valueName = (string)(dictionary ["~enumValue"] as JsonData);
						object val = Enum.Parse(type, valueName);
						return new ReferenceOrValue () {
							value = val
						};
					}
				}
			}
			
			if (data.IsArray) {
				List<ReferenceOrValue> list = new List<ReferenceOrValue>();
				foreach(JsonData subData in data as IEnumerable) {
					list.Add (Deserialize(subData));
				}
				return new ReferenceOrValue () {
					value = list
				};
			}
			
			if (data.IsBoolean) {
				return new ReferenceOrValue () {
					value = (bool)data
				};
			} 
			
			// IsReal is checked before IsNatural, so 2.5 becomes a double and 7 a long; property
			// types must accept these widened forms.
			if (data.IsReal) {
				return new ReferenceOrValue () {
					value = (double)data
				};
			}
			
			if (data.IsNatural) {
				return new ReferenceOrValue () {
					value = (long)data
				};
			}
			
			if (data.IsString) {
				return new ReferenceOrValue () {
					value = (string)data
				};
			}

			return new ReferenceOrValue () {
				value = null
			};
		}
			
		private Dictionary<string, object> SerializeGSObject(GSObject gsObject) {
			// A repeat visit writes only the stub, which also stops infinite recursion on cycles.
			if (_serializingObjectReferences.ContainsKey (gsObject)) {
				return new Dictionary<string, object> () {
					{"~refGuid", _serializingObjectReferences[gsObject] }
				};
			}

			Dictionary<string, object> data = new Dictionary<string, object> ();
			string guid = System.Guid.NewGuid ().ToString ();
			data ["~type"] = gsObject.GetType ().AssemblyQualifiedName;
			data ["~guid"] = guid;
			// Registered before the data is serialized, so a child pointing back to this object
			// gets a "~refGuid" stub instead of recursing again.
			_serializingObjectReferences.Add (gsObject, guid);

			Dictionary<string, object> serializedDictionary = Serialize (gsObject.data);
			foreach (KeyValuePair<string, object> kvp in serializedDictionary) {
				data [kvp.Key] = kvp.Value;
			}

			return data;
		}

		/// <summary>
		/// Copies public fields without [NonSerialized], plus any field marked [SerializeField],
		/// into a flat dictionary; the values themselves are not serialized further.
		/// </summary>
		private Dictionary<string, object> SerializeObject(object obj) {
			Dictionary<string, object> serializedData = new Dictionary<string, object> ();
			Type type = obj.GetType ();
			IEnumerable<FieldInfo> publicFields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.Where(field => (field.IsPublic && Attribute.GetCustomAttribute(field, typeof(NonSerializedAttribute)) == null) || Attribute.GetCustomAttribute(field, typeof(SerializeField)) != null);
			foreach (FieldInfo fieldInfo in publicFields) {
				serializedData [fieldInfo.Name] = fieldInfo.GetValue (obj);
			}

			return serializedData;
		}

		/// <summary>
		/// Maps each entry by runtime type: lists are serialized element by element, GSObjects as
		/// full objects or stubs, enums as type name plus member name, DateTime as ticks, null as
		/// {"~null": true}, primitives and strings unchanged, and anything else by its fields.
		/// </summary>
		protected Dictionary<string, object> Serialize(Dictionary<string, object> data) {
			Dictionary<string, object> values = new Dictionary<string, object> ();
			foreach (KeyValuePair<string, object> kvp in data) {
				if (kvp.Value is IList) {
					List<object> serializedObjects = new List<object>();
					foreach (object obj in kvp.Value as IList) {
						if (obj is Dictionary<string, object> ) {
							serializedObjects.Add (Serialize (obj as Dictionary<string, object>));
						} else if (obj is GSObject) {
							serializedObjects.Add(SerializeGSObject(obj as GSObject));
						} else if (obj == null) {
							serializedObjects.Add (new Dictionary<string, object> () {
								{"~null", true}
							});
						} else if ((obj is ValueType) || (obj is string)) {
							serializedObjects.Add (obj);
						} else {
							serializedObjects.Add (SerializeObject (obj));
						} 
					}
					values[kvp.Key] = serializedObjects;
				} else if (kvp.Value is GSObject) {
					values[kvp.Key] = SerializeGSObject(kvp.Value as GSObject);
				} else if (kvp.Value is Enum) {
					// Enum.GetName gives null for a value matching no single named member, such as
					// a combined flags value.
					values[kvp.Key] = new Dictionary<string, object>() {
						{ "~enum", kvp.Value.GetType().AssemblyQualifiedName },
						{ "~enumValue", Enum.GetName(kvp.Value.GetType(), kvp.Value) }
					};
				} else if (kvp.Value is DateTime) {
					values[kvp.Key] = new Dictionary<string, object>() {
						{ "~dateTicks", ((DateTime)kvp.Value).Ticks },
					};
				} else if (kvp.Value == null) {
					values [kvp.Key] = new Dictionary<string, object> () {
						{"~null", true}
					};
				} else if (kvp.Value.GetType ().IsPrimitive || kvp.Value is string) {
					values [kvp.Key] = kvp.Value;
				} else {
					values [kvp.Key] = SerializeObject(kvp.Value);
				}
			}

			return values;
		}

		#endregion
	}
}
