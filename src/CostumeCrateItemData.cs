/*
 * A crate reward that unlocks a costume, read from a weakly referenced asset unless another
 * CostumeData has been assigned through costumeData. Rarity, name and head sprite come from that
 * costume. Rewarding adds a new Costume upgradeable for the current user, and the effect queues a
 * one-second wait before the costume reveal.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using static UserData;

[CreateAssetMenu(menuName = "Data/Crate Item/Costume Crate Item Data")]
public class CostumeCrateItemData : CrateItemDataBase
{
    [SerializeField]
    [WeakReference]
    AssetReferenceCostumeData _costumeAssetReference;

    private CostumeData _generatedCostumeData;

    public CostumeData costumeData
    {
        get
        {
            return (_generatedCostumeData != null) ? _generatedCostumeData : this._costumeAssetReference.asset;
        }
        set
        {
            _generatedCostumeData = value;
        }
    }

    /// <summary>
    /// Returns false when no costume resolves; otherwise true only while the costume is locked in
    /// permanent progress.
    /// </summary>
    public override bool CanRewardForEvent()
    {
        if (costumeData == null)
        {
            return false;
        }

        return !UserData.current.IsUnlocked(UpgradeableType.Costume, costumeData, UserData.current.GetUserProgressDataFromContent(UserData.Content.Permanent));
    }

    public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
    {
        SequenceService.instance.QueueSequence(SequenceService.instance.WaitForSecondsSequence(1.0f));
        ScreenManager.instance.StartCostumeReveal(costumeData, () => { });
    }

    public override CrateItemDataBase GenerateReward()
    {
        return this;
    }

    public override CrateContentType GetCrateContentType()
    {
        return CrateContentType.Costume;
    }

    public override IProgressData GetProgressData()
    {
        return costumeData;
    }

    public override ItemRarity GetRarity()
    {
        return costumeData.rarity;
    }

    public override Sprite GetRewardIcon()
    {
        return costumeData.display.headSprite;
    }

    public override string GetRewardName()
    {
        return costumeData.displayName;
    }

    public override bool IsRarityEqualOrBetter(ItemRarity rarity)
    {
        return costumeData.rarity >= rarity;
    }

    public override void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0, UserData.Content contentMode = UserData.Content.None)
    {

        // Quantity and content mode are not used; each call adds one costume.
        UserData.current.AddUpgradeable(new Costume(costumeData), true, source, subsource);
    }
}
