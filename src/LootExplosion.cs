using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A reward fly-out: the loot is split into sprites that burst out from a point, then fly into
/// the HUD target of their loot type. Each sprite delivers its share when it arrives: it is given
/// to the user, or, when the amount was given beforehand and hidden behind a currency offset, it
/// takes its share off that offset.
/// </summary>
public class LootExplosion : MonoBehaviour
{
    /// <summary>
    /// Where the loot appears, and the layer of its items (null keeps the prefab's).
    /// </summary>
    public class SpawnParameters
    {
        public SpawnParameters(Vector3 position, string layer = null)
        {
            this.position = position;
            this.layer = layer;
        }

        public Vector3 position { get; private set; }
        public string layer { get; private set; }
    }

    /// <summary>
    /// The analytics source of the reward, when it is to be reported.
    /// </summary>
    public class MentorParameters
    {
        public MentorParameters(bool sendMentorEvent, string source = "", string subsource = "")
        {
            this.sendMentorEvent = sendMentorEvent;
            this.source = source;
            this.subsource = subsource;
        }

        public bool sendMentorEvent { get; private set; }
        public string source { get; private set; }
        public string subsource { get; private set; }
    }

    /// <summary>
    /// With useOffset the amount was already given and is hidden behind the currency offset group
    /// groupId; the loot then releases the offset instead of giving the amount again.
    /// </summary>
    public class OffsetParameters
    {
        public OffsetParameters(bool useOffset, int groupId = -1)
        {
            this.useOffset = useOffset;
            this.groupId = groupId;
        }

        public bool useOffset { get; private set; }
        public int groupId { get; private set; }
    }

    private const float EXPLOSION_DURATION = 0.35f;
    private const float COLLECT_DURATION = 0.5f;

    private class LootItem
    {
        public LootSprite lootSprite;
        public LootItemDisplay display;
        public Vector3 startPosition;
        public bool delivered;
    }

    private LootType _lootType;
    private SpawnParameters _spawnParameters;
    private MentorParameters _mentorParameters;
    private OffsetParameters _offsetParameters;
    private Action _onItemCollected;
    private Action _onExplosionComplete;
    private Action _onComplete;

    private readonly List<LootItem> _items = new List<LootItem>();
    private ILootTarget _target;
    private bool _explosionCompleted;
    private bool _finished;

    /// <summary>
    /// Spawns the loot and starts it flying. onItemCollected runs for each item that arrives,
    /// onExplosionComplete once the burst is over, complete once all the loot is delivered.
    /// </summary>
    public static LootExplosion Explode(LootType lootType, object amountOrData, SpawnParameters spawnParameters, MentorParameters mentorParameters = null, OffsetParameters offsetParameters = null, Action onItemCollected = null, Action onExplosionComplete = null, Action complete = null)
    {
        LootHudManager hud = LootHudManager.instance;

        GameObject explosionObject = new GameObject("LootExplosion");
        if (hud != null)
        {
            explosionObject.transform.SetParent(hud.transform, false);
        }

        LootExplosion explosion = explosionObject.AddComponent<LootExplosion>();
        explosion._lootType = lootType;
        explosion._spawnParameters = spawnParameters;
        explosion._mentorParameters = mentorParameters ?? new MentorParameters(false);
        explosion._offsetParameters = offsetParameters ?? new OffsetParameters(false);
        explosion._onItemCollected = onItemCollected;
        explosion._onExplosionComplete = onExplosionComplete;
        explosion._onComplete = complete;

        explosion.Spawn(amountOrData);
        explosion.StartCoroutine(explosion.Fly());
        return explosion;
    }

    private void Spawn(object amountOrData)
    {
        GameObject targetObject = LootHudManager.instance != null ? LootHudManager.instance.GetTarget(_lootType) : null;
        _target = targetObject != null ? targetObject.GetComponent<ILootTarget>() : null;

        LootSprite[] sprites = _lootType.GetSprites(amountOrData, _lootType.desiredSpriteCount);
        if (sprites == null || sprites.Length == 0)
        {
            // Nothing to draw: the whole amount travels as one item.
            sprites = new LootSprite[] { new LootSprite(_lootType, _lootType.displaySprite, amountOrData) };
        }

        bool canDisplay = DataManager.instance.lootConfigurationData.lootItemPrefab != null;

        foreach (LootSprite lootSprite in sprites)
        {
            LootItem item = new LootItem();
            item.lootSprite = lootSprite;
            item.startPosition = _spawnParameters.position;

            if (canDisplay)
            {
                item.display = LootItemDisplay.SpawnLootItem(lootSprite.sprite, _spawnParameters.position, _spawnParameters.layer, null, null);
            }

            _items.Add(item);

            if (_target != null)
            {
                _target.OnCollectableItemSpawned();
            }
        }
    }

    private IEnumerator Fly()
    {
        // The burst: each item moves out to its explosion point.
        float time = 0f;
        while (time < EXPLOSION_DURATION)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / EXPLOSION_DURATION);
            foreach (LootItem item in _items)
            {
                if (item.display != null)
                {
                    item.display.transform.position = Vector3.Lerp(item.startPosition, item.display.targetExplosionPosition, t);
                }
            }
            yield return null;
        }

        CompleteExplosion();

        // The collection: each item flies into the target and delivers on arrival.
        Vector3 targetPosition = _target != null ? (Vector3)_target.GetLootTargetWorldRect().center : _spawnParameters.position;
        foreach (LootItem item in _items)
        {
            if (item.display != null)
            {
                item.startPosition = item.display.transform.position;
            }
        }

        time = 0f;
        while (time < COLLECT_DURATION)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / COLLECT_DURATION);
            foreach (LootItem item in _items)
            {
                if (item.display != null)
                {
                    item.display.transform.position = Vector3.Lerp(item.startPosition, targetPosition, t);
                }
            }
            yield return null;
        }

        RecycleItemsNow();
    }

    private void CompleteExplosion()
    {
        if (_explosionCompleted)
        {
            return;
        }

        _explosionCompleted = true;
        if (_onExplosionComplete != null)
        {
            _onExplosionComplete();
        }
    }

    private void Deliver(LootItem item)
    {
        if (item.delivered)
        {
            return;
        }

        item.delivered = true;

        if (_offsetParameters.useOffset)
        {
            _lootType.RemoveOffset(item.lootSprite.amountOrData, _offsetParameters.groupId);
        }
        else
        {
            _lootType.Give(item.lootSprite.amountOrData);
        }

        if (item.display != null)
        {
            item.display.collided = true;
            Destroy(item.display.gameObject);
            item.display = null;
        }

        if (_target != null)
        {
            _target.DidCollect();
        }

        if (_onItemCollected != null)
        {
            _onItemCollected();
        }
    }

    /// <summary>
    /// Ends the fly-out at once: every item not yet arrived delivers now, and the completion
    /// callbacks run.
    /// </summary>
    public void RecycleItemsNow()
    {
        if (_finished)
        {
            return;
        }

        _finished = true;
        StopAllCoroutines();
        CompleteExplosion();

        foreach (LootItem item in _items)
        {
            Deliver(item);
        }

        AudioClip sound = _lootType.GetCollectedSound();
        if (sound != null)
        {
            SoltaVex.Singleton<AudioController>.instance.PlayOneShot(sound);
        }

        if (_onComplete != null)
        {
            _onComplete();
        }

        Destroy(gameObject);
    }
}
