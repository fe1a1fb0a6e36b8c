// Stand-in for Unity's ScriptableObject: a data asset object; CreateInstance fills its serialized fields and runs
// Awake/OnEnable as Unity does.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(string className) =>
			CreateInstance(Types.Find(className));

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = Create(type);
			Wake(so);
			return so;
		}

		// makes the object and fills its serialized fields without waking it (asset loads fill fields first)
		internal static ScriptableObject Create(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			SerializedFields.Fill(so);
			return so;
		}

		internal static void Wake(ScriptableObject so)
		{
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
		}
	}
}
