using UnityEngine;

/// <summary>
/// Facade of the platform SDK. The SDK reports its log-in through the message "OnLogin" to
/// MainManager; the game logs in through its own account screen, so nothing more happens here.
/// </summary>
public class PlatformHelper
{
	private static PlatformHelper mInst;

	public static PlatformHelper getInstance()
	{
		if (mInst == null)
		{
			mInst = new PlatformHelper();
		}
		return mInst;
	}

	public void OnLogin()
	{
		Debug.Log("platform login");
	}
}
