// Stand-in for Unity's WWWForm: form fields encoded as application/x-www-form-urlencoded (names and values
// escaped as WWW.EscapeURL does: lower-case hex, space as '+').
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

		public Dictionary<string, string> headers =>
			new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in _fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
