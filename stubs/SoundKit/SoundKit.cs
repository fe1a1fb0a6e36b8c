// Stand-in for the SoundKit audio library (namespace SoundKit: the SoundKit component and its SKSound): a scene
// component whose instance plays clips, each sound on an AudioSource of its own, reused once it has stopped.
using System.Collections.Generic;
using UnityEngine;

namespace SoundKit
{
	public class SoundKit : MonoBehaviour
	{
		public static SoundKit instance;

		readonly List<SKSound> _sounds = new List<SKSound>();

		void Awake()
		{
			instance = this;
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		public SKSound playSound(AudioClip audioClip, float volume)
		{
			SKSound sound = _sounds.Find(s => !s.audioSource.isPlaying);
			if (sound == null)
			{
				sound = new SKSound(gameObject.AddComponent<AudioSource>());
				_sounds.Add(sound);
			}
			AudioSource source = sound.audioSource;
			source.clip = audioClip;
			source.volume = volume;
			source.loop = false;
			source.time = 0f;
			source.Play();
			return sound;
		}
	}

	public class SKSound
	{
		public SKSound(AudioSource audioSource)
		{
			this.audioSource = audioSource;
		}

		public AudioSource audioSource { get; }

		public SKSound setLoop(bool shouldLoop)
		{
			audioSource.loop = shouldLoop;
			return this;
		}

		public SKSound setTime(float time)
		{
			audioSource.time = time;
			return this;
		}

		public void stop()
		{
			audioSource.Stop();
		}
	}
}
