/*
 * Component on a costume's display prefab that holds the prefab used for each screen layout, such
 * as puppet, large, card, small, head and popups. Optional layouts fall back to the large prefab,
 * and the head sprites are read lazily from the first Image in the head prefabs and then cached.
 * The static helpers place one of these prefabs into a UI container. They replace whatever the
 * container held and by default stretch the new instance to fill it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CostumeDisplay : MonoBehaviour
{
	[Header("Required Layouts")]
	[SerializeField]
	private GameObject _puppetPrefab;

	[SerializeField]
	private GameObject _largePrefab;

	[SerializeField, Tooltip("For custom layout in cards")]
	private GameObject _cardPrefab;

	[SerializeField]
	private GameObject _smallPrefab;

	[SerializeField]
	private GameObject _headPrefab;
	
	[NonSerialized]
	private Sprite _headSprite;

	[SerializeField, Tooltip("For custom layout in new character popups")]
	private GameObject _newCharacterPrefab;

	[SerializeField, Tooltip("For custom layout in character info in promos")]
	private GameObject _characterInfoPrefab;

	[Header("Required only for Shards")]
	[SerializeField]
	private GameObject _headWithWhiteOutlinePrefab;
	
	[NonSerialized]
	private Sprite _headWithWhiteOutlineSprite;
	
    #region public methods

    /// <summary>
    /// Adds the Prefab to the transform.  Mainly used to build a display from prefabs
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="transform"></param>
    /// <returns></returns>
    public static GameObject AddAndScalePrefabToTransform(GameObject prefab, Transform transform, bool resetAnchors = true)
    {
        // A placeholder Image on the container is blanked so that only the spawned prefab is
        // visible.
        Image image = transform.GetComponent<Image>();

        if (image != null)
        {
            image.sprite = null;
            image.color = Color.clear;
        }

        //remove old prefabs
        for (int i = 0; i < transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays constant during
            // this loop and indexing by i reaches every old child.
            Transform child = transform.GetChild(i);
            UnityEngine.Object.Destroy(child.gameObject);
        }

        // The old children still exist until the frame ends, so the new instance sits beside them
        // briefly.
        GameObject result = GameObject.Instantiate(prefab, transform);

        if (resetAnchors)
        {
            // The prefab must have a RectTransform. Anchors of 0 to 1 with a zero sizeDelta make
            // the instance match the parent's size.
            RectTransform rectTransform = result.GetComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
        }

        return result;
    }

    /// <summary>
    ///     Adds the Prefab to the transform, forcing a specific Vector2 of local scales.  Mainly used to build a display from prefabs
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="transform"></param>
    /// <param name="forceScale"></param>
    /// <returns></returns>
    public static GameObject AddAndScalePrefabToTransform(GameObject prefab, Transform transform, Vector2 forceScale, bool resetAnchors = true)
    {
        // Performs the normal placement, then overrides the scale. The Vector2 converts to a
        // Vector3 with z set to 0.
        GameObject spawnedPrefab = AddAndScalePrefabToTransform(prefab, transform, resetAnchors);
        RectTransform spawnedRectTransform = spawnedPrefab.GetComponent<RectTransform>();
        spawnedRectTransform.localScale = forceScale;

        return spawnedPrefab;
    }

    public static Vector2 GetSmallPrefabDimensions(CostumeDisplay costumeDisplay)
    {
        // Stays zero when the display is null or the small prefab has no LayoutElement. An unset
        // preferred size on a LayoutElement reads as -1.
        Vector2 vec = Vector2.zero;

        if (costumeDisplay != null)
        {
            var le = costumeDisplay.smallPrefab.GetComponent<LayoutElement>();

            if (le != null)
            {
                vec.x = le.preferredWidth;
                vec.y = le.preferredHeight;
            }
        }

        return vec;
    }

    #endregion

    #region public properties

    public GameObject puppetPrefab => _puppetPrefab;

    public GameObject largePrefab => _largePrefab;

    /// <summary>
    /// The card, new character and character info layouts all use the large prefab when no custom
    /// one is assigned.
    /// </summary>
    public GameObject cardPrefab => _cardPrefab != null ? _cardPrefab : _largePrefab;

    public GameObject smallPrefab => _smallPrefab;

    public GameObject headPrefab => _headPrefab;

    public Sprite headSprite
    {
	    get
	    {
		    // Looked up on first access only; the cache field is NonSerialized, so it is not saved
		    // with the asset.
		    if (_headSprite == null)
		    {
			    _headSprite = _headPrefab.GetComponentInChildren<Image>().sprite;
		    }
		    return _headSprite;
	    }
    }

    public GameObject newCharacterPrefab => _newCharacterPrefab != null ? _newCharacterPrefab : _largePrefab;

    public GameObject characterInfoPrefab => _characterInfoPrefab != null ? _characterInfoPrefab : _largePrefab;

    #region optional prefabs

    //custom
    public GameObject headWithWhiteOutlinePrefab => _headWithWhiteOutlinePrefab;

    public Sprite headWithWhiteOutlineSprite
    {
        get
        {
            // Without a dedicated outline prefab this reuses headSprite, and that result is then
            // cached here too.
            if (_headWithWhiteOutlineSprite == null)
            {
                if (_headWithWhiteOutlinePrefab != null)
                {
                    _headWithWhiteOutlineSprite = _headWithWhiteOutlinePrefab.GetComponentInChildren<Image>().sprite;
                }
                else
                {
                    _headWithWhiteOutlineSprite = headSprite;
                }
            }
            return _headWithWhiteOutlineSprite;
        }
    }

    #endregion

    #endregion
}
