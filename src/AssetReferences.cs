/*
 * Gives each listed asset type its own concrete, non-generic subclass of AssetReference<T>, marked
 * Serializable, so a field can be declared with a fixed reference type instead of the generic one.
 * Each subclass adds nothing of its own: its parameterless constructor only calls the base
 * constructor, and all loading behavior comes from AssetReference<T>.
 */
using SoltaVex.Services.AssetManagement;

//A central file to define all scriptable objects that are part of the asset managment system
//need ***using SoltaVex.Services.AssetManagement*** to use

[System.Serializable]
public class AssetReferenceBossData : AssetReference<BossData> { public AssetReferenceBossData() : base() { } }

/// <summary>
/// To add a new asset type, copy one of these pairs and swap in the new target type. Keep the
/// [System.Serializable] attribute and the parameterless constructor.
/// </summary>
[System.Serializable]
public class AssetReferenceFinaleBossData : AssetReference<FinaleBossData> { public AssetReferenceFinaleBossData() : base() { } }

[System.Serializable]
public class AssetReferenceEconomy : AssetReference<Economy> { public AssetReferenceEconomy() : base() { } }

[System.Serializable]
public class AssetReferencePromoData : AssetReference<PromoData> { public AssetReferencePromoData() : base() { } }

[System.Serializable]
public class AssetReferenceMapPanelPrefabList : AssetReference<MapPanelPrefabList> { public AssetReferenceMapPanelPrefabList() : base() { } }

[System.Serializable]
public class AssetReferenceTimeSkipCardData : AssetReference<TimeSkipCardData> { public AssetReferenceTimeSkipCardData() : base() { } }
[System.Serializable]
public class AssetReferenceHashCoinsCardData : AssetReference<HashCoinsCardData> { public AssetReferenceHashCoinsCardData() : base() { } }
/// <summary>
/// The class name and its target type differ here: AssetReferenceLiquorCardData refers to
/// StoreLiquorCardData, so a search for the class by the wrapped type's name will not find it.
/// </summary>
[System.Serializable]
public class AssetReferenceLiquorCardData : AssetReference<StoreLiquorCardData> { public AssetReferenceLiquorCardData() : base() { } }
/// <summary>
/// In the same way, AssetReferenceFirstTimeBuyerPackData wraps FirstTimeBuyerPackCardData, and the
/// Card part of the type name is missing from the class name.
/// </summary>
[System.Serializable]
public class AssetReferenceFirstTimeBuyerPackData : AssetReference<FirstTimeBuyerPackCardData> { public AssetReferenceFirstTimeBuyerPackData() : base() { } }

[System.Serializable]
public class AssetReferenceCrateItemDataBase : AssetReference<CrateItemDataBase> { public AssetReferenceCrateItemDataBase() : base() { } }

[System.Serializable]
public class AssetReferenceCurrencyLootType : AssetReference<CurrencyLootType> { public AssetReferenceCurrencyLootType() : base() { } }

[System.Serializable]
public class AssetReferenceEventMilestoneList : AssetReference<EventMilestoneList> { public AssetReferenceEventMilestoneList() : base() { } }

[System.Serializable]
public class AssetReferenceCratePrefabFactory : AssetReference<CratePrefabFactory> { public AssetReferenceCratePrefabFactory() : base() { } }

[System.Serializable]
public class AssetReferenceCrateStackPrefabFactory : AssetReference<CrateStackPrefabFactory> { public AssetReferenceCrateStackPrefabFactory() : base() { } }

[System.Serializable]
public class AssetReferenceCorePrefabFactories : AssetReference<CorePrefabFactories> { public AssetReferenceCorePrefabFactories() : base() { } }

[System.Serializable]
public class AssetReferenceArtConfigurationData : AssetReference<ArtConfigurationData> { public AssetReferenceArtConfigurationData() : base() { } }

[System.Serializable]
public class AssetReferenceRewardsTiersData : AssetReference<RewardsTiersData> { public AssetReferenceRewardsTiersData() : base() { } }
