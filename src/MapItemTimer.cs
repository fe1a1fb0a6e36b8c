using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// Drives the payout text, progress ring, glow and permanent-bonus animation of one map item.
/// Subclasses supply the economy data.
/// </summary>
public abstract class MapItemTimer : MonoBehaviour
{
#region Inspector Variables
	// this is the object that you see in the city that is the current "map-item". For example in the Den district, this is the chair that is highlighted at the start of the tutorial.
	[SerializeField] protected GameObject _payoutCapsule;
	// this text displays the amount of money the Map Item will earn in the city
	[SerializeField] protected TMPro.TextMeshProUGUI _payoutText;
	// The circle around the map item that indicates the building's completion percentage
	[SerializeField] protected Image _progressRing;
	[SerializeField] protected Sprite _normalRingSprite;
	[SerializeField] protected Sprite _fullRingSprite;
	[SerializeField] protected GameObject _pointerSprite;
	[SerializeField] protected GameObject _pointerSpriteLg;
	// this object is a green rect that animates in and out of place when the user earns multiplier upgrades
	[SerializeField, FormerlySerializedAs("_businessIcon")] protected GameObject _mapItemIcon;
	// this is a money icon that is enabled on map item permanent bonuses.
	[SerializeField] protected GameObject _cashIcon;
	[SerializeField] protected TMPro.TextMeshProUGUI _breakpointMultiplierText;

	// these texts are only used on permanent multipliers that occur after a permanent breakpoint
	// _permanentMultiplierText will be used in the state where the multiplier graphic elevates up
	[SerializeField] protected TMPro.TextMeshProUGUI _permanentMultiplierText;
	// _oldPermanentMultiplierText will be used in the state where the multiplier graphic is fading out
	[SerializeField] protected TMPro.TextMeshProUGUI _oldPermanentMultiplierText;
	[SerializeField] protected Animator _animator;
#endregion

#region Instance Variables
	// used for displaying the timer finished animation.
	private bool _permanentDisplayDone;
	// this number represents an amount that is higher than the actual unclaimed payout. It is determined by server data and permanentBonuses.
	private double _payoutDisplayOverride;
	private BusinessTimerGlowEffect _fastBizGlowEffect;
#endregion

	public bool permanentDisplayDone { get { return _permanentDisplayDone; } set { _permanentDisplayDone = value; } }
	public double payoutDisplayOverride { get { return _payoutDisplayOverride; } set { _payoutDisplayOverride = value; } }

	protected abstract Sprite GetMapItemIcon();
	protected abstract double GetMapItemPayout();
	protected abstract int GetMapItemLevel();
	protected abstract double GetTimerReductionMultiplier();
	protected abstract double GetTimerDuration();
	protected abstract float GetTimerCompletePercent();
	protected abstract bool IsMapItemBuilt();
	protected abstract bool IsTimerComplete();
	protected abstract bool IsTimerInProgress();
	public event System.Action onTimerComplete;
	// Override this in a subclass to define when an item can auto-complete
	protected abstract bool MapItemCanAutoComplete(double timerDuration);
	protected abstract bool HasValidStaticData();

	// Caching fields
	private double _cachedTimerDuration = -1.0;
	private int _cachedUpgradeableLevel = -1;
	private double _cachedTimerReductionMultiplier = -1.0;

	// Subclasses can hook into the timer dependencies (i.e. GetMapItemLevel, IsMapItemBuilt, GetTimerReductionMultiplier) and indicate the timer's dependency has changed by setting true
	protected bool _isTimerEconomyDependencyDirty = true;

	public void Setup()
	{
		onTimerComplete += HandleTimerComplete;
		// Starts true so HandleTimerComplete may play the pulse until a permanent bonus begins.
		_permanentDisplayDone = true;

		// Handling setting ring sprite initially
		// the progress ring can have the "Full" timer state in a few scenarios. The timer could be in that state when completed, or the fast biz could already be "time complete" before the user visited the map
		if(IsMapItemBuilt())
		{
			// If the item is built but neither in progress nor complete, the ring keeps its
			// serialized state.
			if(IsTimerInProgress())
			{
				_progressRing.fillAmount = GetTimerCompletePercent();
				_progressRing.sprite = _normalRingSprite;
			}
			else if(IsTimerComplete())
			{
				_progressRing.fillAmount = 1.0f;
				_progressRing.sprite = _fullRingSprite;
			}
		}
		else
		{
			// Business isn't built - set ring sprite to normal (so that it's ready) #17154
			_progressRing.sprite = _normalRingSprite;
		}

		_mapItemIcon.SetActive(true);
		Image iconImage = _mapItemIcon.GetComponent<Image>();
		iconImage.sprite = GetMapItemIcon();

		Image cashIcon = _cashIcon.GetComponent<Image>();
		cashIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);
		// The cash icon stays hidden here. PlayPermanentBonus swaps its sprite for the perk icon.
		_cashIcon.SetActive(false);

		_fastBizGlowEffect = GetComponentInChildren<BusinessTimerGlowEffect>();
	}

	protected virtual void OnDestroy()
	{
		onTimerComplete -= HandleTimerComplete;
	}

	protected void InvokeOnTimerComplete()
	{
		if(null != onTimerComplete) { onTimerComplete.Invoke(); }
	}

	public void PlayPermanentBonus(UpgradePerkType upgradePerkType, double multiplier, double oldMultiplier, bool showDecimals)
	{
		Sprite icon = null;
		// Perk types not listed leave the icon null.
		switch(upgradePerkType)
		{
		case UpgradePerkType.Payout:
			icon = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);
			break;
		case UpgradePerkType.TimerReduction:
			icon = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
			break;
		case UpgradePerkType.Discount:
			icon = DataManager.instance.coreConfigurationData.discountPerkIcon.asset;
			break;
		case UpgradePerkType.TapPower:
			icon = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
			break;
		}

		PlayPermanentBonus(icon, multiplier, oldMultiplier, showDecimals);
	}

	/// <summary>
	/// Hides the capsule and blocks the pulse until FinishPermanentDisplay. For example, 3 over 2
	/// shows "x3" rising and "x2" fading.
	/// </summary>
	public void PlayPermanentBonus(Sprite icon, double newValue, double oldValue, bool showDecimals)
	{
		ShowPayoutCapsule(false);

		// get us drawn on top of peers
		this.transform.SetAsLastSibling();

		bool abbreviate = !showDecimals;

		_permanentDisplayDone = false;

		_permanentMultiplierText.text = "x" + FormattingUtilities.GetFormattedMultiplier(newValue, abbreviate);
		_oldPermanentMultiplierText.text = "x" + FormattingUtilities.GetFormattedMultiplier(oldValue, abbreviate);

		Image cashIcon = _cashIcon.GetComponent<Image>();
		cashIcon.preserveAspect = true;
		cashIcon.sprite = icon;

		// The trigger name must match a parameter in the Animator controller.
		_animator.SetTrigger("UpgradeStart");
	}

	/// <summary>
	/// The large pointer is the inverse of the capsule. The small pointer follows the capsule.
	/// </summary>
	public void ShowPayoutCapsule(bool show)
	{
		// this is the object that you see in the city that is the current "map-item". For example in the Den district, this is the chair that is highlighted at the start of the tutorial.
		if(null != _payoutCapsule)
		{
			_payoutCapsule.SetActive(show);
		}

		if(null != _pointerSpriteLg)
		{
			_pointerSpriteLg.SetActive(!show);
		}

		if(null != _pointerSprite)
		{
			_pointerSprite.SetActive(show);
		}
	}

	public void UpdateDisplay()
	{
		// A positive override wins. Zero or a negative value falls back to the real payout.
		if(_payoutDisplayOverride > 0)
		{
			_payoutText.text = FormattingUtilities.GetFormattedNumber(_payoutDisplayOverride, true);
		}
		else
		{
			_payoutText.text = FormattingUtilities.GetFormattedNumber(GetMapItemPayout(), true);
		}
	}

	protected void HandleTimerComplete()
	{
		// The item timer should only have a pulse animation while on the "Collect!" state.
		if(_permanentDisplayDone && null != _animator && _animator.isActiveAndEnabled)
		{
			_animator.SetTrigger("Pulse");
		}

		_progressRing.fillAmount = 1.0f;
		_progressRing.sprite = _fullRingSprite;
	}

	public void FinishPermanentDisplay()
	{
		// Cleared before UpdateDisplay so the real payout is shown again.
		_payoutDisplayOverride = 0; // clear out display override
		UpdateDisplay();

		// An unbuilt item stays without a capsule.
		if(null != _payoutCapsule && IsMapItemBuilt())
		{
			_payoutCapsule.SetActive(true);
		}

		// Set last, so a timer completing earlier still skips the pulse.
		_permanentDisplayDone = true;
	}

	protected virtual void Update () {
		// if nobody is home, this map item isn't even complete
		if(IsMapItemBuilt())
		{
			if(!HasValidStaticData())
			{
				return;
			}

			double timerReductionMultiplier = GetTimerReductionMultiplier();
			int level = GetMapItemLevel();

			bool isLevelDirty = _cachedUpgradeableLevel != level;
			// The 0.01 tolerance ignores tiny drifts. A change from 0.5 to 0.505 keeps the cached
			// duration, while 0.5 to 0.52 recomputes it.
			bool isReductionMultiplierDirty = System.Math.Abs(_cachedTimerReductionMultiplier - timerReductionMultiplier) > 0.01f;
			bool isTimerDurationUninitialized = _cachedTimerDuration < 0.0;

			// Update the payout duration if timer dependencies change or still uninitialized
			bool isTimerDependencyDirty = isLevelDirty || isReductionMultiplierDirty || _isTimerEconomyDependencyDirty || isTimerDurationUninitialized;
			if (isTimerDependencyDirty)
			{
				_cachedUpgradeableLevel = level;
				_cachedTimerReductionMultiplier = timerReductionMultiplier;
				_isTimerEconomyDependencyDirty = false;
				_cachedTimerDuration = GetTimerDuration();
			}

			// Checked before the in-progress state so the full ring and glow take priority.
			if(MapItemCanAutoComplete(_cachedTimerDuration))
			{
				// if the timer is "full" but still has yet to realize that fact, completely fill the ring and show the ring GUI if they didn't already. Just a visual effect to make the auto-cash-in utility look more hands-on
				_progressRing.fillAmount = 1.0f;
				_progressRing.sprite = _fullRingSprite;

				if(_fastBizGlowEffect != null) {
					_fastBizGlowEffect.ShowGlow();
				}
			}
			else if(IsTimerInProgress())
			{
				// 'countdown in progress' state is normal (just visual state)
				if(_progressRing.sprite != _normalRingSprite)
				{
					_progressRing.sprite = _normalRingSprite;
				}

				_progressRing.fillAmount = GetTimerCompletePercent();
			}
			else if(IsTimerComplete())
			{
				// Only the fill is set. The full sprite comes from HandleTimerComplete or Setup.
				_progressRing.fillAmount = 1.0f;
			}
		}
		else
		{
			// 0.0 is not below zero, so once built the duration is recomputed only when the level,
			// multiplier or dirty flag differ.
			_cachedTimerDuration = 0.0;
			_progressRing.sprite = _normalRingSprite;
			_progressRing.fillAmount = 0.0f;
		}
	}
}
