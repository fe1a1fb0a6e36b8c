// Stand-in for Unity's Shader and Material: a shader is known by name (Shader.Find gives the one shader of that
// name); a material holds its shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (_byName)
			{
				if (!_byName.TryGetValue(name, out Shader s) || s == null) _byName[name] = s = new Shader { name = name };
				return s;
			}
		}
	}

	public class Material : Object
	{
		[SerializeField] Shader _shader;
		// property values; a copy (Instantiate) shares them until it first writes (copy on write, by owner id)
		[System.NonSerialized] Dictionary<string, float> _floats = new Dictionary<string, float>();
		[System.NonSerialized] Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		[System.NonSerialized] int _owner;

		// a material made without a shader (a blank asset) uses Unity's default, "Standard"
		Material() { }

		public Material(Shader shader) { _shader = shader; }

		public Material(Material source)
		{
			_shader = source._shader;
			name = source.name;
			foreach (var p in source._floats) _floats[p.Key] = p.Value;
			foreach (var p in source._colors) _colors[p.Key] = p.Value;
		}

		public Shader shader
		{
			get => _shader != null ? _shader : (_shader = Shader.Find("Standard"));
			set => _shader = value;
		}

		void Own()
		{
			if (_owner == GetInstanceID()) return;
			_owner = GetInstanceID();
			_floats = new Dictionary<string, float>(_floats);
			_colors = new Dictionary<string, Color>(_colors);
		}

		public void SetFloat(string name, float value) { Own(); _floats[name] = value; }
		public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;
		public void SetColor(string name, Color value) { Own(); _colors[name] = value; }
	}
}
