using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD layer loot flies over: it holds the spawned loot items and knows, for each loot type,
/// the HUD object (an ILootTarget) the loot is collected into.
/// </summary>
public class LootHudManager : MonoBehaviour
{
    private static LootHudManager _instance;

    public static LootHudManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<LootHudManager>();
            }
            return _instance;
        }
    }

    [Serializable]
    private class LootTargetEntry
    {
        [SerializeField]
        private LootType _lootType = null;
        [SerializeField]
        private GameObject _target = null;

        public LootType lootType { get { return _lootType; } }
        public GameObject target { get { return _target; } }
    }

    #region Inspector Data
    [SerializeField]
    private List<LootTargetEntry> _lootTargets = new List<LootTargetEntry>();
    #endregion

    private readonly Dictionary<LootType, GameObject> _addedTargets = new Dictionary<LootType, GameObject>();

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Registers (or replaces) the object loot of this type flies to, e.g. the event's own
    /// currencies into the HUD bars.
    /// </summary>
    public void AddLootTarget(LootType lootType, GameObject target)
    {
        if (lootType == null)
        {
            return;
        }

        _addedTargets[lootType] = target;
    }

    /// <summary>
    /// The object loot of this type flies to: a registered target first, else the HUD bar of its
    /// currency, or the character screen button for cards.
    /// </summary>
    public GameObject GetTarget(LootType lootType)
    {
        GameObject target;
        if (lootType != null && _addedTargets.TryGetValue(lootType, out target) && target != null)
        {
            return target;
        }

        foreach (LootTargetEntry entry in _lootTargets)
        {
            if (entry != null && entry.lootType == lootType && entry.target != null)
            {
                return entry.target;
            }
        }

        HudManager hud = HudManager.instance;
        if (hud == null || lootType == null)
        {
            return null;
        }

        if (lootType == LootType.cash && hud.cashBar != null)
        {
            return hud.cashBar.gameObject;
        }
        if (lootType == LootType.liquor && hud.liquorBar != null)
        {
            return hud.liquorBar.gameObject;
        }
        if (lootType == LootType.hashcoins && hud.hashCoinBar != null)
        {
            return hud.hashCoinBar.gameObject;
        }
        if (lootType == LootType.card)
        {
            return hud.characterScreenButton;
        }

        return null;
    }
}
