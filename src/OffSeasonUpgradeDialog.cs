/*
 * Plays the upgrade reveal for a business, or for a character tied to a business. Setup builds a
 * scaled copy of the business prefab inside the dialog and starts a coroutine that waits, triggers
 * sparkles, sound and floating perk texts, waits again, then fires the completion callback. The
 * Continue button appears only after that, and taps and the back button do nothing until then. The
 * character overload finds the linked business, shows the character head art, and then runs the
 * same business Setup in character mode.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex;
using SoltaVex.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OffSeasonUpgradeDialog : DialogBase
{
	[SerializeField] private Transform _businessContainer = default;
	[SerializeField] private Transform _businessIcon = default;
	[SerializeField] private GameObject _characterIconContainer = default;
	[SerializeField] private Transform _characterIcon = default;
	[SerializeField] private TextMeshProUGUI _businessDialog = default;
	[SerializeField] private Animator _businessSparkles = default;
	[SerializeField] private UpgradeFloatingText _upgradeFloatingText = default;
	[SerializeField] private Image _characterImage = default;
	[SerializeField] private float _delayBeforeDisplay = default;
	[SerializeField] private float _delayBeforeClose = default;
	[SerializeField] private GameObject _continueButton = default;
	
	
	/// <summary>
	/// Set by Setup; both coroutines read it after their first delay.
	/// </summary>
	private Business _business;
	/// <summary>
	/// Only the character overload sets this, and UpgradeCharacterCoroutine reads its perk types.
	/// </summary>
	private Character _character;
	private Animator _businessAnimator;
	private BusinessUpgradePanelItem _businessUpgradePanelItem;
	/// <summary>
	/// Stays false until HandlePresentationComplete runs, so HandleTap cannot close the dialog
	/// while the reveal is still playing.
	/// </summary>
	private bool _tapsActive;

	private event System.Action _animationCompleteCallback;
	
	public void Setup(Business business, BusinessUpgradePanelItem businessUpgradePanelItem = null, bool isCharacterUpgrade = false, System.Action animationCompleteCallback = null)
	{
		_business = business;
		// Plain assignment, so any callback from an earlier Setup is replaced rather than added
		// to.
		_animationCompleteCallback = animationCompleteCallback;
		_businessUpgradePanelItem = businessUpgradePanelItem;
		_businessIcon.GetComponent<Image>().sprite = _business.businessData.smallIconSprite;
		_businessDialog.text = _business.businessData.businessOffSeasonUpgradeDialog.GetLocalized();
		_tapsActive = false;
		_continueButton.SetActive(false);

		// The character overload has already turned these images on, so they are hidden only in
		// the plain business case.
		if (!isCharacterUpgrade)
		{
			_characterImage.gameObject.SetActive(false);
			_characterIconContainer.SetActive(false);
		}
		
		GameObject businessGameObject = Instantiate(_business.businessData.businessPrefab);
		businessGameObject.transform.SetParent(_businessContainer, false);
		businessGameObject.transform.localScale = Vector3.one * _business.businessData.renovationScale;
		// The offset depends on the current upgrade level, so each level can sit at its own
		// position inside the container.
		Vector2 renovationOffset = (Vector2)_business.businessData.GetRenovationOffset(_business.GetUpgradeLevel());
		businessGameObject.GetComponent<RectTransform>().anchoredPosition = renovationOffset;

		BusinessSign[] _businessSigns = businessGameObject.GetComponentsInChildren<BusinessSign>();
		for (int i = 0; i < _businessSigns.Length; i++)
		{
			// Every sign in the copy faces Left, whatever its orientation is on the map.
			_businessSigns[i].SetSign(MapPanelItem.BusinessOrientation.Left);
		}
		
		_businessAnimator = businessGameObject.GetComponent<Animator>();
		if (isCharacterUpgrade)
		{
			// In character mode the business keeps its current look, so Level is set to the final
			// value at once.
			_businessAnimator.SetInteger("Level", _business.GetUpgradeLevel());
			StartCoroutine(UpgradeCharacterCoroutine());
		}
		else
		{
			// For a business upgrade the animator starts one level back and the coroutine then
			// moves it to the current level. For example, at level 3 it shows level 2 first and
			// switches to 3 after _delayBeforeDisplay.
			_businessAnimator.SetInteger("Level", _business.GetUpgradeLevel() - 1);
			StartCoroutine(UpgradeBusinessCoroutine());
		}
		
		BusinessFootprintImage[] businessFootPrint = businessGameObject.GetComponentsInChildren<BusinessFootprintImage>();
		foreach (var image in businessFootPrint)
		{
			image.TurnOff();
		}
	}

	/// <summary>
	/// Looks up the user's business linked to the character's upgradeBusinessData. It puts the
	/// default head prefab on both the large image and the small icon, then runs the business Setup
	/// with isCharacterUpgrade true and no panel item.
	/// </summary>
	public void Setup(Character character, System.Action callBack =null)
	{
		_character = character;
		Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _character.characterData.upgradeBusinessData);
		_business = business;
		_characterImage.gameObject.SetActive(true);
		_characterIconContainer.SetActive(true);
		CostumeDisplay.AddAndScalePrefabToTransform(character.characterData.defaultHeadPrefab, _characterImage.transform);
		_characterImage.preserveAspect = true;
		CostumeDisplay.AddAndScalePrefabToTransform( character.characterData.defaultHeadPrefab, _characterIcon.transform);
		Setup(business,null, true, callBack);
	}

	private IEnumerator UpgradeBusinessCoroutine()
	{
		yield return new WaitForSeconds(_delayBeforeDisplay);
		_businessAnimator.SetBool("IsUpgrade", true);
		_businessAnimator.SetBool("CanShowUpgrade", true);
		_businessAnimator.SetInteger("Level", _business.GetUpgradeLevel());
		_businessSparkles.SetTrigger("Sparkle");
		Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.sparkleEffect.asset, 1f);
		// One floating text is started for each perk type the business now reports. An empty list
		// shows none.
		List<UpgradePerkType> upgradePerkTypes = _business.GetUpgradePerkTypes();
		for (int i = 0; i < upgradePerkTypes.Count; i++)
		{
			_upgradeFloatingText.Run(_business, upgradePerkTypes[i], null);
		}

		if (_businessUpgradePanelItem != null)
		{
			_businessUpgradePanelItem.UpdateText();
			// Waits for the panel item's image update to finish before the close delay starts.
			yield return StartCoroutine(_businessUpgradePanelItem.UpdateBusinessImageInScreen());
		}
	
		yield return new WaitForSeconds(_delayBeforeClose);
		// The callback runs before the Continue button appears and taps are enabled.
		if (_animationCompleteCallback != null)
		{
			_animationCompleteCallback();
		}
		
		HandlePresentationComplete();
	}

	private void HandlePresentationComplete()
	{
		_continueButton.gameObject.SetActive(true);
		_tapsActive = true;
	}

	/// <summary>
	/// Back uses the same gate as a tap, so it is ignored until the presentation has finished.
	/// </summary>
	protected override void HandleBackButtonPressed()
	{
		HandleTap();
	}


	public void HandleTap()
	{
		if (_tapsActive)
		{
			Close();
		}
	}

	private IEnumerator UpgradeCharacterCoroutine()
	{
		yield return new WaitForSeconds(_delayBeforeDisplay);
		_businessSparkles.SetTrigger("Sparkle");
		Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.sparkleEffect.asset, 1f);
		// Perks come from the character here, not the business, and the business animator's Level
		// is left unchanged.
		List<UpgradePerkType> upgradePerkTypes = _character.GetUpgradePerkTypes();
		for (int i = 0; i < upgradePerkTypes.Count; i++)
		{
			_upgradeFloatingText.Run(_character, upgradePerkTypes[i], null);
		}
		
		yield return new WaitForSeconds(_delayBeforeClose);
		if (_animationCompleteCallback != null)
		{
			_animationCompleteCallback();
		}
		
		HandlePresentationComplete();
	}
	
}
