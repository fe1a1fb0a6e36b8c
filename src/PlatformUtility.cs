using System;
using UnityEngine;

public static class PlatformUtility
{
	public static Platform GetPlatform()
	{
		Platform platform = Platform.None;
		if(isMobile)
		{
			if(isAndroid)
			{
				platform = Platform.Android;
			}
			else if(isiOS)
			{
				platform = Platform.iOS;
			}
			else
			{
				throw new NotImplementedException("Mobile platform not implemented!");
			}
		}
		else if(isSteam)
		{
			if(isPC)
			{
				platform = Platform.SteamPC;
			}
			else if(isOSX)
			{
				platform = Platform.SteamOSX;
			}
			else
			{
				throw new NotImplementedException("Steam platform not implemented!");
			}
		}
		else if(isFacebookGameroom)
		{
			if(isPC)
			{
				platform = Platform.FacebookGameroomPC;
			}
			else if(isOSX)
			{
				platform = Platform.FacebookGameroomOSX;
			}
			else
			{
				throw new NotImplementedException("Facebook Gameroom platform not implemented!");
			}
		}
		else
		{
			throw new NotImplementedException("Platform not implemented!");
		}

		return platform;
	}

	public static bool IsPlatform(Platform platform)
	{
		bool result = false;
		switch(platform)
		{
			case Platform.Android:
				result = isAndroid;
				break;
			case Platform.iOS:
				result = isiOS;
				break;
			case Platform.Mobile:
				result = isMobile;
				break;
			case Platform.FacebookGameroomPC:
				result = isFacebookGameroom && isPC;
				break;
			case Platform.FacebookGameroomOSX:
				result = isFacebookGameroom && isOSX;
				break;
			case Platform.FacebookGameroom:
				result = isFacebookGameroom;
				break;
			case Platform.SteamPC:
				result = isSteam && isPC;
				break;
			case Platform.SteamOSX:
				result = isSteam && isOSX;
				break;
			case Platform.Steam:
				result = isSteam;
				break;
			case Platform.PC:
				result = isPC;
				break;
			case Platform.OSX:
				result = isOSX;
				break;
			case Platform.Standalone:
				result = isStandalone;
				break;
			case Platform.All:
				result = isMobile || isStandalone;
				break;
		}

		return result;
	}

	/// <summary>
	/// Gets a value indicating whether the game is running on Android.
	/// </summary>
	/// <value><c>true</c> if is android; otherwise, <c>false</c>.</value>
	static public bool isAndroid
	{
        get { return true; }
	}

	/// <summary>
	/// Gets a value indicating whether the game is running on iOS.
	/// </summary>
	/// <value><c>true</c> if is iOS; otherwise, <c>false</c>.</value>
	static public bool isiOS
	{
        get { return false; }
	}

	/// <summary>
	/// Gets a value indicating whether the game is running on any Mobile platform.
	/// </summary>
	/// <value><c>true</c> if is mobile; otherwise, <c>false</c>.</value>
	static public bool isMobile
	{
		get { return isAndroid || isiOS; }
	}

	/// <summary>
	/// Gets a value indicating whether the game is running as a Standalone game.
	/// </summary>
	/// <value><c>true</c> if is a standalone game; otherwise, <c>false</c>.</value>
	static public bool isStandalone
	{
        get { return false; }
	}

	/// <summary>
	/// Gets a value indicating whether the game is running on any PC platform.
	/// </summary>
	/// <value><c>true</c> if is pc; otherwise, <c>false</c>.</value>
	static public bool isPC
	{
        get { return false; }
	}

	/// <summary>
	/// Gets a value indicating whether the game is running on any OSX platform.
	/// </summary>
	/// <value><c>true</c> if is OSX; otherwise, <c>false</c>.</value>
	static public bool isOSX
	{
        get { return false; }
	}

	/// <summary>
	/// Gets a value indicating whether the game is running on any Facebook Gameroom OS.
	/// </summary>
	/// <value><c>true</c> if is Facebook Gameroom; otherwise, <c>false</c>.</value>
	static public bool isFacebookGameroom
	{
		get { return false; }
	}

	/// <summary>
	/// Gets a value indicating whether the game is running on any Steam platform.
	/// </summary>
	/// <value><c>true</c> if is steam; otherwise, <c>false</c>.</value>
	static public bool isSteam
	{
        get { return false; }
	}

	/// <summary>
	/// Gets a value indicating whether this is running in the Unity editor.
	/// </summary>
	/// <value><c>true</c> if is in the editor; otherwise, <c>false</c>.</value>
	static public bool isEditor
	{
		get { return Application.isEditor; }
	}

	static public bool isDev
    {
#if DEV
        get { return true; }
#else
        get { return false; }
#endif
    }

    static public bool isStage
    {
#if STAGE
        get { return true; }
#else
        get { return false; }
#endif
    }

    static public bool isProd
    {
#if PROD
        get { return true; }
#else
        get { return false; }
#endif
    }
}
