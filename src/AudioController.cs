using System;
using System.Collections;
using SoundKit;
using UnityEngine;

/// <summary>
/// The game's audio: one looping background music track, stingers that duck the music, and
/// sound effects played through SoundKit. Music follows the player's music switch and effects the
/// sound-effects switch (UserData.musicOn / sfxOn); PauseAudio silences everything, as while an
/// ad plays.
/// </summary>
public class AudioController : SoltaVex.Singleton<AudioController>
{
    private AudioSource _musicSource;
    private AudioSource _stingerSource;
    private float _musicVolume = 1f;
    private float _musicDuck = 1f;
    private bool _isAudioPaused;
    private bool _isSetup;
    private Coroutine _stingerCoroutine;

    /// <summary>
    /// Raised with the new state when PauseAudio or UnPauseAudio changes it.
    /// </summary>
    public event Action<bool> onPauseChanged;

    public bool isAudioPaused
    {
        get { return _isAudioPaused; }
    }

    protected override void Awake()
    {
        base.Awake();
        _musicSource = gameObject.AddComponent<AudioSource>();
        _musicSource.loop = true;
        _stingerSource = gameObject.AddComponent<AudioSource>();
        _stingerSource.loop = false;
        if (SoundKit.SoundKit.instance == null)
        {
            gameObject.AddComponent<SoundKit.SoundKit>();
        }
    }

    /// <summary>
    /// Called once the player's data is loaded: from then on the music and sound switches apply.
    /// </summary>
    public void Setup()
    {
        if (_isSetup)
        {
            return;
        }
        _isSetup = true;
        UserData.current.onMusicChanged += HandleMusicChanged;
        UpdateMusicVolume();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_isSetup && UserData.current != null)
        {
            UserData.current.onMusicChanged -= HandleMusicChanged;
        }
    }

    private bool musicOn
    {
        get { return UserData.current == null || UserData.current.musicOn; }
    }

    private bool sfxOn
    {
        get { return UserData.current == null || UserData.current.sfxOn; }
    }

    private void HandleMusicChanged(bool isOn)
    {
        UpdateMusicVolume();
    }

    private void UpdateMusicVolume()
    {
        _musicSource.volume = musicOn ? _musicVolume * _musicDuck : 0f;
    }

    /// <summary>
    /// Replaces the background music with the clip, looping. The same clip already playing
    /// keeps playing.
    /// </summary>
    public void PlayBackgroundMusic(AudioClip clip, float volume = 1f)
    {
        _musicVolume = volume;
        if (_musicSource.clip == clip && _musicSource.isPlaying)
        {
            UpdateMusicVolume();
            return;
        }
        _musicSource.Stop();
        _musicSource.clip = clip;
        _musicSource.loop = true;
        UpdateMusicVolume();
        if (clip != null)
        {
            _musicSource.Play();
        }
    }

    public void StopBackgroundMusic()
    {
        _musicSource.Stop();
    }

    /// <summary>
    /// Plays a short music cue over the background music: the music fades out over fadeOutTime,
    /// the stinger plays, and resumeDelay seconds after it ends the music fades back in over
    /// fadeInTime.
    /// </summary>
    public void PlayStinger(AudioClip clip, float volume = 1f, float fadeOutTime = 0f, float fadeInTime = 0f, float resumeDelay = 0f)
    {
        if (clip == null)
        {
            return;
        }
        if (_stingerCoroutine != null)
        {
            StopCoroutine(_stingerCoroutine);
        }
        _stingerCoroutine = StartCoroutine(StingerCoroutine(clip, volume, fadeOutTime, fadeInTime, resumeDelay));
    }

    private IEnumerator StingerCoroutine(AudioClip clip, float volume, float fadeOutTime, float fadeInTime, float resumeDelay)
    {
        yield return FadeMusic(0f, fadeOutTime);

        _stingerSource.Stop();
        _stingerSource.clip = clip;
        _stingerSource.volume = musicOn ? volume : 0f;
        _stingerSource.Play();
        while (_stingerSource.isPlaying || _isAudioPaused)
        {
            yield return null;
        }

        if (resumeDelay > 0f)
        {
            yield return new WaitForSeconds(resumeDelay);
        }
        yield return FadeMusic(1f, fadeInTime);
        _stingerCoroutine = null;
    }

    private IEnumerator FadeMusic(float target, float duration)
    {
        float start = _musicDuck;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            _musicDuck = Mathf.Lerp(start, target, elapsed / duration);
            UpdateMusicVolume();
            yield return null;
        }
        _musicDuck = target;
        UpdateMusicVolume();
    }

    /// <summary>
    /// A sound effect; nothing plays while sound effects are off or audio is paused.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volume = 1f)
    {
        if (clip == null || !sfxOn || _isAudioPaused)
        {
            return;
        }
        SoundKit.SoundKit.instance.playSound(clip, volume);
    }

    /// <summary>
    /// A sound effect the caller keeps, to loop, seek or stop. With sound effects off it plays
    /// silent.
    /// </summary>
    public SKSound PlaySound(AudioClip clip, float volume = 1f)
    {
        return SoundKit.SoundKit.instance.playSound(clip, sfxOn ? volume : 0f);
    }

    public void PauseAudio()
    {
        SetPaused(true);
    }

    public void UnPauseAudio()
    {
        SetPaused(false);
    }

    private void SetPaused(bool paused)
    {
        if (_isAudioPaused == paused)
        {
            return;
        }
        _isAudioPaused = paused;
        AudioListener.pause = paused;
        if (paused)
        {
            _musicSource.Pause();
            _stingerSource.Pause();
        }
        else
        {
            _musicSource.UnPause();
            _stingerSource.UnPause();
        }

        Action<bool> handler = onPauseChanged;
        if (handler != null)
        {
            handler(paused);
        }
    }
}
