/*
 * Shows one business's card progress toward an upgrade: its icon, owned versus required count, a
 * rarity-coloured frame, name and level. Setup must run before the press handler, which opens a
 * card item dialog from the stored data.
 */
#region Using Directives

using TMPro;
using UnityEngine;
using UnityEngine.UI;



#endregion



public class UpgradeCardSlot : MonoBehaviour {
	

	#region Properties

	[SerializeField]
	private Image _panel;
    [SerializeField]
    private Image _icon;
	[SerializeField]
    private ProgressBar _progressBar;
	[SerializeField]
    private TextMeshProUGUI _amountText;
	[SerializeField]
    private Material _grayscaleMaterial;
	[SerializeField]
    private TextMeshProUGUI _cardLevel;
	[SerializeField]
	private Image _cardNameBackdrop;
	[SerializeField]
    private TextMeshProUGUI _cardName;
	[SerializeField]
	private Sprite _commonBackground;
	[SerializeField]
	private Sprite _commonTitle;
	[SerializeField] 
    private Sprite _rareBackground;
	[SerializeField]
	private Sprite _rareTitle;
	[SerializeField] 
    private Sprite _epicBackground;
	[SerializeField]
	private Sprite _epicTitle;

	private Business _business;
	private IProgressData _dataAsset;

	#endregion

	public void Setup(Business business, int amountRequired, bool isDim) {
		_business = business;
		_dataAsset = _business.businessData;

		// Zero or fewer required cards hides the slot, but the frame, name and level below are
		// still set.
		if (amountRequired > 0) {
			gameObject.SetActive(true);

			int availableCards = UserData.current.cards.GetCardAmount(_dataAsset.GetLegacyCardType());
			_icon.sprite = _dataAsset.GetDisplayIcon();
			_amountText.text = string.Format("{0}/{1}", availableCards, amountRequired);
			// Float division: 3 owned of 6 required gives 0.5, and owning more than required gives
			// a value above 1.
			_progressBar.progress = (float)availableCards / (float)amountRequired;
		} else {
			gameObject.SetActive(false);
		}

		switch (_business.GetRarity())
		{
			case ItemRarity.Common:
				_panel.sprite = _commonBackground;
				_cardNameBackdrop.sprite = _commonTitle;
				break;
			case ItemRarity.Rare:
				_panel.sprite = _rareBackground;
				_cardNameBackdrop.sprite = _rareTitle;
				break;
			case ItemRarity.Epic:
				_panel.sprite = _epicBackground;
				_cardNameBackdrop.sprite = _epicTitle;
				break;
			// Legendary reuses the epic sprites. A rarity without a case keeps whatever sprites
			// are already set.
			case ItemRarity.Legendary:
				_panel.sprite = _epicBackground;
				_cardNameBackdrop.sprite = _epicTitle;
				break;
		}
		
		_cardName.text = _dataAsset.GetDisplayName();
		_cardLevel.text = _business.GetUpgradeLevel().ToString();
	}

	private void OnDestroy() {
		_dataAsset = null;
	}

	public void HandleCardSlotPressed() {
		ScreenManager.instance.ShowDialogAsync<UpgradeCardItemDialog>("UpgradeCardItemDialog", true, false, dialog => { dialog.Show(_dataAsset.GetDisplayName(), _dataAsset.GetDisplayIcon()); });
	}
}
