/*
 * Base class for every event reward card. Initialize first lets the subclass fill in its content.
 * On a locked card it then gives every child Image, inactive ones included, a gray-scale material,
 * and it toggles the optional lock and check icons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class EventRewardCard : MonoBehaviour
{
    [HeaderAttribute("Event Reward Card Settings")]
    [SerializeField] private GameObject _lockIcon;
    [SerializeField] private GameObject _checkIcon;

    /// <summary>
    /// Made at runtime only for locked cards, so this card owns it and destroys it in OnDestroy.
    /// </summary>
    private Material _grayScaleMaterial;

    private void OnDestroy()
    {
        if (_grayScaleMaterial != null)
        {
            Destroy(_grayScaleMaterial);
        }
    }

    public void Initialize(CrateItemDataBase crateItem, bool showLock, bool showCheck)
    {
        // The subclass runs before the gray-scale pass, but the image search also includes
        // inactive children, so displays hidden during setup are still grayed.
        OnInitialize(crateItem, showLock);

        if (showLock)
        {
            // Gray scale clip all of the images in the panel
            Shader shader = Shader.Find("Sprites/GrayScaleClip");
            // If the shader is not found by name, a locked card keeps its normal colours and only
            // the lock icon marks it.
            if (shader != null)
            {
                _grayScaleMaterial = new Material(shader);

                var images = GetComponentsInChildren<Image>(true);
                foreach (var image in images)
                {
                    image.material = _grayScaleMaterial;
                }
            }
        }

        if (_lockIcon != null)
        {
            _lockIcon.SetActive(showLock);
        }

        if (_checkIcon != null)
        {
            _checkIcon.SetActive(showCheck);
        }
    }

    protected abstract void OnInitialize(CrateItemDataBase crateItem, bool locked);
}
