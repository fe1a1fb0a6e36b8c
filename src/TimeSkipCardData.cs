/*
 * Holds the inspector-set data for one time skip card in the store: a localizable name, the
 * purchase currency and price, an integer reward length and an icon. Each value is exposed through
 * a read-only property.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Store/Time Skip Card Data")]
public class TimeSkipCardData : ScriptableObject
{
	[SerializeField]
	private SoltaVex.Services.Localization.LocalizableString _displayName;

	[SerializeField]
	private UserData.Currency _purchaseCurrency;

	[SerializeField]
	private double _purchasePrice;

	[SerializeField]
	private int _timeSkipRewardLength;

	[SerializeField]
	private Sprite _iconSprite;

	public SoltaVex.Services.Localization.LocalizableString displayName => _displayName;

	public UserData.Currency purchaseCurrency => _purchaseCurrency;

	public double purchasePrice => _purchasePrice;

	public int timeSkipRewardLength => _timeSkipRewardLength;

	public Sprite displaySprite => _iconSprite;

	/// <summary>
	/// Returns the Unity object name of the asset, so renaming the asset changes this value.
	/// </summary>
	public string dataName => base.name;
}
