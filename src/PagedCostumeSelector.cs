/*
 * Shows a character's costumes as pages of a fixed number of cards. Setup must run first: it
 * builds the Paginator, optionally fills it with the character's costumes, creates one reusable
 * card per page slot and wires the paging buttons. UpdateDisplays then maps the current page onto
 * those cards. Costumes shown unlocked are flagged preventUnloading, and CleanupDisplays clears
 * that flag on the page's costumes and unloads the displays of those not equipped. This releases a
 * page's assets before the next page is drawn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PagedCostumeSelector : MonoBehaviour
{
	#region public fields

	public System.Action<CostumeCardDisplay, CostumeData> onCardPressed;
	
	#endregion

	#region private fields

	[SerializeField]
	private Transform _costumeCardContainer;

	[SerializeField]
	private GameObject _costumeCardPrefab;

	[SerializeField]
	private int _numCardsPerPage = 3;
	[SerializeField]
	private bool _allowPartialPages = false;
	[SerializeField]
	private bool _allowSingleCostume = true;
	[SerializeField]
	private bool _showButtonsUnderneath = true;

	[SerializeField]
	private Button _nextPageButton;
	[SerializeField]
	private Button _previousPageButton;
	
	private CharacterData _characterData;
	private Paginator _costumePaginator;

	private List<CostumeCardDisplay> _costumeCards;

	#endregion

	#region public methods

	/// <summary>
	/// Depends on the Paginator, so it is valid only after Setup.
	/// </summary>
	public int costumeCount => _costumePaginator.total;
	
	public void Setup(CharacterData characterData, bool initializeCostumes = true, bool shouldUpdateDisplay = false)
	{
		_characterData = characterData;

		_costumeCards = new List<CostumeCardDisplay>();
		_costumePaginator = new Paginator(_numCardsPerPage, _allowPartialPages, null);

		if (initializeCostumes)
		{
			// Costumes enter the paginator as IPageable and are cast back to CostumeData when
			// read.
			_costumePaginator.Add(_characterData.allCostumeData.Select(x => x as IPageable));
		}
		
		// Cards are created once and reused on every page. Their count equals the page size, so
		// page item i is always drawn on card i.
		for (int i = 0; i < _numCardsPerPage; i++)
		{
			var newCostumeGO = Instantiate(_costumeCardPrefab);
			newCostumeGO.transform.SetParent(_costumeCardContainer, false);
			newCostumeGO.name = "CostumeCard_PagedElement" + i;
			var costumeCard = newCostumeGO.GetComponent<CostumeCardDisplay>();
			costumeCard.onCostumePressed += HandleCardPressed;
			_costumeCards.Add(costumeCard);
		}

		_nextPageButton.onClick.AddListener(HandleNextButtonPressed);
		_previousPageButton.onClick.AddListener(HandlePreviousButtonPressed);

		if (shouldUpdateDisplay)
		{
			// Cleanup is skipped here because no page has been drawn yet.
			UpdateDisplays(false);
		}
	}

	public void CleanupDisplays()
	{
		_costumeCards.ForEach(x => { x.Cleanup(); });

		// The flag is cleared before UnloadDisplay, because UnloadDisplay skips flagged costumes.
		// The equipped costume keeps its display loaded.
		foreach (CostumeData currentCostume in _costumePaginator.GetCurrent())
		{
			currentCostume.preventUnloading = false;

			if (!currentCostume.IsEquipped())
			{
				currentCostume.UnloadDisplay();
			}
		}
	}

	public void UpdateDisplays(bool cleanupDisplaysFirst = true)
	{
		if (cleanupDisplaysFirst)
		{
			CleanupDisplays();
		}

		List<CostumeData> currentCostumes = null;
		// With _allowSingleCostume off and only one costume, no list is built and every card is
		// hidden.
		if (_allowSingleCostume || costumeCount > 1)
		{
			currentCostumes = _costumePaginator.GetCurrent().Select(x => x as CostumeData).ToList();
		}

		if (currentCostumes == null || currentCostumes.Count == 0)
		{
			_costumeCards.ForEach(x => { x.gameObject.SetActive(false); });
		}
		else
		{
			// Slots past the page's contents are hidden. With a page size of 3 and a page holding
			// one costume, cards 1 and 2 are turned off.
			for (int i = 0; i < _costumePaginator.pageSize; i++)
			{
				var costumeCard = _costumeCards[i];

				// Page not filled completely
				if (i >= currentCostumes.Count)
				{
					costumeCard.gameObject.SetActive(false);
				}
				else
				{
					costumeCard.gameObject.SetActive(true);

					// Null or locked entries show a locked card without a details button.
					if (currentCostumes[i] == null || !currentCostumes[i].IsUnlocked())
					{
						costumeCard.LockCard();
						costumeCard.showDetailsButton = false;
					}
					else
					{
						costumeCard.Setup(currentCostumes[i]);
						costumeCard.UnlockCard();
						// The default costume never shows the details button, and the equipped
						// badge marks the character's current costume.
						costumeCard.showDetailsButton = _showButtonsUnderneath && !costumeCard.isDefaultCostume;
						costumeCard.showEquippedBadge = currentCostumes[i] == _characterData.currentCostumeData;
						costumeCard.UpdateAffordableNotificationState();
						costumeCard.UpdateNewNotificationState();
						// Keeps this costume's display loaded until the next CleanupDisplays.
						currentCostumes[i].preventUnloading = true;
						
					}
				}
			}
		}
		// The buttons are refreshed after every update so they match the paginator's position.
		_nextPageButton.interactable = _costumePaginator.HasNextPage();
		_previousPageButton.interactable = _costumePaginator.HasPreviousPage();
	}
	
	public void HandleNextButtonPressed()
	{
		// Redraws only when the page actually changed.
		if (_costumePaginator.TryNextPage())
		{
			UpdateDisplays();
		}
	}

	public void HandlePreviousButtonPressed()
	{
		if (_costumePaginator.TryPreviousPage())
		{
			UpdateDisplays();
		}
	}

	public void ToggleCostumeCardButtonsEnabled(bool enabled)
	{
		_costumeCards.ForEach(x => { x.cardButton.enabled = enabled; });
	}
	
	#endregion

	#region private methods

	private void HandleCardPressed(CostumeCardDisplay cardDisplay, CostumeData costumeData)
	{
		onCardPressed?.Invoke(cardDisplay, costumeData);
	}

	public CostumeCardDisplay FindCard(CostumeData costumeData)
	{
		// Searches only the reusable cards, which hold the current page, and returns null when no
		// card shows this costume.
		return _costumeCards.FirstOrDefault(x => x.costumeData == costumeData);
	}

	public void UnequipAll()
	{
		// Only hides the badges; the character's equipped costume is not changed.
		_costumeCards.ForEach(x => { x.showEquippedBadge = false; });
	}

	#endregion
}
