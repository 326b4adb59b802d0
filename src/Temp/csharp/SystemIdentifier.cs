/*
 * Reads device properties to choose the graphics quality level and to log hardware details.
 * IsLowEndGraphicsDevice caches a choice taken from the "useHQGraphics" player pref, which
 * defaults to a per-device initial setting. SetupShaderLOD applies that choice to the global
 * shader LOD limit. ChangeIsLowEndGraphicsDevice clears the cache and reapplies the limit, so it
 * should be called after the pref changes. The resolution checks compare the main camera's exact
 * pixel size.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class SystemIdentifier
{
	/// <summary>
	/// Holds three states: -1 means not yet read, 1 means low-end and 0 means high quality.
	/// </summary>
	private static int cachedIsLowEndGraphics = -1;

	public static void LogSystemInfo()
	{
        Util.DebugLog("SystemInfo.deviceModel " + SystemInfo.deviceModel +
                        "\nSystemInfo.deviceName " + SystemInfo.deviceName +
                        "\nSystemInfo.deviceUniqueIdentifier " + SystemInfo.deviceUniqueIdentifier +
                        "\nSystemInfo.deviceUniqueIdentifier " + SystemInfo.deviceUniqueIdentifier +
                        "\nSystemInfo.graphicsDeviceID " + SystemInfo.graphicsDeviceID +
                        "\nSystemInfo.graphicsDeviceName " + SystemInfo.graphicsDeviceName +
                        "\nSystemInfo.graphicsDeviceVendor " + SystemInfo.graphicsDeviceVendor +
                        "\nSystemInfo.graphicsDeviceVendorID " + SystemInfo.graphicsDeviceVendorID +
                        "\nSystemInfo.graphicsDeviceVersion " + SystemInfo.graphicsDeviceVersion +
                        "\nSystemInfo.graphicsMemorySize " + SystemInfo.graphicsMemorySize +
                        "\nSystemInfo.graphicsPixelFillrate " + SystemInfo.graphicsPixelFillrate +
                        "\nSystemInfo.graphicsShaderLevel " + SystemInfo.graphicsShaderLevel +
                        "\nSystemInfo.operatingSystem " + SystemInfo.operatingSystem +
                        "\nSystemInfo.processorCount " + SystemInfo.processorCount +
                        "\nSystemInfo.processorType " + SystemInfo.processorType +
                        "\nSystemInfo.supportsImageEffects " + SystemInfo.supportsImageEffects +
                        "\nSystemInfo.supportsRenderTextures " + SystemInfo.supportsRenderTextures +
                        "\nSystemInfo.supportsShadows " + SystemInfo.supportsShadows +
                        "\nSystemInfo.supportsVertexPrograms " + SystemInfo.supportsVertexPrograms +
                        "\nSystemInfo.systemMemorySize " + SystemInfo.systemMemorySize +
                        "\nApplication.internetReachability " + Application.internetReachability +
                        "\n");

		// The checks run in order and only the first match is logged. Each needs an exact
		// landscape size, so a 768x1024 camera matches none of them.
		if (IsIpadResolution())
		{ 
            Util.DebugLog("IsIpadResolution"); 
        }
		else if (IsRetinaResolution()) 
        { 
            Util.DebugLog("IsRetinaResolution"); 
        }
		else if (Is3GSResolution()) 
        { 
            Util.DebugLog("Is3GSResolution"); 
        }
		else 
        { 
            Util.DebugLog("Non Retina, Non Ipad resolution, Non Is3GSResolution"); 
        }
	}
	
	public static bool IsLowEndGraphicsDevice()
	{
		if (cachedIsLowEndGraphics < 0)
		{
            // A pref value of 0 marks the device as low-end. The default comes from
            // GetInitialGraphicsQualitySetting, so until the pref is written every device but one
            // defaults to low-end.
            cachedIsLowEndGraphics = (PlayerPrefs.GetInt("useHQGraphics", GetInitialGraphicsQualitySetting()) == 0) ? 1 : 0;
        }
		return (cachedIsLowEndGraphics == 1);
	}
	
	public static void SetupShaderLOD()
	{
		if (IsLowEndGraphicsDevice())
		{
			// Low-end devices cap shaders at LOD 200, while others allow every LOD level.
			Shader.globalMaximumLOD = 200;
		}
		else
		{
			Shader.globalMaximumLOD = int.MaxValue;
		}
	}
	
	public static bool IsLowMemoryDevice()
	{
		return false;
	}
	
	public static void ChangeIsLowEndGraphicsDevice()
	{
		// Resetting to -1 forces the next read to fetch the player pref again instead of the stale
		// cached value.
		cachedIsLowEndGraphics = -1;
		SetupShaderLOD();
	}
	
	public static int GetInitialGraphicsQualitySetting()
	{
		// Returns 1 only for one hard-coded device model and 0 for everything else.
		return string.Equals("samsung GT-I9100", SystemInfo.deviceModel)
			? 1
			: 0;
	}
	
	public static bool IsIpadResolution()
	{
		float width = Camera.mainCamera.pixelWidth;
		float height = Camera.mainCamera.pixelHeight;
		if (width == 1024 && height == 768) return true;

		return false;
	}
	
	public static bool IsRetinaResolution()
	{
		float width = Camera.mainCamera.pixelWidth;
		float height = Camera.mainCamera.pixelHeight;
		if (width == 960 && height == 640) return true;

		return false;
	}
	
	public static bool Is3GSResolution()
	{
		float width = Camera.mainCamera.pixelWidth;
		float height = Camera.mainCamera.pixelHeight;
		if (width == 480 && height == 320)
		{
			return true;
		}
		return false;
	}
}
