/*
 * Builds the store's grid of time skip cards from the store configuration and switches between
 * showing those cards and the locked placeholders. Setup creates one card per configured entry in
 * the container and then applies the lock state. OnScreenEnter reapplies the lock state and
 * refreshes each card's affordability icon. The cards are shown only while at least one automated
 * business exists. Clear destroys every generated child of the container but keeps the four locked
 * placeholders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TimeSkipList : MonoBehaviour
{
	[SerializeField]
	private GameObject _smallCardPrefab;

	[SerializeField]
	private Transform _timeSkipCardContainer;

	[SerializeField]
	private GameObject _timeSkipLockedDisplay;

	[SerializeField]
	private GameObject _timeSkipLocked1Display;

	[SerializeField]
	private GameObject _timeSkipLocked2Display;

	[SerializeField]
	private GameObject _timeSkipLocked3Display;

	/// <summary>
	/// Cards created by Setup, in configuration order. Setup appends to this list without emptying
	/// it, so Clear must run before Setup is called again.
	/// </summary>
	private List<TimeSkipDisplay> _cards = new List<TimeSkipDisplay>();

	public void Setup()
	{
		foreach (TimeSkipCardData timeSkip in DataManager.instance.storeConfigurationData.timeSkipList)
		{
			TimeSkipDisplay component = Object.Instantiate(_smallCardPrefab).GetComponent<TimeSkipDisplay>();
			component.Setup(timeSkip);
			// With worldPositionStays false the card keeps its local layout values, so the
			// container's layout places it.
			component.transform.SetParent(_timeSkipCardContainer, worldPositionStays: false);
			_cards.Add(component);
		}
		RefreshTimeSkipList();
	}

	public void OnScreenEnter()
	{
		RefreshTimeSkipList();
		RefreshNotifications();
	}

	public void RefreshNotifications()
	{
		for (int i = 0; i < _cards.Count; i++)
		{
			TimeSkipDisplay timeSkipDisplay = _cards[i];
			timeSkipDisplay.Refresh();
		}
	}

	public void RefreshTimeSkipList()
	{
		GridLayoutGroup component = GetComponent<GridLayoutGroup>();
		// When there is no CoryManager instance, the list counts as empty, which keeps the grid
		// locked.
		List<Business> automatedBusinesses = ((CoryManager.instance != null) ? CoryManager.instance.GetAutomatedBusinesses() : new List<Business>());
		// Any automated business unlocks the grid: the placeholders are hidden and every card is
		// shown. The else branch does the reverse.
		if (automatedBusinesses.Count > 0)
		{
			Vector2 cellSize = component.cellSize;
			cellSize.Set(ScreenManager.instance.storeScreen.GetComponent<RectTransform>().rect.width - (component.padding.left + component.padding.right) * 3, component.cellSize.y);
			if (_timeSkipLockedDisplay != null)
			{
				_timeSkipLockedDisplay.SetActive(value: false);
			}
			if (_timeSkipLocked1Display != null)
			{
				_timeSkipLocked1Display.SetActive(value: false);
			}
			if (_timeSkipLocked2Display != null)
			{
				_timeSkipLocked2Display.SetActive(value: false);
			}
			if (_timeSkipLocked3Display != null)
			{
				_timeSkipLocked3Display.SetActive(value: false);
			}
			for (int i = 0; i < _cards.Count; i++)
			{
				TimeSkipDisplay timeSkipDisplay = _cards[i];
				timeSkipDisplay.gameObject.SetActive(value: true);
			}
		}
		else
		{
			Vector2 cellSize2 = component.cellSize;
			cellSize2.Set(ScreenManager.instance.storeScreen.GetComponent<RectTransform>().rect.width - (component.padding.left + component.padding.right), component.cellSize.y);
			if (_timeSkipLockedDisplay != null)
			{
				_timeSkipLockedDisplay.SetActive(value: true);
			}
			if (_timeSkipLocked1Display != null)
			{
				_timeSkipLocked1Display.SetActive(value: true);
			}
			if (_timeSkipLocked2Display != null)
			{
				_timeSkipLocked2Display.SetActive(value: true);
			}
			if (_timeSkipLocked3Display != null)
			{
				_timeSkipLocked3Display.SetActive(value: true);
			}
			for (int j = 0; j < _cards.Count; j++)
			{
				TimeSkipDisplay timeSkipDisplay2 = _cards[j];
				timeSkipDisplay2.gameObject.SetActive(value: false);
			}
		}
	}

	public void Clear()
	{
		// Walks the children from last to first, so detaching one does not shift the indices still
		// to visit.
		for (int num = _timeSkipCardContainer.childCount - 1; num >= 0; num--)
		{
			GameObject gameObject = _timeSkipCardContainer.GetChild(num).gameObject;
			// The locked placeholders live in the same container, so they are skipped and survive
			// the clear.
			if (!(gameObject == _timeSkipLockedDisplay) && !(gameObject == _timeSkipLocked1Display) && !(gameObject == _timeSkipLocked2Display) && !(gameObject == _timeSkipLocked3Display))
			{
				// Detaching first removes the child from the container at once, because Destroy
				// only takes effect at the end of the frame.
				gameObject.transform.SetParent(null);
				Object.Destroy(gameObject);
			}
		}
		_cards.Clear();
	}
}
