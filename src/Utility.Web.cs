using LitJson;
using UnityEngine;

/// <summary>
/// Reading the game server's replies: {"result":"Succeed", ...} or {"result":"Failed","error":code}.
/// </summary>
public static partial class Utility
{
	/// <summary>
	/// The reply's "result" is "Succeed".
	/// </summary>
	public static bool WebSucceed(JsonData msg)
	{
		if (msg == null || !msg.IsObject || !msg.ContainsKey("result"))
		{
			return false;
		}
		JsonData result = msg["result"];
		return result != null && result.IsString && (string)result == "Succeed";
	}

	/// <summary>
	/// The reply's error code (WebError), 0 when it has none.
	/// </summary>
	public static int GetWebError(JsonData msg)
	{
		if (msg == null || !msg.IsObject || !msg.ContainsKey("error"))
		{
			return 0;
		}
		JsonData error = msg["error"];
		if (error != null && error.IsInt)
		{
			return (int)error;
		}
		return 0;
	}

	/// <summary>
	/// The "not enough diamonds" box on parent's confirm panel; OK goes to the diamond page of the
	/// charge screen.
	/// </summary>
	public static void NotEnoughDiamond(GameObject parent)
	{
		MessageBoxData data = new MessageBoxData();
		data.body = "钻石不足，是否去购买钻石？";
		UIMessageBox.Create(parent, data, (n) =>
		{
			if (n == MessageBoxData.OK)
			{
				UIStateManager.share.ToStateCharge(2);
			}
		});
	}
}
