/*
 * Defines one step of an intro sequence as a ScriptableObject, plus a serializable asset reference
 * to it. Execute creates the step's prefab under a given parent and applies the step's
 * background-music action. It stops the previous tap sound if it is still playing, moves the next
 * button and may start this step's tap sound, which it returns so the caller can pass it to the
 * next step. Unload destroys the created instance.
 */
using SoltaVex.Services.AssetManagement;
using System;
using UnityEngine;
using SoundKit;

[Serializable]
public class AssetReferenceIntroSequenceData : AssetReference<IntroSequenceData> { }

[CreateAssetMenu(menuName = "Data/Intro Sequence Data")]
public class IntroSequenceData : ScriptableObject
{
    /// <summary>
    /// Chooses what happens to background music when this step starts: stop it, leave it playing,
    /// or switch to _bgAudio.
    /// </summary>
    enum TapAction
    {
        StopBG,
        ContinueBG,
        PlayNewBG
    }

    [SerializeField] [WeakReference] private AssetReferencePrefab _prefab;
    [SerializeField] private TapAction _tapAction;
    [SerializeField] [WeakReference] private AssetReferenceAudioClip _bgAudio;
    [SerializeField] [WeakReference] private AssetReferenceAudioClip _tapAudio;
    [SerializeField] private bool _isLoopingTapAudio;
    /// <summary>
    /// Holds the instance created by Execute so Unload can destroy it; it is not serialized.
    /// </summary>
    [NonSerialized] private GameObject _gameObject;

    [SerializeField] [Range(0f, 1f)] private float _bgVolume = 1f;
    [SerializeField] [Range(0f, 1f)] private float _tapVolume = 1f;

    [SerializeField] private Vector2 _nextButtonPosition = Vector2.zero;

    /// <summary>
    /// This action is called when the IntroSequence moves on to the next
    /// intro sequence step.
    /// </summary>
    /// <returns>SKSound that was last played by taping the screen.</returns>
    /// <param name="currentTapSound">The last sound tapped.</param>
    /// <param name="prefabParent">Parent transform for the step's prefab.</param>
    public SKSound Execute(SKSound currentTapSound, Transform prefabParent, RectTransform nextButton)
    {
        _gameObject = GameObject.Instantiate(_prefab.asset);
        // Passing false keeps the prefab's local layout instead of its world position, which
        // matters for UI under a canvas.
        _gameObject.transform.SetParent(prefabParent, false);

        switch (_tapAction)
        {
            case TapAction.StopBG:
                AudioController.instance.StopBackgroundMusic();
                break;

            case TapAction.ContinueBG:
                break;

            case TapAction.PlayNewBG:
                // A missing or unloaded clip leaves the current background music playing.
                if(_bgAudio != null && _bgAudio.asset != null)
                {
                    AudioController.instance.PlayBackgroundMusic(_bgAudio.asset, _bgVolume);
                }
                break;
        }

        if(currentTapSound != null && currentTapSound.audioSource.isPlaying)
        {
            currentTapSound.stop();
        }
        nextButton.anchoredPosition = _nextButtonPosition;
        if (_tapAudio != null && _tapAudio.asset != null)
        {
            SKSound loopAudio = AudioController.instance.PlaySound(_tapAudio.asset, _tapVolume);
            // When there is no tap clip, null is returned, and the next step then has no sound to
            // stop.
            return loopAudio.setLoop(_isLoopingTapAudio);
        }
        return null;
    }

    public void Unload()
    {
        if (_gameObject != null)
        {
            GameObject.Destroy(_gameObject);
        }
        _gameObject = null;
    }

}
