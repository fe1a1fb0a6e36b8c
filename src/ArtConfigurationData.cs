/*
 * Holds the game's art settings as a Unity asset: weakly referenced sprites and prefabs, currency
 * and rarity settings, and lookups that pick a sprite for a character or a crate item.
 * PreloadAssets runs four loaders side by side, for rarity settings, currency settings, the
 * character card backing and five closed crate icons, and finishes once each loader has set its
 * own completion flag. The rarity and currency loaders keep pending lists that their completion
 * callbacks shrink. The sprite properties read each reference's asset directly and start no load
 * themselves, so they rely on preloading for what it covers.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Settings/Art")]
public class ArtConfigurationData : ScriptableObject
{
	[Header("Map Configuration")]
	[SerializeField]
	private int _footerHeight;

	[Header("Icons")]
	[WeakReference]
	public AssetReferenceSprite buyButtonEnabledIcon;

	[WeakReference]
	public AssetReferenceSprite buyButtonDisabledIcon;

	[WeakReference]
	public AssetReferenceSprite rarityBackingSprite;

	[WeakReference]
	public AssetReferenceSprite timedTrunkIcon;

	[WeakReference]
	public AssetReferenceSprite genericCardIcon;

	[WeakReference]
	public AssetReferenceSprite breakpointTrunkIcon;

	[WeakReference]
	public AssetReferenceSprite seasonCompleteIcon;

	[WeakReference]
	public AssetReferenceSprite timerCrateClosedIcon;

	[WeakReference]
	public AssetReferenceSprite timerCrateOpenenIcon;

	[WeakReference]
	public AssetReferenceSprite bronzeCrateClosedIcon;

	[WeakReference]
	public AssetReferenceSprite bronzeCrateOpenedIcon;

	[WeakReference]
	public AssetReferenceSprite silverCrateClosedIcon;

	[WeakReference]
	public AssetReferenceSprite silverCrateOpenedIcon;

	[WeakReference]
	public AssetReferenceSprite goldCrateClosedIcon;

	[WeakReference]
	public AssetReferenceSprite goldCrateOpenedIcon;

	[WeakReference]
	public AssetReferenceSprite legendaryCrateClosedIcon;

	[WeakReference]
	public AssetReferenceSprite legendaryCrateOpenedIcon;

	[WeakReference]
	public AssetReferenceSprite policeCrate01ClosedIcon;

	[WeakReference]
	public AssetReferenceSprite policeCrate01OpenedIcon;

	[WeakReference]
	public AssetReferenceSprite policeCrate02ClosedIcon;

	[WeakReference]
	public AssetReferenceSprite policeCrate02OpenedIcon;

	[WeakReference]
	public AssetReferenceSprite policeCrate03ClosedIcon;

	[WeakReference]
	public AssetReferenceSprite policeCrate03OpenedIcon;

	[WeakReference]
	public AssetReferenceSprite policeCrate04ClosedIcon;

	[WeakReference]
	public AssetReferenceSprite policeCrate04OpenedIcon;

	[WeakReference]
	public AssetReferencePrefab timeCratePrefab;

	[WeakReference]
	public AssetReferencePrefab bronzeCratePrefab;

	[WeakReference]
	public AssetReferencePrefab silverCratePrefab;

	[WeakReference]
	public AssetReferencePrefab goldCratePrefab;

	[WeakReference]
	public AssetReferencePrefab legendaryCratePrefab;

	[WeakReference]
	public AssetReferencePrefab policeCratePrefab;

	[WeakReference]
	public AssetReferencePrefab starterPackCratePrefab;

	[WeakReference]
	public AssetReferencePrefab crateCardRevealPrefab;

	[WeakReference]
	public AssetReferenceSprite allBusinessesIconSmall;

	[WeakReference]
	public AssetReferenceSprite allBusinessesIconLarge;

	[WeakReference]
	public AssetReferenceSprite allCharactersIconSmall;

	[WeakReference]
	public AssetReferenceSprite allCharactersIconLarge;

	[WeakReference]
	public AssetReferenceSprite costumeIconLarge;

	[WeakReference]
	public AssetReferenceSprite fuckOffIcon;

	[WeakReference]
	public AssetReferenceSprite timerReductionPerkIcon;

	[WeakReference]
	public AssetReferenceSprite discountPerkIcon;

	[WeakReference]
	public AssetReferenceSprite tapPowerPerkIcon;

	[WeakReference]
	public AssetReferenceSprite tradeIconSmall;

	[WeakReference]
	public AssetReferenceSprite tradeIconLarge;

	[WeakReference]
	public AssetReferenceSprite starImageActive;

	[WeakReference]
	public AssetReferenceSprite starImageInactive;

	[Header("Promos")]
	[WeakReference]
	public AssetReferenceSprite globalPromoForeground;

	[WeakReference]
	public AssetReferenceSprite globalPromoEventForeground;

	[WeakReference]
	public AssetReferenceSprite seasonalPromoTitleSprite;

	[WeakReference]
	public AssetReferenceSprite seasonalGlobalPromoTitleSprite;

	[WeakReference]
	public AssetReferenceSprite eventGlobalPromoTitleSprite;

	[Header("Currency")]
	[SerializeField]
	private CurrencySettings _hashcoinCurrencySettings;

	[SerializeField]
	private CurrencySettings _liquorCurrencySettings;

	[SerializeField]
	private CurrencySettings _cashCurrencySettings;

	[Header("Cards")]
	[SerializeField]
	[WeakReference]
	private AssetReferenceSprite _characterUnlockCardBacking;

	[SerializeField]
	private List<RaritySettings> _characterRaritySettings = new List<RaritySettings>();

	[SerializeField]
	private List<RaritySettings> _costumeRaritySettings = new List<RaritySettings>();

	[SerializeField]
	private RaritySettings _businessRaritySettings;

	[SerializeField]
	private RaritySettings _shardRaritySettings;

	[Header("Shards")]
	[SerializeField]
	[WeakReference]
	private AssetReferenceSprite _shardsIcon;

	[SerializeField]
	[WeakReference]
	private AssetReferenceSprite _shardsMiniIcon;

	[SerializeField]
	[WeakReference]
	private AssetReferenceSprite _shardsMiniWhiteOutlineIcon;

	/// <summary>
	/// GetRepeaterRewardIcon searches this list by the exact runtime type of a crate item, and the
	/// first entry whose type matches wins.
	/// </summary>
	[Header("Repeater")]
	[SerializeField]
	private List<RepeaterRewardIcon> _repeaterRewardIcons;

	[SerializeField]
	private List<RepeaterRewardIcon> _repeaterRewardIconsWithWhiteOutline;

	/// <summary>
	/// These are runtime-only completion flags, one per loader started by PreloadAssetsCoroutine.
	/// NonSerialized keeps them out of the saved asset, and the coroutine clears all four before it
	/// starts the loaders.
	/// </summary>
	[NonSerialized]
	private bool _raritySettingsPreloaded;

	[NonSerialized]
	private bool _cardBackingsPreloaded;

	[NonSerialized]
	private bool _currencyIconsPreloaded;

	[NonSerialized]
	private bool _crateIconsPreloaded;

	/// <summary>
	/// Holds the items whose Preload callback has not fired yet. Each entry is added before its
	/// Preload starts and removed by the matching callback, so the list is empty again after a
	/// complete preload.
	/// </summary>
	[NonSerialized]
	private List<RaritySettings> _raritySettingsToLoad = new List<RaritySettings>();

	[NonSerialized]
	private List<CurrencySettings> _currencySettingsToLoad = new List<CurrencySettings>();

	public int footerHeight => _footerHeight;

	public CurrencySettings hashcoinCurrencySettings => _hashcoinCurrencySettings;

	public CurrencySettings liquorCurrencySettings => _liquorCurrencySettings;

	public CurrencySettings cashCurrencySettings => _cashCurrencySettings;

	public Sprite characterUnlockCardBacking => _characterUnlockCardBacking.asset;

	public List<RaritySettings> characterRaritySettings => _characterRaritySettings;

	public List<RaritySettings> costumeRaritySettings => _costumeRaritySettings;

	public RaritySettings businessRaritySettings => _businessRaritySettings;

	public RaritySettings shardRaritySettings => _shardRaritySettings;

	/// <summary>
	/// PreloadAssets does not load the three shard sprites, so these properties return whatever
	/// their references currently hold.
	/// </summary>
	public Sprite shardsIcon => _shardsIcon.asset;

	public Sprite shardsMiniIcon => _shardsMiniIcon.asset;

	public Sprite shardsMiniWhiteOutlineIcon => _shardsMiniWhiteOutlineIcon.asset;

	/// <summary>
	/// Starts the whole preload as a TaskManager task and returns its Coroutine, so a caller can
	/// yield on it until all four loaders are done.
	/// </summary>
	public Coroutine PreloadAssets()
	{
		return TaskManager.CreateTask(PreloadAssetsCoroutine()).Start();
	}

	private IEnumerator PreloadAssetsCoroutine()
	{
		// The flags are cleared first so that a repeated call waits for fresh loads, instead of
		// finishing at once on flags left over from an earlier run.
		_raritySettingsPreloaded = false;
		_cardBackingsPreloaded = false;
		_currencyIconsPreloaded = false;
		_crateIconsPreloaded = false;
		TaskManager.CreateTask(PreloadRaritySettings()).Start();
		TaskManager.CreateTask(PreloadCurrencySettings()).Start();
		TaskManager.CreateTask(PreloadCardBackings()).Start();
		TaskManager.CreateTask(PreloadCrateIcons()).Start();
		// The four loaders run at the same time, and this wait ends only when every one of them
		// has set its flag. A single load that never completes keeps PreloadAssets from finishing.
		yield return new WaitUntil(() => _raritySettingsPreloaded && _cardBackingsPreloaded && _currencyIconsPreloaded && _crateIconsPreloaded);
	}

	private IEnumerator PreloadRaritySettings()
	{
		foreach (RaritySettings characterRaritySetting in characterRaritySettings)
		{
			// The item is added before its Preload starts, so a callback that runs during Start
			// still finds it to remove. In the other order the item would stay in the list and the
			// wait below would never end.
			_raritySettingsToLoad.Add(characterRaritySetting);
			TaskManager.CreateTask(characterRaritySetting.Preload(OnRarityPreloadDone)).Start();
		}
		foreach (RaritySettings costumeRaritySetting in costumeRaritySettings)
		{
			_raritySettingsToLoad.Add(costumeRaritySetting);
			TaskManager.CreateTask(costumeRaritySetting.Preload(OnRarityPreloadDone)).Start();
		}
		_raritySettingsToLoad.Add(businessRaritySettings);
		TaskManager.CreateTask(businessRaritySettings.Preload(OnRarityPreloadDone)).Start();
		yield return new WaitUntil(() => _raritySettingsToLoad.Count <= 0);
		_raritySettingsPreloaded = true;
	}

	private void OnRarityPreloadDone(RaritySettings raritySettings)
	{
		// List.Remove takes out one occurrence. A settings object listed twice is added twice and
		// removed once per callback, so the count goes 2, 1, 0 and the wait still ends.
		_raritySettingsToLoad.Remove(raritySettings);
	}

	private IEnumerator PreloadCardBackings()
	{
		yield return _characterUnlockCardBacking.LoadAsyncCoroutine();
		_cardBackingsPreloaded = true;
	}

	private IEnumerator PreloadCurrencySettings()
	{
		// Uses the same pending-list pattern as PreloadRaritySettings for the three currency
		// settings: add each one, start it, then wait for the callbacks to empty the list.
		_currencySettingsToLoad.Add(hashcoinCurrencySettings);
		TaskManager.CreateTask(hashcoinCurrencySettings.Preload(OnCurrencyPreloadDone)).Start();
		_currencySettingsToLoad.Add(liquorCurrencySettings);
		TaskManager.CreateTask(liquorCurrencySettings.Preload(OnCurrencyPreloadDone)).Start();
		_currencySettingsToLoad.Add(cashCurrencySettings);
		TaskManager.CreateTask(cashCurrencySettings.Preload(OnCurrencyPreloadDone)).Start();
		yield return new WaitUntil(() => _currencySettingsToLoad.Count <= 0);
		_currencyIconsPreloaded = true;
	}

	private void OnCurrencyPreloadDone(CurrencySettings currencySetting)
	{
		_currencySettingsToLoad.Remove(currencySetting);
	}

	private IEnumerator PreloadCrateIcons()
	{
		// The five closed crate icons load one after another, not in parallel. The opened icons,
		// the police crate icons and the prefabs are not loaded here.
		yield return bronzeCrateClosedIcon.LoadAsyncCoroutine();
		yield return silverCrateClosedIcon.LoadAsyncCoroutine();
		yield return goldCrateClosedIcon.LoadAsyncCoroutine();
		yield return legendaryCrateClosedIcon.LoadAsyncCoroutine();
		yield return timerCrateClosedIcon.LoadAsyncCoroutine();
		_crateIconsPreloaded = true;
	}

	/// <summary>
	/// Picks the influence icon by role. BusinessModifier switches on businessInfluence, Repeater
	/// defers to RepeaterUtilities with the character's level, and any other role returns null.
	/// characterData must be non-null, since its role is read first.
	/// </summary>
	public Sprite GetCharacterInfluenceIcon(CharacterData characterData)
	{
		Sprite result = null;
		CharacterRoleType characterRoleType = characterData.characterRoleType;
		if (characterRoleType == CharacterRoleType.BusinessModifier)
		{
			switch (characterData.businessInfluence)
			{
			// TapPower returns fuckOffIcon's sprite. One returns the upgrade business's
			// iconSprite, or null when none is set. All returns the large all-businesses sprite.
			// Any other influence value leaves result null.
			case BusinessInfluence.TapPower:
				result = fuckOffIcon.asset;
				break;
			case BusinessInfluence.One:
				if (characterData.upgradeBusinessData != null)
				{
					result = characterData.upgradeBusinessData.iconSprite;
				}
				break;
			case BusinessInfluence.All:
				result = allBusinessesIconLarge.asset;
				break;
			}
		}
		else if (characterData.characterRoleType == CharacterRoleType.Repeater)
		{
			result = RepeaterUtilities.GetRepeaterRewardIcon(characterData, characterData.level);
		}
		return result;
	}

	/// <summary>
	/// Returns null for a null item or when no entry matches. The match compares exact types, so an
	/// item of a subclass of a listed type finds nothing unless that subclass has its own entry.
	/// When two entries list one type, List.Find returns the first.
	/// </summary>
	public Sprite GetRepeaterRewardIcon(CrateItemDataBase crateItemDataBase)
	{
		Sprite result = null;
		if (crateItemDataBase != null)
		{
			Type crateItemDateBaseType = crateItemDataBase.GetType();
			RepeaterRewardIcon repeaterRewardIcon = _repeaterRewardIcons.Find((RepeaterRewardIcon x) => x.typeReference.type == crateItemDateBaseType);
			if (repeaterRewardIcon != null)
			{
				result = repeaterRewardIcon.icon;
			}
		}
		return result;
	}

	/// <summary>
	/// Runs the same lookup over the white-outline list, which is configured separately, so a type
	/// present in one list may return null here.
	/// </summary>
	public Sprite GetRepeaterRewardIconWithWhiteOutline(CrateItemDataBase crateItemDataBase)
	{
		Sprite result = null;
		if (crateItemDataBase != null)
		{
			Type crateItemDateBaseType = crateItemDataBase.GetType();
			RepeaterRewardIcon repeaterRewardIcon = _repeaterRewardIconsWithWhiteOutline.Find((RepeaterRewardIcon x) => x.typeReference.type == crateItemDateBaseType);
			if (repeaterRewardIcon != null)
			{
				result = repeaterRewardIcon.icon;
			}
		}
		return result;
	}
}
