/*
 * Applies the configured DeviceTransformBase overrides once, in Awake, when the main camera's
 * aspect ratio (width divided by height) meets the chosen comparison against
 * _specifiedAspectRatio. Every comparison treats ratios that Mathf.Approximately considers equal
 * as equal, so tiny floating-point differences still count as a match.
 */
using UnityEngine;

public class DeviceAspectTransform : DeviceTransformBase
{
    private enum ActivationBehaviour
    {
        OnlySpecifiedAspect,
        SpecifiedAspectAndWider,
        SpecifiedAspectAndThinner,
        WiderThanSpecified,
        ThinnerThanSpecified
    }

    /// <summary>
    /// Compared against Camera.main.aspect; e.g. a 1920x1080 view gives about 1.778 and a 1080x1920
    /// view about 0.5625.
    /// </summary>
    [SerializeField]
    private float _specifiedAspectRatio;

    [SerializeField]
    private ActivationBehaviour _activatesOn;

	private void Awake()
	{
        // Needs a camera tagged MainCamera, because Camera.main returns null when there isn't one.
        float deviceAspectRatio = Camera.main.aspect;

        switch(_activatesOn)
        {
            case ActivationBehaviour.OnlySpecifiedAspect:
            {
                if(Mathf.Approximately(deviceAspectRatio, _specifiedAspectRatio))
                {
                    ApplyAllTransforms();
                }

                break;
            }
            case ActivationBehaviour.SpecifiedAspectAndWider:
            {
                // The >= test already covers exact equality; the Approximately test also accepts
                // ratios just below the target.
                if(deviceAspectRatio >= _specifiedAspectRatio || Mathf.Approximately(deviceAspectRatio, _specifiedAspectRatio))
                {
                    ApplyAllTransforms();
                }

                break;
            }

            case ActivationBehaviour.SpecifiedAspectAndThinner:
            {
                if(deviceAspectRatio <= _specifiedAspectRatio || Mathf.Approximately(deviceAspectRatio, _specifiedAspectRatio))
                {
                    ApplyAllTransforms();
                }

                break;
            }
            case ActivationBehaviour.WiderThanSpecified:
            {
                // Ratios approximately equal to the target are excluded, so such a device counts
                // as neither wider nor thinner here.
                if(deviceAspectRatio >= _specifiedAspectRatio && !Mathf.Approximately(deviceAspectRatio, _specifiedAspectRatio))
                {
                    ApplyAllTransforms();
                }

                break;
            }
            case ActivationBehaviour.ThinnerThanSpecified:
            {
                if(deviceAspectRatio <= _specifiedAspectRatio && !Mathf.Approximately(deviceAspectRatio, _specifiedAspectRatio))
                {
                    ApplyAllTransforms();
                }

                break;
            }
            default:
            {
                throw new System.NotImplementedException(GetType() + " does not know how to handle ActivationBehaviour: " + _activatesOn);
            }
        }
    }
}
