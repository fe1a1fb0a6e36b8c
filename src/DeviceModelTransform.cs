/*
 * Applies the inherited overrides once in Awake, either when the running device matches _device
 * or, when _affectAllOtherDevices is set, only when it does not.
 */
using UnityEngine;

public class DeviceModelTransform : DeviceTransformBase
{
    [SerializeField]
    private DeviceModel _device;

    [SerializeField]
    private bool _affectAllOtherDevices;

	private void Awake()
	{
        if(!_affectAllOtherDevices)
        {
            if(DeviceUtilities.IsDevice(_device))
            {
                ApplyAllTransforms();
            }
        }
        else
        {
            if(!DeviceUtilities.IsDevice(_device))
            {
                ApplyAllTransforms();
            }
        }
	}
}
