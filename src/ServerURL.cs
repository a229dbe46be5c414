using UnityEngine;

/// <summary>
/// The game server's address. It ships with the game as the text resource config/server
/// (Resources/config/server.txt, e.g. "http://127.0.0.1:18960/"); the start or a test may set Url.
/// </summary>
public class ServerURL
{
	private static ServerURL mInst;

	public static ServerURL instance
	{
		get
		{
			if (mInst == null)
			{
				mInst = new ServerURL();
			}
			return mInst;
		}
	}

	/// <summary>
	/// Base address; each action is posted to Url + action name.
	/// </summary>
	public string Url;

	private ServerURL()
	{
		TextAsset asset = Resources.Load<TextAsset>("config/server");
		if (asset != null)
		{
			Url = asset.text.Trim();
		}
		else
		{
			Debug.LogError("cannot find server address config/server");
			Url = string.Empty;
		}
	}
}
