// Stand-in for Unity's TextAsset: the raw content of a text or binary file in Resources or a bundle.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this("") { }

		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }

		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		public byte[] bytes => _bytes;

		public string text => Encoding.UTF8.GetString(_bytes);

		public override string ToString() => text;
	}
}
