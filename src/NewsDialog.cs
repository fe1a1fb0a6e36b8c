/*
 * Shows a news item from NewsService and falls back to the image and text authored on the prefab
 * while loading or when there is no news. InternalSetup records those defaults, shows them and
 * then requests news; the completion or error callback decides what to show, and any item shown is
 * marked seen. Each body text change resizes the container one frame later through a single
 * restartable coroutine. Images arrive asynchronously from PictureCacheService. Views, closes and
 * link visits are reported as Mentor events.
 */
using System.Collections;
using SoltaVex;
using SoltaVex.Services.Mentor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewsDialog : DialogBase
{
    [SerializeField]
    Image _image;

    [SerializeField]
    TextMeshProUGUI _body;

    [SerializeField]
    RectTransform _bodyContainer;

    [SerializeField]
    TextMeshProUGUI _urlButtonText;

    [SerializeField]
    Button _urlButton;

    [SerializeField]
    GameObject _imageLoadingEffect;

    [System.NonSerialized]
    NewsData _openToNewsData;
    [System.NonSerialized]
    NewsData _currentNews;
    [System.NonSerialized]
    Sprite _defaultImage;
    [System.NonSerialized]
    string _defaultBodyText;
    [System.NonSerialized]
    Coroutine _delayedBodyContainerSizeCoroutine;

    /// <summary>
    /// Pass a specific item to open the dialog on it; otherwise the first item from the service is
    /// shown.
    /// </summary>
    public void Setup(NewsData openToNewsData = null)
    {
        _openToNewsData = openToNewsData;
        InternalSetup();
    }

    void InternalSetup()
    {
        ShowImageLoadingEffect(false);
        // Captured before ShowDefaultNews or any news item overwrites them, because the defaults
        // are restored from these fields.
        _defaultImage = _image.sprite;
        _defaultBodyText = _body.text;
        ShowDefaultNews();

        NewsService.instance.GetNews(HandleGetNewsComplete, HandleGetNewsError);
        _urlButton.onClick.AddListener(HandleUrlButtonClicked);
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // Reports the id of the item last shown, or "none" if no news item was displayed.
        string text = _currentNews != null ? _currentNews.id.ToString() : "none";
        Mentor.Instance.SendEvent(new TPBActionEvent("closeNews", text));
        base.OnClosed(dialog);
    }

    void HandleGetNewsComplete()
    {
        if (NewsService.instance.hasNews)
        {
            NewsData newsData = _openToNewsData ?? NewsService.instance.news[0];
            ShowNews(newsData);
        }
        else
        {
            ShowNoNews();
        }
    }

    void ShowNews(NewsData newsData)
    {
        _currentNews = newsData;
        LoadPicture(_currentNews.imageUrl);
        SetBodyText(_currentNews.text);

        // The link button appears only for items with a non-empty buttonUrl; ShowDefaultNews hides
        // it.
        bool showButton = !string.IsNullOrEmpty(_currentNews.buttonUrl);
        _urlButton.gameObject.SetActive(showButton);
        if (showButton)
        {
            _urlButtonText.text = _currentNews.buttonText;
        }

        NewsService.instance.MarkNewsAsSeen(_currentNews);

        string text = _currentNews != null ? _currentNews.id.ToString() : "none";
        Mentor.Instance.SendEvent(new TPBActionEvent("viewNews", text));
    }

    void ShowNoNews()
    {
        ShowDefaultNews();
        Mentor.Instance.SendEvent(new TPBActionEvent("viewNews", "none"));
    }

    void ShowDefaultNews()
    {
        ShowDefaultImage();
        SetBodyText(_defaultBodyText);
        _urlButton.gameObject.SetActive(false);
    }

    void SetBodyText(string text)
    {
        _body.text = text;
        _body.ForceMeshUpdate();
        // Cancels any pending resize so only the latest text's measurement is applied.
        StopDelayedBodyContainerSizeCoroutine();
        _delayedBodyContainerSizeCoroutine = StartCoroutine(DelayedSetBodyContainerSize());
    }

    void StopDelayedBodyContainerSizeCoroutine()
    {
        if (_delayedBodyContainerSizeCoroutine != null)
        {
            StopCoroutine(_delayedBodyContainerSizeCoroutine);
            _delayedBodyContainerSizeCoroutine = null;
        }
    }

    IEnumerator DelayedSetBodyContainerSize()
    {
        yield return null;

        Vector2 preferredSize = _body.GetPreferredValues();

        RectTransform bodyRectTransform = _body.GetComponent<RectTransform>();
        // Adds the body's vertical insets to its preferred height; for example, preferred 300 with
        // offsetMin.y -10 and offsetMax.y -10 gives 320.
        float bodyContainerHeight = preferredSize.y + (-bodyRectTransform.offsetMin.y) + (-bodyRectTransform.offsetMax.y);

        _bodyContainer.sizeDelta = new Vector2(_bodyContainer.sizeDelta.x, bodyContainerHeight);

        // Cleared so a later SetBodyText does not try to stop a coroutine that has already
        // finished.
        _delayedBodyContainerSizeCoroutine = null;
    }

    void ShowDefaultImage()
    {
        _image.sprite = _defaultImage;
    }

    void ShowImageLoadingEffect(bool show)
    {
        if (_imageLoadingEffect != null)
        {
            _imageLoadingEffect.SetActive(show);
        }
    }

    void HandleGetNewsError()
    {
        ShowNoNews();
    }

    void HandleUrlButtonClicked()
    {
        if (_currentNews != null && !string.IsNullOrEmpty(_currentNews.buttonUrl))
        {
            Mentor.Instance.SendEvent(new TPBActionEvent("visitNewsPage", _currentNews.buttonUrl));
            Application.OpenURL(_currentNews.buttonUrl);
        }
    }

    void LoadPicture(string url)
    {
        ShowImageLoadingEffect(true);
        PictureCacheService.instance.RequestPicture(url, HandleRequestPictureComplete, HandleRequestPictureError);
    }

    void HandleRequestPictureComplete(Sprite picture, string url)
    {
        // The loading effect is hidden on any response, including a stale one that the check below
        // discards.
        ShowImageLoadingEffect(false);

        //Prevent a lagged response from overwriting a more recent selection
        if (_currentNews.imageUrl == url)
        {
            _image.sprite = picture;
        }
    }

    /// <summary>
    /// A failed download reverts to the authored image instead of keeping the previous item's
    /// picture.
    /// </summary>
    void HandleRequestPictureError()
    {
        ShowImageLoadingEffect(false);
        ShowDefaultImage();
    }
}
