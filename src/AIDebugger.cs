/*
 * Logging helpers that prefix messages with frame count and real time since startup. Conditional
 * strips Log and LogFormat calls unless AI_DEBUG is defined; Error calls are always kept.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class AIDebugger{

	[Conditional("AI_DEBUG")]
	public static void LogFormat(string format, params object[] args)
	{
	
	}

	[Conditional("AI_DEBUG")]
	public static void Log(object message)
	{
		Debug.LogFormat("Frame: {0} Time: {1} Message: {2}", Time.frameCount, Time.realtimeSinceStartup, message);
	}

	public static void ErrorFormat(string format, params object[] args)
	{
		Error(string.Format(format, args));
	}

	public static void Error(object message)
	{
		Debug.LogErrorFormat("Frame: {0} Time: {1} Message: {2}", Time.frameCount, Time.realtimeSinceStartup, message);
	}
}
