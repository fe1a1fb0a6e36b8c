using UnityEngine;
using UnityEngine.UI;

using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;

/// <summary>
/// Characters available to the user that they can unlock through their play.
/// </summary>
[CreateAssetMenu(menuName = "Data/Seasons/Boss Data")]
public class BossData : ScriptableObject
{
    #region Scriptable Object Inspectable fields

    /// <summary>
    /// Display name for character
    /// </summary>
    [SerializeField]
    private LocalizableString _displayName = null;

    /// <summary>
    /// Prefab for actual character asset object.
    /// </summary>
    [SerializeField]
    [WeakReference]
    private AssetReferencePrefab _characterPrefabAssetReference = null;

    /// <summary>
    /// Cached sprite used on the large resolution.
    /// </summary>
    private Sprite _largeSprite = null;

    /// <summary>
    /// Cached sprite used on the small resolution.
    /// </summary>
    private Sprite _smallSprite = null;

    /// <summary>
    /// Description of the boss
    /// </summary>
    [Header("BossEventDialog")]
    [SerializeField]
    private LocalizableString _description = null;

    /// <summary>
    /// Health of the boss fight
    /// </summary>
    [Header("BossFight")]
    [SerializeField]
    private int _bossHealth = 0;

    /// <summary>
    /// Duration of the boss fight in seconds
    /// </summary>
    [SerializeField]
    private int _bossFightDuration = 0;

    /// <summary>
    /// Description shown when the player lost
    /// </summary>
    [Header("Player Lost")]
    [SerializeField]
    private LocalizableString _playerLostDescription = null;

    /// <summary>
    /// Description shown when the player won
    /// </summary>
    [Header("Player Won")]
    [SerializeField]
    private LocalizableString _rickysDescription = null;

    /// <summary>
    /// Description shown when the player won
    /// </summary>
    [SerializeField]
    private LocalizableString _juliansDescription = null;

    /// <summary>
    /// Description shown when the player won
    /// </summary>
    [SerializeField]
    private LocalizableString _bubblesDescription = null;

    #endregion

    #region Properties

    /// <summary>
    /// Name for the character.
    /// </summary>
    public string displayName { get { return _displayName; } }

    /// <summary>
    /// Prefab for the character
    /// </summary>
    public GameObject characterPrefab { get { return _characterPrefabAssetReference.asset; } }

    /// <summary>
    /// Sprite to display in the big heist view
    /// </summary>
    public Sprite largeSprite
    {
        // The sprite cache is not serialized. It fills on the first successful get and is rebuilt
        // after the asset reloads.
        get
        {
            if (_largeSprite == null && _characterPrefabAssetReference != null && _characterPrefabAssetReference.asset != null)
            {
                // Transform.Find with a plain name searches only direct children of the prefab
                // root.
                Transform largeSprite = _characterPrefabAssetReference.asset.transform.Find("Large");

                if (largeSprite != null)
                {
                    // The child must carry an Image. Its sprite is cached, so later gets skip the
                    // lookup.
                    _largeSprite = largeSprite.GetComponent<Image>().sprite;
                }
            }

            // Null when the reference, the asset or the child is missing. In that case the lookup
            // runs again on the next get.
            return _largeSprite;
        }
    }

    /// <summary>
    /// Sprite to display in the small tile views
    /// </summary>
    public Sprite smallSprite
    {
        get
        {
            if (_smallSprite == null && _characterPrefabAssetReference != null && _characterPrefabAssetReference.asset != null)
            {
                // The same direct-child lookup as largeSprite, using a child named "Small".
                Transform smallSprite = _characterPrefabAssetReference.asset.transform.Find("Small");

                if (smallSprite != null)
                {
                    _smallSprite = smallSprite.GetComponent<Image>().sprite;
                }
            }

            return _smallSprite;
        }
    }

    /// <summary>
    /// Description of the boss
    /// </summary>
    public LocalizableString description { get { return _description; } }

    /// <summary>
    /// Both values are read straight from the inspector and stay 0 if never set. The duration is in
    /// seconds.
    /// </summary>
    public int bossHealth { get { return _bossHealth; } }

    public int bossFightDuration { get { return _bossFightDuration; } }

    /// <summary>
    /// Description shown when the player lost
    /// </summary>
    public LocalizableString playerLostDescription { get { return _playerLostDescription; } }

    /// <summary>
    /// Description shown when the player won
    /// </summary>
    public LocalizableString rickysDescription { get { return _rickysDescription; } }

    /// <summary>
    /// Description shown when the player won
    /// </summary>
    public LocalizableString juliansDescription { get { return _juliansDescription; } }

    /// <summary>
    /// Description shown when the player won
    /// </summary>
    public LocalizableString bubblesDescription { get { return _bubblesDescription; } }

    #endregion
}
