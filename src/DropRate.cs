/// <summary>
/// Describes one possible crate drop: its item type, rarity, optional progress data and currency,
/// plus a settable chance. It also offers three comparisons for telling drops apart. IsRandomCard
/// flags card, character or costume drops that name no specific target. MatchesGroup groups drops
/// by progress data when either side has some, and by type otherwise. Equals compares progress data
/// and type, and compares rarity too only for the types DoesRarityCompare accepts.
/// </summary>
public class DropRate
{
	private CrateDropItemBaseType _type;
	private double _chance;
	private ItemRarity _rarity;
	private IProgressData _progressData; // not all drops will need character, business or costume data
	private UserData.Currency _currency; // not all drops will need currency

	/// <summary>
	/// The chance is not passed in; it stays at zero until the chance setter is called.
	/// </summary>
	public DropRate(CrateDropItemBaseType type, ItemRarity rarity, IProgressData progressData, UserData.Currency currency)
	{
		_type = type;
		_rarity = rarity;
		_progressData = progressData;
		_currency = currency;
	}

	public CrateDropItemBaseType Type
	{
		get { return _type; }
	}

	public double chance
	{
		get { return _chance; }
		set { _chance = value; }
	}

	public ItemRarity rarity
	{
		get { return _rarity; }
	}

	public IProgressData progressData
	{
		get { return this._progressData; }
	}
		
	public UserData.Currency currency
	{
		get { return _currency;}
	}

	public bool IsRandomCard()
	{
		bool hasProgressData = _progressData != null;
		bool hasCardType = false;

		hasCardType |= _type == CrateDropItemBaseType.BusinessCards;
		hasCardType |= _type == CrateDropItemBaseType.CharacterCards;
		hasCardType |= _type == CrateDropItemBaseType.CostumeCards;

		// A card-type drop counts as random only when it has no progress data; with data it points
		// at one specific character, business or costume.
		bool result = hasCardType && !hasProgressData;

		// Plain Character and Costume drops without progress data also count as random.
		result |= _type == CrateDropItemBaseType.Character && !hasProgressData;
		result |= _type == CrateDropItemBaseType.Costume && !hasProgressData;

		return result;
	}

	public bool MatchesGroup(DropRate other)
	{
		// Example: if this drop has progress data X and the other has none, hadProgressData is
		// true and X is not the same instance as null, so the result is false even when the types
		// match. Two drops with no data match on type alone.
		bool hadProgressData = (other.progressData != null) || (progressData != null);
		bool typeMatches = other.Type == Type;
		bool progressDataMatches = other.progressData == progressData;

		return hadProgressData ? progressDataMatches : typeMatches;

	}

	public bool Equals(DropRate other)
	{		
		bool rarityCheck = DoesRarityCompare();
		bool result = true;

		result &= progressData == other.progressData;
		result &= Type == other.Type;
		// Currency and any other type skip the rarity test, so two currency drops with the same
		// type and null data are equal whatever their rarity.
		result &= rarityCheck ? rarity == other.rarity : true;

		return result;
	}

	private bool DoesRarityCompare()
	{
		switch (_type)
		{
			case CrateDropItemBaseType.Character:
			case CrateDropItemBaseType.CharacterCards:
			case CrateDropItemBaseType.Costume:
			case CrateDropItemBaseType.CostumeCards:
			case CrateDropItemBaseType.BusinessCards:
				return true;
			case CrateDropItemBaseType.Currency:
				return false;
			default:
				return false;
		}
	}
}
