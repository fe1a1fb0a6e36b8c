/*
 * Confirmation dialog for buying one seasonal store crate. `Setup` stores the crate and a
 * callback, then fills the images and button texts and hooks the buy button. `OnClosed` removes
 * that listener again. A purchase with enough currency removes the price and opens the crate
 * reward dialog; otherwise the upsell dialog opens. Either way this dialog closes. Through
 * `IDuplicatable`, the buy button can be cloned once the opening animation has finished.
 */
using SoltaVex;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrunkCardDialog : DialogBase, IDuplicatable, IConfirmPurchaseDialog
{
    [SerializeField]
    private Image _trunkImage;
    [SerializeField]
    private Image _cardBackImage;
    [SerializeField]
    private TextMeshProUGUI _buyButtonText;
    [SerializeField]
    private TextMeshProUGUI _cancelButtonText;
    [SerializeField]
    private UnityEngine.UI.Button _buyButton;
    private SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData;
    private Action<CrateData> _callback;

    public UnityEngine.UI.Button buyButton {
      get {
        return this._buyButton;
      }
    }
    public UnityEngine.GameObject buyButtonObject {
      get {
        return ((Component) this._buyButton).gameObject;
      }
    }
    public SeasonData.SeasonalStoreCrateData seasonalStoreCrateData {
      get {
        return this._seasonalStoreCrateData;
      }
    }
    public void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback)
    {
      // The crate must be stored before `Refresh`, which reads its crate data for the images.
      this._seasonalStoreCrateData = crate;
      this._callback = callback;
      this.Refresh();
    }

    protected override void OnClosed(DialogBase dialog)
    {
      this._buyButton.onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.OnBuyButtonPressed));
      base.OnClosed(dialog);
    }

    private void Refresh()
    {
      this._trunkImage.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(this._seasonalStoreCrateData.crateData.chestArt, true);
      this._cardBackImage.sprite = DataManager.instance.coreConfigurationData.GetCharacterCardBackingMiniForCrateType(this._seasonalStoreCrateData.crateData.crateType);
      this._buyButtonText.text = (string) DataManager.instance.uiLocalizationSettings.buyNow;
      this._cancelButtonText.text = (string) DataManager.instance.uiLocalizationSettings.fuckOff;
      // A listener is added on every `Refresh`, and `OnClosed` removes one matching listener.
      this._buyButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnBuyButtonPressed));
    }

    private void OnBuyButtonPressed()
    {
      bool flag = false;
      int num1 = 0;
      int num2 = 0;
      // USD purchases skip the balance check entirely.
      if (this._seasonalStoreCrateData.purchaseCurrency == UserData.Currency.USD)
        flag = true;
      else
      {
        // The balance and the price are each rounded to whole numbers before they are compared.
        // For example, a balance of 49.6 rounds to 50, so it covers a price of 50.
        num1 = Mathf.RoundToInt((float) UserData.current.GetCurrencyQuantity(this._seasonalStoreCrateData.purchaseCurrency));
        num2 = Mathf.RoundToInt((float) this._seasonalStoreCrateData.purchasePrice);
      }
      if (flag || num1 >= num2)
      {
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset, 1f);
        // HashCoins spends are recorded as "Bought Trunk" with the crate type. Other currencies
        // are recorded as "Store" with the crate name.
        if (this._seasonalStoreCrateData.purchaseCurrency == UserData.Currency.HashCoins)
          UserData.current.RemoveCurrency(UserData.Currency.HashCoins, (double) this._seasonalStoreCrateData.purchasePrice, true, "Bought Trunk", string.Empty, this._seasonalStoreCrateData.crateData.crateType.ToString(), string.Empty, this._seasonalStoreCrateData.crateData.name, string.Empty, 0, 0, UserData.Content.None);
        else
          UserData.current.RemoveCurrency(this._seasonalStoreCrateData.purchaseCurrency, this._seasonalStoreCrateData.purchasePrice, true, "Store", this._seasonalStoreCrateData.crateData.name, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None);
        ScreenManager.instance.RewardAndShowCrateDialog(this._seasonalStoreCrateData.crateData, "Store", this._seasonalStoreCrateData.crateData.name, "Crate Reward", string.Empty, string.Empty, false, (Action) null);
      }
      else
        ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, (Action<HashcoinUpsellDialog>) (dialog => dialog.Setup()), -1);
      // The dialog closes after either branch, so a failed purchase ends with only the upsell
      // dialog showing.
      this.Close();
    }

    public bool IsReadyToDuplicate()
    {
        // Reads layer 0 of the animator; a normalized time of 1 or more means the current state
        // has played through at least once.
        return ((Component)this).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0;
    }

    public GameObject CreateVisualDuplicate()
    {
      return UnityEngine.Object.Instantiate<GameObject>(((Component) this.buyButton).gameObject);
    }

    public object data
    {
      get
      {
        return (object) this._seasonalStoreCrateData;
      }
    }

    public bool CompareData(object data)
    {
      SeasonData.SeasonalStoreCrateData storeCrateData = data as SeasonData.SeasonalStoreCrateData;
      if (storeCrateData != null)
        return (object) this._seasonalStoreCrateData == (object) storeCrateData;
      return false;
    }

    protected override void HandleBackButtonPressed()
    {
      // Back presses are ignored while the opening animation is still playing.
      if (!this.IsReadyToDuplicate())
        return;
      this.HandleCloseButtonPress();
    }
}
