/*
 * Drives one row of a perk list. The row shows the perk's source icon and name, an influence icon,
 * an icon for the perk type, and the current multiplier, plus the next multiplier when it is
 * higher. Each setter works on its own. Several references are null-checked so a prefab variant
 * can leave them out. SetupAsBlank turns the row into an empty, faded panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CostumePerkItem : MonoBehaviour, IPageable
{
	#region private fields

	[SerializeField]
	private Image _panel;

	[SerializeField, Range(0, 1)]
	private float _panelAlphaWhenBlank;

	[SerializeField]
	private Image _sourceIcon;

	[SerializeField]
	private GameObject _costumeIcon;

	[SerializeField]
	private TextMeshProUGUI _sourceNameText;

	[SerializeField]
	private Image _influenceIcon;

	[SerializeField]
	private Image _multiplierTypeIcon;

	[SerializeField]
	private TextMeshProUGUI _currentValue;

	[SerializeField]
	private GameObject _arrow;

	[SerializeField]
	private TextMeshProUGUI _nextValue;

	#endregion
	
	#region public methods

	public void SetupAsBlank()
	{
		// Hides every direct child, then reactivates only the panel and lowers its alpha while
		// keeping its RGB.
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}

		_panel.gameObject.SetActive(true);
		_panel.color = new Color(_panel.color.r, _panel.color.g, _panel.color.b, _panelAlphaWhenBlank);
	}

	public void SetInfluenceIcon(Sprite icon)
	{
		_influenceIcon.sprite = icon;
	}

	public void SetInfluenceTypeIcon(UpgradePerkType perkType)
	{
		// TapPower hides the type icon. Payout shows the cash currency sprite, and TimerReduction
		// shows the timer icon. Any other perk type throws.
		switch (perkType)
		{
			case UpgradePerkType.TapPower:
				_multiplierTypeIcon.gameObject.SetActive(false);
				break;
			case UpgradePerkType.Payout:
				_multiplierTypeIcon.gameObject.SetActive(true);
				_multiplierTypeIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);
				break;
			case UpgradePerkType.TimerReduction:
			    _multiplierTypeIcon.gameObject.SetActive(true);
			    _multiplierTypeIcon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
				break;
			default:
				throw new System.NotImplementedException();
		}
	}
	
	public void SetMultipliers(double currentLevelMult, double nextLevelMult, bool isUpgradedWhenShowUp = false)
	{
		// True only when next is strictly greater, so equal multipliers hide the arrow and the
		// next value.
		var isUpgrade = nextLevelMult > currentLevelMult;

		if (_currentValue != null)
		{
			// Shown as "x" followed by the formatted multiplier.
			_currentValue.text = $"x{FormattingUtilities.GetFormattedMultiplier(currentLevelMult)}";
		}

		if (_arrow != null)
		{
			_arrow.SetActive(isUpgrade);
		}

		if (_nextValue != null)
		{
			_nextValue.gameObject.SetActive(isUpgrade);
			// The text is updated even while hidden.
			_nextValue.text = $"x{FormattingUtilities.GetFormattedMultiplier(nextLevelMult)}";
		}

		// Plays only for a real upgrade when the caller asks for it. Both value texts must then
		// carry a CostumeBonusEffect, and the first Animator found in this object or its children
		// receives the "Scale" trigger.
		if (isUpgrade && isUpgradedWhenShowUp && _currentValue != null && _nextValue != null)
		{
			Animator animator = null;
			animator = GetComponentInChildren<Animator>();

			if (animator != null)
			{
				animator.SetTrigger("Scale");
			}
		
			_currentValue.gameObject.GetComponent<CostumeBonusEffect>().StartEffect();
			_nextValue.gameObject.GetComponent<CostumeBonusEffect>().StartEffect();
		}


	}

	public void SetSourceIcon(Sprite icon = null, bool flip = false)
	{
		if (_sourceIcon == null)
		{
			return;
		}

		// A null icon hides the source icon instead of clearing its sprite.
		if (icon == null)
		{
			_sourceIcon.gameObject.SetActive(false);
		}
		else
		{
			_sourceIcon.gameObject.SetActive(true);
			_sourceIcon.sprite = icon;
			// A flip mirrors the icon horizontally through a negative x scale and otherwise resets
			// the scale to one.
			_sourceIcon.gameObject.transform.localScale = flip ? new Vector3(-1, 1, 1) : Vector3.one;
		}
	}

	public void SetSourceName(string displayName)
	{
		if (_sourceNameText != null)
		{
			// Uppercased with the current culture's rules.
			_sourceNameText.text = displayName.ToUpper();
		}
	}

	public void ToggleCostumeSubIcon(bool show)
	{
		if (_costumeIcon != null)
		{
			_costumeIcon.SetActive(show);
		}
	}

	#endregion
}
