// Stand-in for Unity's Camera, Renderer, ParticleSystem and Mesh: nothing is rendered. The camera maps screen
// to world points as an orthographic camera at its transform; a renderer holds its materials; a particle
// system remembers whether it plays.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				// With no object tagged MainCamera this stub falls back to any Camera, unlike
				// Unity, which returns null.
				return go != null ? go.GetComponent<Camera>() : FindObjectOfType<Camera>();
			}
		}

		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f;

		Vector3 Position => transform != null ? transform.position : Vector3.zero;

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = Position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			// Always maps orthographically along fixed axes, unlike Unity, which uses the camera's
			// projection and rotation.
			return new Vector3(c.x + (position.x / Mathf.Max(1, pixelWidth) * 2f - 1f) * halfW,
				c.y + (position.y / Mathf.Max(1, pixelHeight) * 2f - 1f) * halfH, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = Position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3(((position.x - c.x) / halfW + 1f) * 0.5f * pixelWidth,
				((position.y - c.y) / halfH + 1f) * 0.5f * pixelHeight, position.z - c.z);
		}
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] _materials = new Material[0];

		public Material[] sharedMaterials => (Material[])_materials.Clone();
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() => Play(true);
		public void Play(bool withChildren) => Each(withChildren, p => p.isPlaying = true);

		void Each(bool withChildren, System.Action<ParticleSystem> act)
		{
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
			else act(this);
		}
	}

	public sealed class Mesh : Object { }
}
