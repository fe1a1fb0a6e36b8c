/*
 * Shows a Facebook player's profile picture on a leaderboard panel. When the rendered player is a
 * Facebook player with a picture URL, the panel hides the image, shows the loading animator and
 * asks the shared picture cache service for the picture. The success callback puts the sprite in
 * place and hides the animator. The error callback only hides the animator, so the image stays
 * disabled. ShowLoadingDisplay sets up the same hidden-image, animator-on state before the base
 * loading display.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractFacebookLeaderboardPanel : AbstractLeaderboardPanel
{
    [Header("Facebook Panel Settings")]
    [SerializeField] private Image _profilePicture;
    [SerializeField] protected Animator _loadingAnimator;

    [System.NonSerialized] private bool _profilePictureLoaded;

    public override void Show()
    {
        base.Show();
    }

    protected override void RenderPlayer(AbstractPlayer playerData, Type panelStyle)
    {
        base.RenderPlayer(playerData, panelStyle);
        // Players that are not Facebook players get only the base rendering and keep whatever
        // picture state the panel already had.
        AbstractFacebookPlayer facebookPlayerData = playerData as AbstractFacebookPlayer;
        if (facebookPlayerData != null)
        {
            RenderFacebokPlayer(facebookPlayerData);
        }
    }

    protected virtual void RenderFacebokPlayer(AbstractFacebookPlayer facebookPlayerData)
    {
        // The flag is cleared first, so every render with a non-empty URL starts a new picture
        // request.
        _profilePictureLoaded = false;
        if (!_profilePictureLoaded &&
            !string.IsNullOrEmpty(facebookPlayerData.pictureUrl))
        {
            _profilePicture.enabled = false;
            _loadingAnimator.gameObject.SetActive(true);
            PictureCacheService.instance.RequestPicture(facebookPlayerData.pictureUrl,
                                                        HandleRequestPictureSuccess,
                                                        HandleRequestPictureError);
        }
    }
    /// <summary>
    /// The null checks matter because this runs asynchronously; Unity's overloaded equality treats
    /// a destroyed component as null.
    /// </summary>
    private void HandleRequestPictureSuccess(Sprite picture, string url)
    {
        _profilePictureLoaded = true;
        if (_profilePicture != null)
        {
            _profilePicture.sprite = picture;
            _profilePicture.enabled = true;
        }
        if(_loadingAnimator != null)
        {
            _loadingAnimator.gameObject.SetActive(false);
        }
    }

    private void HandleRequestPictureError()
    {
        if (_loadingAnimator != null)
        {
            _loadingAnimator.gameObject.SetActive(false);
        }
    }

    public override void ShowLoadingDisplay(Type panelType)
    {
        if (_profilePicture != null)
        {
            _profilePicture.enabled = false;
        }
        if (_loadingAnimator != null)
        {
            _loadingAnimator.gameObject.SetActive(true);
        }
        base.ShowLoadingDisplay(panelType);
    }
}
