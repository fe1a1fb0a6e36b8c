/*
 * Drives one character slot in a collection UI. It shows the character's large prefab only when
 * that character is unlocked for the current user, and hides the image otherwise. It can also play
 * a one-second fade-in for an unlock, then invoke an optional callback.
 */
using SoltaVex.Services.AssetManagement;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CharacterSlot : MonoBehaviour
{
    [SerializeField]
    [WeakReference]
    private ResourcesReferenceCharacter _character;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private CanvasGroup _canvasGroup;

    public CharacterData characterData
    {
      get
      {
        return this._character.asset;
      }
    }

    public void ShowCharacterUnlock(Action onComplete = null)
    {
      this.StartCoroutine(this.CharacterUnlockSequence(onComplete));
    }

    private IEnumerator CharacterUnlockSequence(Action onComplete = null)
    {
        // The image is refreshed before the alpha is reset. `UpdateCharacterImage` sets alpha to 1
        // for unlocked characters, so setting it to 0 afterwards is what makes the fade start from
        // transparent.
        this.UpdateCharacterImage();
        this._canvasGroup.alpha = 0.0f;
        float secondsRemaining = 1f;
        while ((double) secondsRemaining > 0.0)
        {
            // Alpha rises as time remains falls. For example, with 0.75 seconds left the alpha is
            // 0.25. Alpha is forced to 1 after the loop, because the last frame can stop short of
            // full opacity.
            float ratio = secondsRemaining / 1f;
            this._canvasGroup.alpha = 1f - ratio;
            secondsRemaining -= Time.deltaTime;
            yield return (object) null;
        }
        this._canvasGroup.alpha = 1f;
        if (onComplete != null)
            onComplete();
    }

    public void UpdateCharacterImage()
    {
      if (this._character != null && (UnityEngine.Object) this._character.asset != (UnityEngine.Object) null)
      {
        // The slot also stays hidden while the data manager is not initialized, even if the
        // character would count as unlocked.
        if (DataManager.instance.isInitialized && UserData.current.IsUnlocked(UpgradeableType.Character, (IProgressData) this._character.asset, (UserProgressData) null))
        {
          this._image.enabled = true;
          CostumeDisplay.AddAndScalePrefabToTransform(this._character.asset.largePrefab, this._image.transform, true);
          this._canvasGroup.alpha = 1f;
        }
        else
        {
          this._image.sprite = (Sprite) null;
          this._image.enabled = false;
        }
      }
      else
      {
        this._image.sprite = (Sprite) null;
        this._image.enabled = false;
      }
    }
}
