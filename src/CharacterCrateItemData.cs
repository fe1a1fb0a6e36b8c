/*
 * A crate reward that unlocks a character, taken from a weakly referenced asset unless another
 * CharacterData has been assigned through characterData. Rarity, name, icon and progress data all
 * read that character. Rewarding adds a new Character upgradeable to the current user, and the
 * effect queues a one-second wait before starting the character reveal.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using static UserData;

[CreateAssetMenu(menuName = "Data/Crate Item/Character Crate Item Data")]
public class CharacterCrateItemData : CrateItemDataBase
{
    [SerializeField]
    [WeakReference]
    private AssetReferenceCharacterData _characterAssetReference;

    private CharacterData _generatedCharacterData;

    /// <summary>
    /// A non-null assigned value always takes precedence; assigning null falls back to the asset
    /// reference.
    /// </summary>
    public CharacterData characterData
    {
        get
        {
            return (_generatedCharacterData != null) ? _generatedCharacterData : this._characterAssetReference.asset;
        }
        set
        {
            _generatedCharacterData = value;
        }
    }

    public override ItemRarity GetRarity()
    {
        return characterData.characterRarity;
    }

    public override bool IsRarityEqualOrBetter(ItemRarity rarity)
    {
        return characterData.characterRarity >= rarity;
    }

    public override CrateContentType GetCrateContentType()
    {
        return CrateContentType.Character;
    }

    public override IProgressData GetProgressData()
    {
        return characterData;
    }

    public override CrateItemDataBase GenerateReward()
    {
        return this;
    }

    public override void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0, UserData.Content contentMode = UserData.Content.None)
    {
        // One character is granted whatever the quantity.
        Character character = new Character(characterData);
        UserData.current.AddUpgradeable(character, true, source, subsource);
    }

    public override string GetRewardName()
    {
        return characterData.displayName;
    }

    public override Sprite GetRewardIcon()
    {
        return characterData.defaultHeadSprite;
    }

    /// <summary>
    /// Offered only while the character is still locked in permanent progress, whatever the current
    /// content mode.
    /// </summary>
    public override bool CanRewardForEvent()
    {
        return !UserData.current.IsUnlocked(UpgradeableType.Character, characterData, UserData.current.GetUserProgressDataFromContent(UserData.Content.Permanent));
    }

    public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
    {
        SequenceService.instance.QueueSequence(SequenceService.instance.WaitForSecondsSequence(1.0f));
        ScreenManager.instance.StartCharacterRevealSequence(characterData, () => { });
    }
}
