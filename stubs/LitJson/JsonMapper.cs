// Stand-in for the JsonMapper of the LitJson fork the game carries as SoltaVex.ThirdParty.LitJson: reading and
// writing are handed to the served LitJson package (namespace LitJson); values it parses come back as the fork's
// JsonData.
using System.Collections;

namespace SoltaVex.ThirdParty.LitJson
{
	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			return JsonData.FromPackage(global::LitJson.JsonMapper.ToObject(json));
		}

		public static T ToObject<T>(string json)
		{
			T result = global::LitJson.JsonMapper.ToObject<T>(json);
			// Nested objects and arrays inside a mapped container are the fork's JsonData, as in the fork.
			if (result is IDictionary dictionary)
			{
				foreach (object key in new ArrayList(dictionary.Keys))
				{
					if (dictionary[key] is global::LitJson.JsonData nested)
					{
						dictionary[key] = JsonData.FromPackage(nested);
					}
				}
			}
			else if (result is IList list && !list.IsFixedSize)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] is global::LitJson.JsonData nested)
					{
						list[i] = JsonData.FromPackage(nested);
					}
				}
			}
			return result;
		}

		public static string ToJson(object obj)
		{
			if (obj is JsonData data)
			{
				return data.ToJson();
			}
			return global::LitJson.JsonMapper.ToJson(obj);
		}
	}
}
