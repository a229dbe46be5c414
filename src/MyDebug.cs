/*
 * Forwards messages and errors to Unity's Debug; Assert only logs an error on a false condition
 * and never throws.
 */
using UnityEngine;

/// <summary>
/// Logging wrapper over Debug.
/// </summary>
public static class MyDebug
{
	public static void Log(object msg)
	{
		Debug.Log(msg);
	}

	public static void LogError(object msg)
	{
		Debug.LogError(msg);
	}

	public static void Assert(bool condition, string msg)
	{
		if (!condition)
		{
			Debug.LogError(msg);
		}
	}
}
