using System.Collections;

/// <summary>
/// Mentor event used to track costume and character unlocks.
/// </summary>
public class UnlockEvent : TPBMentorEvent
{
		/// <summary>
		/// Acceptable item type values.
		/// </summary>
	public const string ITEM_TYPE_CHARACTER = "Character";
	public const string ITEM_TYPE_COSTUME = "Costume";
	private const int STRING_SIZE = 64;
	protected string _source;
	protected string _subsource;
	protected string _itemName;
	protected string _itemType;

	/// <summary>
	/// Initializes a new instance of the <see cref="UnlockEvent"/> class.
	/// </summary>
	/// <param name="source">Scene, window, or service where the unlock is taking place. Must be less than 64 characters.</param>
	/// <param name="subsource">Button or object that triggered the unlock. Must be less than 64 characters.</param>
	/// <param name="itemName">Name of the unlocked item as defined in the associated scriptable object. Must be less than 64 characters.</param>
	/// <param name="itemType">Character or costume.</param>
	public UnlockEvent(string source, string subsource, string itemName, string itemType) : base("unlock")
	{
		// The 64-character limit in the parameter docs is applied here through FormatString.
		// itemType is not checked against ITEM_TYPE_CHARACTER or ITEM_TYPE_COSTUME.
		_source = FormatString(source, STRING_SIZE);
		_subsource = FormatString(subsource, STRING_SIZE);
		_itemName = FormatString(itemName, STRING_SIZE);
		_itemType = FormatString(itemType, STRING_SIZE);
	}

	public override void AddEventData(Hashtable data)
	{
		base.AddEventData(data);

		// The values were formatted in the constructor, so each send reuses the same strings.
		data["source"] = _source;
		data["subsource"] = _subsource;
		data["itemName"] = _itemName;
		data["itemType"] = _itemType;
	}
}
