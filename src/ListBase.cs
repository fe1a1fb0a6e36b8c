/*
 * Fills a single-column ListView with one item per data element, stores each element in the item's
 * Tag, and binds it to a panel only when that item's button becomes visible. Clear saves the
 * scroll offset, so calling it before Initialize with maintainScrollPosition lets SetData restore
 * the offset.
 */
using Endgame;
using System.Collections.Generic;
using UnityEngine;

public class ListBase : MonoBehaviour
{
	[SerializeField]
	protected ListView _listView;

	protected float _verticalScrollValue;

	protected virtual void Start()
	{
		_listView.ItemBecameVisible += OnItemBecameVisible;
		_listView.SuspendLayout();
		_listView.Columns.Add(string.Empty);
		// The single column takes this component's RectTransform width, so each row spans the
		// list.
		_listView.Columns[0].Width = (int)GetComponent<RectTransform>().sizeDelta.x;
		_listView.ResumeLayout();
	}

	public virtual void Initialize<T>(IEnumerable<T> data, GameObject panelPrefab, bool maintainScrollPosition)
	{
		// Every row is as tall as the prefab panel.
		_listView.ItemButtonHeight = (int)panelPrefab.GetComponent<RectTransform>().sizeDelta.y;
		_listView.ItemButtonPrefab = panelPrefab.gameObject;
		SetData(data, maintainScrollPosition);
	}

	public virtual void Clear()
	{
		// A NaN scroll value is saved as 0, so the later restore gets a usable number.
		_verticalScrollValue = (float.IsNaN(_listView.verticalScrollValue) ? 0f : _listView.verticalScrollValue);
		_listView.Items.Clear();
	}

	protected virtual void SetData<T>(IEnumerable<T> data, bool maintainScrollPosition)
	{
		_listView.SuspendLayout();
		foreach (T item in data)
		{
			AddItem(item);
		}
		_listView.ResumeLayout();
		if (maintainScrollPosition)
		{
			// The saved value is inverted: a saved 0.25 is restored as 0.75. Without an earlier
			// Clear, the field is still 0, so the restore sets 1.
			_listView.SetVerticalScrollBarValue(1f - _verticalScrollValue);
		}
	}

	public virtual void AddItem<T>(T itemData)
	{
		ListViewItem listItem = new ListViewItem();
		listItem.Tag = itemData;
		_listView.Items.Add(listItem);
	}

	protected virtual void OnItemBecameVisible(ListViewItem item)
	{
		// This requires the item's button to be a ListViewItemButtonBase with a ListPanelItemBase
		// on the same GameObject.
		ListViewItemButtonBase itemButton = item.ItemButtonInHierarchy as ListViewItemButtonBase;
		ListPanelItemBase listItem = itemButton.listItem;
		listItem.SetData(item.Tag);
		listItem.Refresh();
	}
}
