using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Hands the server's answers to their callbacks on the main thread (ticked by MainManager.Update).
/// Before the callback it takes over the account fields that an answer carries: ID and sid (from
/// SignIn) and the new diamond total "Diamond" (from the actions that cost diamonds).
/// </summary>
public class WebMessageDisposer
{
	private class Message
	{
		public WebRequest request;
		public int serial;
		public JsonData msg;
	}

	private static WebMessageDisposer mInst;

	private Queue<Message> mMessages = new Queue<Message>();

	public static WebMessageDisposer getInstance()
	{
		if (mInst == null)
		{
			mInst = new WebMessageDisposer();
		}
		return mInst;
	}

	/// <summary>
	/// Queues an answer; called from the sending task's thread.
	/// </summary>
	internal void Push(WebRequest request, int serial, JsonData msg)
	{
		lock (mMessages)
		{
			mMessages.Enqueue(new Message { request = request, serial = serial, msg = msg });
		}
	}

	public void update()
	{
		while (true)
		{
			Message message;
			lock (mMessages)
			{
				if (mMessages.Count == 0)
				{
					return;
				}
				message = mMessages.Dequeue();
			}
			// An answer to a send that timed out or was resent is dropped.
			if (!WebRequestManager.getInstance().Answered(message.request, message.serial))
			{
				continue;
			}
			try
			{
				TakeAccount(message.msg);
				if (message.request.mCallback != null)
				{
					message.request.mCallback(message.msg);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("web message " + message.request.mAction + " : " + e);
			}
		}
	}

	private void TakeAccount(JsonData msg)
	{
		UserInfo user = GameDataMng.UserInfo;
		if (user == null || msg == null || !msg.IsObject)
		{
			return;
		}
		if (msg.ContainsKey("ID") && msg["ID"].IsInt)
		{
			user.ID = (int)msg["ID"];
		}
		if (msg.ContainsKey("sid") && msg["sid"].IsString)
		{
			user.sid = (string)msg["sid"];
		}
		if (msg.ContainsKey("Diamond") && msg["Diamond"].IsInt)
		{
			// The total is what the player sees (diamonds less those still owed in battle).
			user.Diamond = (int)msg["Diamond"] + user.DiamondDelay;
		}
	}
}
