/*
 * Plot point reward asset that grants a fixed amount of one currency when performed and takes the
 * same amount back when undone, passing the asset's name as the source label to the user data
 * calls.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Plot Points/Currency Plot Point Reward")]
public class CurrencyPlotPointReward : PlotPointReward
{
	[SerializeField]
	double _amount;

	[SerializeField]
	UserData.Currency _currencyType;

	#region Properties

	/// <summary>
	/// Has no setter, so the amount comes only from the serialized asset, while the currency type
	/// can also be changed from code.
	/// </summary>
	public double amount {
		get {
			return _amount;
		}
	}

	public UserData.Currency currencyType {
		get {
			return _currencyType;
		}
		set {
			_currencyType = value;
		}
	}

	#endregion

	public override void Perform ()
	{
		// Only Cash and HashCoins are handled; any other currency type makes Perform do nothing,
		// and Undo behaves the same way.
		switch ( currencyType ) {
		case UserData.Currency.Cash:
			BaseGameController.instance.user.userData.AddCurrency ( UserData.Currency.Cash, amount, true, "Plot Point Reward", name, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None );
			break;
		case UserData.Currency.HashCoins:
			BaseGameController.instance.user.userData.AddCurrency ( UserData.Currency.HashCoins, amount, true, "Plot Point Reward", name, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None );
			break;
		}
	}

	public override void Undo ()
	{
		switch ( currencyType ) {
		case UserData.Currency.Cash:
			BaseGameController.instance.user.userData.RemoveCurrency ( UserData.Currency.Cash, amount, true, "Plot Point reward Undo", name, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None );
			break;
		case UserData.Currency.HashCoins:
			BaseGameController.instance.user.userData.RemoveCurrency ( UserData.Currency.HashCoins, amount, true, "Plot Point reward Undo", name, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None );
			break;
		}
	}

	public override string ToString ()
	{
		// Example: an amount of 500 with Cash yields "500 Cash".
		return string.Format("{0} {1}", amount, currencyType);
	}
}
