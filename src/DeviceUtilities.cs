/*
 * Static checks of the running device, based on substrings of SystemInfo.deviceModel and on the
 * screen's pixel ratio; IsDevice maps a DeviceModel value onto one of these checks.
 */
using UnityEngine;

/// <summary>
/// The class provides helper methods that can be used to determine which device a user is currently using.
/// 
/// See Also:
/// http://stackoverflow.com/questions/27334969/unity-screen-resolution/27335327#27335327
/// http://unity3d.com/support/documentation/ScriptReference/iPhoneGeneration.html
/// http://unity3d.com/support/documentation/ScriptReference/iPhoneScreen.html
/// </summary>
public static class DeviceUtilities
{
    #region Constants

    public const int IPHONEX_WIDTH = 1125;
    public const int IPHONEX_HEIGHT = 2436;

    public const int IPHONEXSMAX_WIDTH = 1242;
    public const int IPHONEXSMAX_HEIGHT = 2688;

    public const int IPHONEXR_WIDTH = 828;
    public const int IPHONEXR_HEIGHT = 1792;

    /// <summary>
    /// Compared against height divided by width, so only a portrait-shaped screen can match; e.g.
    /// 1536 wide by 2048 high gives 1.3333, while the same screen in landscape gives 0.75.
    /// </summary>
    public const float IPAD_ASPECT = 1.333333333333333f;

    #endregion

    #region External Methods

    public static bool IsIPad()
    {
        return IsIPadDevice();
    }

    public static bool IsIPadDevice()
    {
        // String.Contains is an ordinal, case-sensitive match.
        return SystemInfo.deviceModel.Contains("iPad");
    }

    public static bool IsIPadAspectDevice()
    {
        return Mathf.Approximately(IPAD_ASPECT, Screen.height / (float)Screen.width);
    }

    public static bool IsIPhoneX()
    {
        return IsIPhoneXDevice();
    }

    public static bool IsIPhoneXDevice()
    {
        return SystemInfo.deviceModel.Contains("iPhone10,3") || SystemInfo.deviceModel.Contains("iPhone10,6") || SystemInfo.deviceModel.Contains("iPhone11,2");
    }

    public static bool IsIPhoneXSMax()
    {
        return IsIPhoneXSMaxDevice();
    }

    /// <summary>
    /// Returns false on every device, as do IsIPhoneXR and IsIPhoneXRDevice.
    /// </summary>
    public static bool IsIPhoneXSMaxDevice()
    {
        return false;
    }

    public static bool IsIPhoneXR()
    {
        return false;
    }

    public static bool IsIPhoneXRDevice()
    {
        return false;
    }

    /// <summary>
    /// None never matches and All always does; DeviceModel values without a case here throw
    /// NotImplementedException.
    /// </summary>
    public static bool IsDevice(DeviceModel deviceType)
    {
        switch(deviceType)
        {
            case DeviceModel.None:
            {
                return false;
            }
            case DeviceModel.All:
            {
                return true;
            }
            case DeviceModel.IPhoneX:
            {
                return IsIPhoneX();
            }
            case DeviceModel.IPad:
            {
                return IsIPad();
            }
            case DeviceModel.IPadAspectDevice:
            {
                return IsIPadAspectDevice();
            }
            default:
            {
                throw new System.NotImplementedException("DevicesUtilities does not know how to handle DeviceModel: " + deviceType);
            }
        }
    }

    #endregion
}
