using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD button of the live promo. Its container (which carries the Button) is shown while
/// PromoService or GlobalPromoService has an active promo; the season's own promo is shown before
/// the server promo. A tap activates a NEW promo, which starts its countdown and schedules its
/// notifications, and opens the promo dialog. While the promo runs, the timer text shows the time
/// left.
/// </summary>
public class PromoAttract : MonoBehaviour
{
    private const float TIMER_UPDATE_SECONDS = 1f;

    [SerializeField]
    private GameObject _container;

    [SerializeField]
    private TextMeshProUGUI _timerText;

    private Promo _promo;
    private Promo _seasonPromo;
    private Promo _globalPromo;
    private bool _isSubscribedToPromoService;
    private bool _isSubscribedToGlobalPromoService;
    private Coroutine _timerCoroutine;

    public GameObject container
    {
        get { return _container; }
    }

    private void Awake()
    {
        Button button = _container != null ? _container.GetComponent<Button>() : null;
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClicked);
        }
        ShowPromo(null);
    }

    private void Start()
    {
        StartCoroutine(SubscribeToPromoService());
        StartCoroutine(SubscribeToGlobalPromoService());
    }

    private void OnDestroy()
    {
        if (_isSubscribedToPromoService && PromoService.instance != null)
        {
            PromoService.instance.OnPromoDataRefresh -= HandlePromoDataRefresh;
        }
        if (_isSubscribedToGlobalPromoService && GlobalPromoService.instance != null)
        {
            GlobalPromoService.instance.OnGlobalPromoDataRefresh -= HandleGlobalPromoDataRefresh;
        }
    }

    /// <summary>
    /// The promo services may wake after the HUD, so each subscription waits for its service.
    /// </summary>
    private IEnumerator SubscribeToPromoService()
    {
        yield return new WaitUntil(() => PromoService.instance != null);

        PromoService.instance.OnPromoDataRefresh += HandlePromoDataRefresh;
        _isSubscribedToPromoService = true;
        HandlePromoDataRefresh(PromoService.instance.GetActivePromo(), PromoService.instance.GetAllActivePromos());
    }

    private IEnumerator SubscribeToGlobalPromoService()
    {
        yield return new WaitUntil(() => GlobalPromoService.instance != null);

        GlobalPromoService.instance.OnGlobalPromoDataRefresh += HandleGlobalPromoDataRefresh;
        _isSubscribedToGlobalPromoService = true;
        HandleGlobalPromoDataRefresh(GlobalPromoService.instance.GetActiveGlobalPromo(), null);
    }

    private void HandlePromoDataRefresh(Promo activePromo, List<Promo> allPromos)
    {
        _seasonPromo = activePromo;
        ShowPromo(_seasonPromo ?? _globalPromo);
    }

    private void HandleGlobalPromoDataRefresh(Promo activePromo, List<Promo> allPromos)
    {
        _globalPromo = activePromo;
        ShowPromo(_seasonPromo ?? _globalPromo);
    }

    private void ShowPromo(Promo promo)
    {
        _promo = promo;

        if (_container != null)
        {
            _container.SetActive(_promo != null);
        }

        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
            _timerCoroutine = null;
        }

        UpdateTimerText();
        if (_promo != null && gameObject.activeInHierarchy)
        {
            _timerCoroutine = StartCoroutine(UpdateTimer());
        }
    }

    private IEnumerator UpdateTimer()
    {
        while (_promo != null)
        {
            yield return new WaitForSeconds(TIMER_UPDATE_SECONDS);
            UpdateTimerText();
        }
    }

    /// <summary>
    /// Shows the time left of a running (activated, not expired) timed promo, else nothing.
    /// </summary>
    private void UpdateTimerText()
    {
        if (_timerText == null)
        {
            return;
        }

        bool isRunning = _promo != null && _promo.state == PromoRepoState.ACTIVATED && !_promo.IsPromoExpired();
        _timerText.text = isRunning ? FormattingUtilities.GetFormattedFriendlyTime(_promo.GetTimeRemaining()) : string.Empty;
    }

    public void OnButtonClicked()
    {
        Promo promo = _promo;
        if (promo == null)
        {
            return;
        }

        // The promo dialog counts down from the activation time, so a promo is activated the
        // first time it is opened.
        if (promo.state == PromoRepoState.NEW)
        {
            PromoService.instance.ActivatePromo(promo);
        }

        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1.0f);
        PromoService.instance.ShowPromoDialogAsync(null, promo);
    }
}
