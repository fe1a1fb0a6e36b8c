using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loot settings asset (Resources "Data/Settings/LootSettings"): the prefab each flying loot item
/// is spawned from and the permanent content's loot types.
/// </summary>
[CreateAssetMenu(menuName = "Settings/Loot")]
public class LootConfigurationSettings : ScriptableObject
{
    [SerializeField]
    private GameObject _lootItemPrefab;

    [SerializeField]
    private LootType _cashType;
    [SerializeField]
    private LootType _liquorType;
    [SerializeField]
    private LootType _hashcoinsType;
    [SerializeField]
    private LootType _cardType;

    [SerializeField, Tooltip("Further loot types that are looked up by name")]
    private List<LootType> _otherTypes = new List<LootType>();

    public GameObject lootItemPrefab { get { return _lootItemPrefab; } }

    public LootType cashType { get { return _cashType; } }
    public LootType liquorType { get { return _liquorType; } }
    public LootType hashcoinsType { get { return _hashcoinsType; } }
    public LootType cardType { get { return _cardType; } }

    /// <summary>
    /// Matches the loot type's asset name; null when no type has that name.
    /// </summary>
    public LootType GetLootType(string name)
    {
        foreach (LootType lootType in AllTypes())
        {
            if (lootType != null && lootType.name == name)
            {
                return lootType;
            }
        }

        return null;
    }

    private IEnumerable<LootType> AllTypes()
    {
        yield return _cashType;
        yield return _liquorType;
        yield return _hashcoinsType;
        yield return _cardType;
        foreach (LootType lootType in _otherTypes)
        {
            yield return lootType;
        }
    }
}
