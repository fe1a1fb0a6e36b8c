/*
 * Fills the amount label by inserting the connect-credit amount into the configured format string.
 * The title label is filled only when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BaseFacebookConnectOffer : MonoBehaviour
{
	[SerializeField] protected TextMeshProUGUI _titleText;
	[SerializeField] protected TextMeshProUGUI _amountText;
	
	public void Setup()
	{
		if(_titleText != null)
		{
			_titleText.text = DataManager.instance.facebookFriendsConfigurationData.connectCreditTitle;
		}

		_amountText.text = string.Format(DataManager.instance.facebookFriendsConfigurationData.connectCreditFormat, 
		                                 DataManager.instance.facebookFriendsConfigurationData.connectCreditAmount);
	}
}
