/*
 * Spawns one loot sprite under the loot HUD and picks a randomized point for it to burst towards.
 * Other code reads the public callbacks, the collided flag and the exposed properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootItemDisplay : MonoBehaviour {

    private static GameObject _itemDisplayPrefab;

    [SerializeField]
    private Image _spriteImage;

    // Set to true after the LootItemDisplay is known to have collided with something.
    [HideInInspector]
    public bool collided = false;

    public System.Action onExplosionCompleted;
    public System.Action onCollected;

    private Vector2 _targetExplosionPosition;
    private float _targetExplosionDistance = 2.2f;
    private float _smoothing = 5f;

    public Image spriteImage { get { return _spriteImage; } }
    public Vector2 targetExplosionPosition { get { return _targetExplosionPosition; } }
    public float smoothing { get { return _smoothing; } }

    internal static LootItemDisplay SpawnLootItem(Sprite sprite, Vector3 spawningPosition, string layer, System.Action onExplosionCompleted, System.Action onCollected) {

        // The prefab is looked up from the configuration once and then kept in the static field.
        _itemDisplayPrefab = _itemDisplayPrefab ?? DataManager.instance.lootConfigurationData.lootItemPrefab;
        LootItemDisplay lootItemDisplay = _itemDisplayPrefab.Spawn(LootHudManager.instance.transform, spawningPosition, false).GetComponent<LootItemDisplay>();
        lootItemDisplay.transform.localScale = Vector3.one; // Not sure why this is necessary, but this seems vulnerable to prefab scale if not...

        if (!string.IsNullOrEmpty(layer)) {
            lootItemDisplay.gameObject.layer = LayerMask.NameToLayer(layer);
        }

        // Varies the default smoothing of 5 to a value between 4 and 6.
        lootItemDisplay._smoothing *= Random.Range(0.8f, 1.2f);
        // Sets the position again after spawning, to the exact spawn point.
        lootItemDisplay.transform.position = spawningPosition;

        lootItemDisplay._spriteImage.sprite = sprite;
        // Sizes the image to the sprite's native pixel size.
        lootItemDisplay._spriteImage.SetNativeSize();

        lootItemDisplay.onExplosionCompleted = onExplosionCompleted;
        lootItemDisplay.onCollected = onCollected;

        float distance = lootItemDisplay._targetExplosionDistance * Random.Range(0.8f, 1.2f);

        // The base distance of 2.2 is scaled by 0.8 to 1.2, so the target lies 1.76 to 2.64 units
        // away in a random direction; a zero random point normalizes to zero and leaves the target
        // at the spawn point.
        lootItemDisplay._targetExplosionPosition = (Vector2)spawningPosition + (Random.insideUnitCircle.normalized * distance);

        return lootItemDisplay;
    }
}
