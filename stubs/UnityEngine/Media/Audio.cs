// Stand-in for Unity's AudioClip, AudioSource and AudioListener: no sound is made. A clip has a length; a source
// plays a clip for that length (scaled by pitch; forever when looping), so isPlaying turns false when it ends.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[SerializeField] float _length;

		public float length => _length;
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip _clip;
		[SerializeField] float _volume = 1f;
		[SerializeField] float _pitch = 1f;
		[SerializeField] bool _loop;
		[System.NonSerialized] bool _playing, _paused;
		[System.NonSerialized] float _startTime, _pausedAt;

		public AudioClip clip { get => _clip; set => _clip = value; }
		public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
		public float pitch { get => _pitch; set => _pitch = value; }
		public bool loop { get => _loop; set => _loop = value; }

		float Elapsed => ((_paused ? _pausedAt : Time.time) - _startTime) * Mathf.Abs(_pitch);

		public bool isPlaying =>
			_playing && !_paused && isActiveAndEnabled && _clip != null && (_loop || Elapsed < _clip.length);

		public float time
		{
			get => _clip == null || !_playing ? 0f : _loop && _clip.length > 0f ? Elapsed % _clip.length : Mathf.Min(Elapsed, _clip.length);
			set => _startTime = (_paused ? _pausedAt : Time.time) - value / Mathf.Max(Mathf.Abs(_pitch), 1e-6f);
		}

		public void Play() { _playing = true; _paused = false; _startTime = Time.time; }
		public void Stop() { _playing = false; _paused = false; }
		public void Pause() { if (_playing && !_paused) { _paused = true; _pausedAt = Time.time; } }
		public void UnPause() { if (_paused) { _startTime += Time.time - _pausedAt; _paused = false; } }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
