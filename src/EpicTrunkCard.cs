/*
 * Shows one seasonal store trunk as a card and opens its purchase confirmation when the card is
 * tapped. Setup stores the crate entry and a callback, then Refresh fills in the texts and the
 * hint slots from the crate's data and the current user's unlocks. Refresh ends by calling
 * UpdateNotifications, so the affordability icon is updated with everything else. OnScreenEnter
 * calls Refresh again, so unlock states and affordability follow the user's latest progress. The
 * stored callback is never invoked here; it is only handed on to the confirmation dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EpicTrunkCard : MonoBehaviour, IStoreTrunkCardDisplay
{
    [SerializeField]
    private TextMeshProUGUI _trunkNameText;
    [SerializeField]
    private TextMeshProUGUI _cardQuantityText;
    [SerializeField]
    private TextMeshProUGUI _cashQuantityText;
    [SerializeField]
    private Image _cashImage;
    [SerializeField]
    private TextMeshProUGUI _liquorQuantityText;
    [SerializeField]
    private Image _liquorImage;
    [SerializeField]
    private UnlockableContent[] _unlockables;
    [SerializeField]
    private GameObject _unlockFrame;
    [SerializeField]
    private TextMeshProUGUI _chanceText;
    [SerializeField]
    private TextMeshProUGUI _trunkCostText;
    [SerializeField]
    private GameObject _notificationIcon;

    /// <summary>
    /// Null until Setup runs. CompareCrateData and GetCrateData check for that, but Refresh and
    /// OnCardPressed do not, so they must only run after Setup.
    /// </summary>
    private SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData;
    private Action<CrateData> _callback;

    /// <summary>
    /// Keeps both arguments for later use by Refresh and OnCardPressed, then draws the card
    /// straight away.
    /// </summary>
    public void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback)
    {
        _seasonalStoreCrateData = crate;
        _callback = callback;
        Refresh();
    }

    public void Refresh()
    {
        var cashRewardMax = _seasonalStoreCrateData.crateData.maximumCashReward.Evaluate(null); // No UserProgressData exists for crates
        var cashRewardText = FormattingUtilities.GetFormattedNumber(cashRewardMax);
        _cashQuantityText.text = string.Format("Up to {0}", cashRewardText); 
        _cashImage.sprite = DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency(UserData.Currency.Cash);

        var cardCount = _seasonalStoreCrateData.crateData.numberOfRewards;
        _cardQuantityText.text = string.Format("x{0}", cardCount);

        _trunkNameText.text = _seasonalStoreCrateData.crateData.displayName;

        _trunkCostText.text = _seasonalStoreCrateData.purchasePrice.ToString();;

        // The cash line shows "Up to" followed by the formatted maximum cash reward. Liquor and
        // cards show "Up to N!" when the maximum is positive, and a plain "0" otherwise.
        var liquorCount = 0;
        var maxCardQuantity = 0;
        _liquorImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Liquor);
        liquorCount = _seasonalStoreCrateData.crateData.GetMaxLiquor();
        if (liquorCount > 0)
        {
            _liquorQuantityText.text = string.Format("Up to {0}!", liquorCount);
        }
        else
        {
            _liquorQuantityText.text = "0";
        }

        maxCardQuantity = _seasonalStoreCrateData.crateData.GetMaxCards();
        if (maxCardQuantity > 0)
        {
            _cardQuantityText.text = string.Format("Up to {0}!", maxCardQuantity);
        }
        else
        {
            _cardQuantityText.text = "0";
        }

        var guaranteedCards = 0;

        // Each slot gets a character, a business or nothing. A character the user has not unlocked
        // uses the shared unlock backing, and isLocked switches on that slot's "new" marker. An
        // unlocked character, or any business, uses the backing for its rarity and no marker.
        for (int i = 0; i < _unlockables.Length; i++)
        {
            CharacterData chara = null;
            BusinessData business = null;
            Sprite backing = null;
            bool isLocked = false;

            var chooseable = _seasonalStoreCrateData.GetHintCharacterOrBusiness(i, false);
			
            if ((chara = (chooseable as CharacterData)) != null)
            {
                if (!UserData.current.IsUnlocked(UpgradeableType.Character, chara))
                {
                    backing = DataManager.instance.coreConfigurationData.characterUnlockCardBacking;
                    isLocked = true;
                }
                else
                {
                    backing = DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Character, chara.characterRarity);
                }
                _unlockables[i].Setup(chara.defaultHeadPrefab, backing, isLocked);
                ++guaranteedCards;
            }
            else if ((business = (chooseable as BusinessData)) != null)
            {
                backing = DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Business, business.businessRarity);
                _unlockables[i].Setup(business.smallIconSprite, backing, false);
                ++guaranteedCards;
            }
            else
            {
                // The casts choose the Sprite overload, because a bare null would match both Setup
                // overloads. With both sprites null, the slot hides its head and card images.
                _unlockables[i].Setup((Sprite)null, (Sprite)null, false);
            }
        }

        // guaranteedCards counts the slots that received a character or business. With, say, three
        // slots and no hints, it stays 0, so the frame and the chance text are hidden.
        if (guaranteedCards == 0)
        {
            // The null check on the frame also decides whether the chance text is toggled.
            if (null != _unlockFrame)
            {
                _unlockFrame.SetActive(false);
                _chanceText.gameObject.SetActive(false);
            }
        }
        else
        {
            if (null != _unlockFrame)
            {
                _unlockFrame.SetActive(true);
                _chanceText.gameObject.SetActive(true);
            }
        }

        UpdateNotifications();
    }

    public void UpdateNotifications()
    {
        if (_notificationIcon != null)
        {
            // The icon is visible exactly when the current user can afford this crate, and hidden
            // otherwise.
            var affordable = _seasonalStoreCrateData.CanAfford(UserData.current);
            _notificationIcon.SetActive(affordable);
        }
    }

    public bool CompareCrateData(CrateData crateData)
    {
        // Compares the crate references, and returns false before Setup has run.
        return _seasonalStoreCrateData != null && _seasonalStoreCrateData.crateData == crateData;
    }

    public CrateData GetCrateData()
    {
        return (_seasonalStoreCrateData != null) ? _seasonalStoreCrateData.crateData : null;
    }

    /// <summary>
    /// Gives the interface access to the component's own GameObject and Transform.
    /// </summary>
    GameObject IStoreTrunkCardDisplay.gameObject { get { return this.gameObject; } }
    Transform IStoreTrunkCardDisplay.transform { get { return this.transform; } }

    public void OnCardPressed()
    {
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
        // The dialog loads asynchronously. Setup receives the crate and the original callback only
        // once the dialog instance is ready.
        ScreenManager.instance.ShowDialogAsync<TrunkConfirmDialog>("TrunkConfirmDialog", true, false, delegate (TrunkConfirmDialog dialog)
        {
            dialog.Setup(_seasonalStoreCrateData, _callback);
        });
    }

    public void OnScreenEnter()
    {
        Refresh();
    }

    // Nested Private Classes
    [Serializable]
    private class UnlockableContent
    {
        [SerializeField]
        private Image _headSprite;
        [SerializeField]
        private Image _cardSprite;
        [SerializeField]
        private Image _newSprite;

        /// <summary>
        /// A null sprite hides its image but leaves the old sprite assigned. Hiding is enough,
        /// because a hidden image shows nothing.
        /// </summary>
        public void Setup(Sprite headSprite, Sprite cardSprite, bool showNew)
        {
            _headSprite.gameObject.SetActive(headSprite != null);
            if (headSprite != null)
            {
                _headSprite.sprite = headSprite;
            }
            _cardSprite.gameObject.SetActive(cardSprite != null);
            if (cardSprite != null)
            {
                _cardSprite.sprite = cardSprite;
            }
            if (_newSprite != null)
            {
                _newSprite.gameObject.SetActive(showNew);
            }

        }

		/// <summary>
		/// Same as the Sprite overload, except the head is a prefab. It is passed to
		/// CostumeDisplay.AddAndScalePrefabToTransform with the head image's transform as the
		/// parent.
		/// </summary>
		public void Setup(GameObject headSprite, Sprite cardSprite, bool showNew)
        {
            _headSprite.gameObject.SetActive(headSprite != null);
            if (headSprite != null)
            {
				CostumeDisplay.AddAndScalePrefabToTransform(headSprite, _headSprite.transform, true);
			}
            _cardSprite.gameObject.SetActive(cardSprite != null);
            if (cardSprite != null)
            {
                _cardSprite.sprite = cardSprite;
            }
            if (_newSprite != null)
            {
                _newSprite.gameObject.SetActive(showNew);
            }

        }
    }
}
