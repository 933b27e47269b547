/*
 * Returns string.Empty on every call, whatever the device.
 */
using UnityEngine;

public static class iOSGraphicsSettings
{
	public static string GetTargetGraphicsLevel()
	{
		return string.Empty;
	}
}
