// Stand-in for the Endgame ListView library (namespace Endgame: ListView, ListViewItem, ItemButton): a list view
// component whose items each get a row made from the ItemButtonPrefab; every row counts as visible, and
// ItemBecameVisible is raised as a row is made.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Endgame
{
	public class ItemButton : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}
	}

	public class ListViewItem
	{
		public object Tag { get; set; }

		// The row made for this item, once the list has laid it out.
		public ItemButton ItemButtonInHierarchy { get; internal set; }
	}

	public class ColumnHeader
	{
		public ColumnHeader(string text)
		{
			Text = text;
		}

		public string Text { get; set; }
		public int Width { get; set; }
	}

	public class ListView : MonoBehaviour
	{
		public class ColumnHeaderCollection : List<ColumnHeader>
		{
			public ColumnHeader Add(string text)
			{
				var column = new ColumnHeader(text);
				Add(column);
				return column;
			}
		}

		public class ListViewItemCollection
		{
			readonly ListView _owner;
			readonly List<ListViewItem> _items = new List<ListViewItem>();

			internal ListViewItemCollection(ListView owner)
			{
				_owner = owner;
			}

			public int Count => _items.Count;
			public ListViewItem this[int index] => _items[index];

			public void Add(ListViewItem item)
			{
				_items.Add(item);
				_owner.LayOut();
			}

			public void Clear()
			{
				foreach (ListViewItem item in _items)
				{
					if (item.ItemButtonInHierarchy != null)
					{
						Destroy(item.ItemButtonInHierarchy.gameObject);
						item.ItemButtonInHierarchy = null;
					}
				}
				_items.Clear();
			}

			internal IEnumerable<ListViewItem> all => _items;
		}

		int _layoutSuspensions;
		ListViewItemCollection _items;

		public event Action<ListViewItem> ItemBecameVisible;

		public ColumnHeaderCollection Columns { get; } = new ColumnHeaderCollection();
		public ListViewItemCollection Items => _items ?? (_items = new ListViewItemCollection(this));
		public int ItemButtonHeight { get; set; }
		public GameObject ItemButtonPrefab { get; set; }

		// 1 is the top of the list, 0 the bottom.
		public float verticalScrollValue { get; private set; } = 1f;

		public void SetVerticalScrollBarValue(float value)
		{
			verticalScrollValue = Mathf.Clamp01(value);
		}

		public void SuspendLayout()
		{
			_layoutSuspensions++;
		}

		public void ResumeLayout()
		{
			if (_layoutSuspensions > 0)
			{
				_layoutSuspensions--;
			}
			LayOut();
		}

		// Makes a row, one ItemButtonHeight below the last, for each item that has none yet.
		void LayOut()
		{
			if (_layoutSuspensions > 0 || ItemButtonPrefab == null)
			{
				return;
			}
			int row = 0;
			foreach (ListViewItem item in Items.all)
			{
				if (item.ItemButtonInHierarchy == null)
				{
					GameObject rowObject = Instantiate(ItemButtonPrefab, transform);
					var rect = rowObject.GetComponent<RectTransform>();
					if (rect != null)
					{
						rect.anchoredPosition = new Vector2(0f, -row * ItemButtonHeight);
					}
					item.ItemButtonInHierarchy = rowObject.GetComponent<ItemButton>();
					ItemBecameVisible?.Invoke(item);
				}
				row++;
			}
		}
	}
}
