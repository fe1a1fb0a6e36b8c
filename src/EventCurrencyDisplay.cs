/*
 * Sets the sibling Image once, at Start, to the configured currency's sprite, or to its alternate
 * sprite when the flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class EventCurrencyDisplay : MonoBehaviour
{
	[SerializeField] private bool _useAltImage;
	[SerializeField] private UserData.Currency _currency = UserData.Currency.None;

	void Start()
	{
		Image image = GetComponent<Image>();
		if(_useAltImage)
		{
			image.sprite = DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency(_currency);
		}
		else
		{
			image.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(_currency);
		}
	}
}
