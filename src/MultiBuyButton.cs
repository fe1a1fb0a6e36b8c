/*
 * A store button that advances the multi-buy state through MultiBuyService on each press. It shows
 * the x1 sprite for the x1 state and the max sprite for any other state, and redraws whenever the
 * service reports a change.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button to change between x1/MAX in the store screen.
/// </summary>
public class MultiBuyButton : MonoBehaviour
{
    #region Editor
    [SerializeField]
    Sprite _x1Sprite;
    [SerializeField]
    Sprite _maxSprite;
    #endregion

    //Private
    Image _image;
    Button _button;

	void Start () {
        MultiBuyService.instance.OnMultiBuyStateChanged += UpdateImage;

        _image = GetComponent<Image>();
        _button = GetComponent<Button>();
        UpdateImage();
    }

    void OnDestroy()
    {
        MultiBuyService.instance.OnMultiBuyStateChanged -= UpdateImage;
    }

    public void OnButtonPressed()
    {
        MultiBuyService.instance.Next();
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1.0f);
    }

    private void UpdateImage()
    {
        _image.sprite = MultiBuyService.instance.multiBuyState == MultiBuyState.x1 ? _x1Sprite : _maxSprite;
    }

    public void Show(bool show)
    {
        _button.interactable = show;
        // A zero duration applies the alpha at once. Show needs Start to have run first, since
        // _button and _image are assigned there.
        _image.CrossFadeAlpha(show ? 1 : 0, 0f, true);
    }
}
