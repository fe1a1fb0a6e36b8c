/*
 * Item button that caches the ListPanelItemBase on its own GameObject at Awake, so ListBase can
 * bind data to it.
 */
using Endgame;

public class ListViewItemButtonBase : ItemButton
{
	private ListPanelItemBase _listItem;

	public ListPanelItemBase listItem => _listItem;

	protected override void Awake()
	{
		base.Awake();
		_listItem = GetComponent<ListPanelItemBase>();
	}
}
