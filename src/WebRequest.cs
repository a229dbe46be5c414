using System;
using LitJson;

/// <summary>
/// One request to the game server, returned by WebRequestHelper. It goes out at the next
/// WebRequestManager.update, so the caller can still set mErrorCallback and bForceWait.
/// </summary>
public class WebRequest
{
	/// <summary>
	/// Called on the main thread when the server cannot be reached or does not answer in time.
	/// </summary>
	public Action mErrorCallback;

	/// <summary>
	/// A request that forces waiting goes out only after the one before it has been answered, and
	/// the ones after it wait for it; false (the ranks) lets it go out beside the others.
	/// </summary>
	public bool bForceWait = true;

	internal readonly string mAction;
	internal readonly JsonData mArgs;
	internal readonly Action<JsonData> mCallback;

	/// <summary>
	/// Counts the sends: an answer to an earlier send (timed out, resent) is dropped.
	/// </summary>
	internal int mSerial;
	internal float mElapsed;

	internal WebRequest(string action, JsonData args, Action<JsonData> callback)
	{
		mAction = action;
		mArgs = args;
		mCallback = callback;
	}

	/// <summary>
	/// Sends the same action and arguments again (retry after a network error).
	/// </summary>
	public void Resend()
	{
		WebRequestManager.getInstance().Send(this);
	}
}
