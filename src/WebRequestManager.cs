using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

/// <summary>
/// The queue of server requests, ticked by MainManager.Update. Each request is one HTTP POST of a
/// JSON object to ServerURL.instance.Url + action:
/// {"action":name,"ID":UserInfo.ID,"sid":UserInfo.sid,"Diamond":UserInfo.Diamond,"args":{...}}.
/// The post runs on a background task; its answer goes to WebMessageDisposer, which hands it to the
/// callback on the main thread. A failure or a time-out calls mErrorCallback here, on the main thread.
/// </summary>
public class WebRequestManager
{
	/// <summary>
	/// Seconds of game time a request may take.
	/// </summary>
	private const float TIME_OUT = 10f;

	private static WebRequestManager mInst;

	private static readonly HttpClient mClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

	private List<WebRequest> mWaiting = new List<WebRequest>();

	private List<WebRequest> mSending = new List<WebRequest>();

	private class Failure
	{
		public WebRequest request;
		public int serial;
		public string error;
	}

	/// <summary>
	/// Failed sends reported by the background tasks.
	/// </summary>
	private Queue<Failure> mFailed = new Queue<Failure>();

	public static WebRequestManager getInstance()
	{
		if (mInst == null)
		{
			mInst = new WebRequestManager();
		}
		return mInst;
	}

	/// <summary>
	/// Queues a request (a new one or a resend); it goes out at the next update.
	/// </summary>
	internal void Send(WebRequest request)
	{
		// A resend replaces a send still under way: its answer is no longer wanted.
		mSending.Remove(request);
		request.mSerial++;
		if (!mWaiting.Contains(request))
		{
			mWaiting.Add(request);
		}
	}

	public void update(float deltaTime)
	{
		List<WebRequest> errors = null;

		lock (mFailed)
		{
			while (mFailed.Count > 0)
			{
				Failure failed = mFailed.Dequeue();
				if (failed.request.mSerial == failed.serial && mSending.Remove(failed.request))
				{
					Debug.LogWarning("web request failed : " + failed.request.mAction + " " + failed.error);
					(errors ?? (errors = new List<WebRequest>())).Add(failed.request);
				}
			}
		}

		for (int i = mSending.Count - 1; i >= 0; i--)
		{
			WebRequest request = mSending[i];
			request.mElapsed += deltaTime;
			if (request.mElapsed >= TIME_OUT)
			{
				Debug.LogWarning("web request time out : " + request.mAction);
				mSending.RemoveAt(i);
				request.mSerial++;
				(errors ?? (errors = new List<WebRequest>())).Add(request);
			}
		}

		// In order; one that forces waiting goes out only when no such one is under way.
		while (mWaiting.Count > 0)
		{
			WebRequest next = mWaiting[0];
			if (next.bForceWait && mSending.Exists((r) => r.bForceWait))
			{
				break;
			}
			mWaiting.RemoveAt(0);
			mSending.Add(next);
			Post(next);
		}

		if (errors != null)
		{
			foreach (WebRequest request in errors)
			{
				if (request.mErrorCallback != null)
				{
					request.mErrorCallback();
				}
			}
		}
	}

	/// <summary>
	/// Called by WebMessageDisposer before it hands out an answer: true if the answer is to the
	/// request's current send, which is then done.
	/// </summary>
	internal bool Answered(WebRequest request, int serial)
	{
		return request.mSerial == serial && mSending.Remove(request);
	}

	private void Post(WebRequest request)
	{
		request.mElapsed = 0f;
		int serial = request.mSerial;

		// The account goes with every request as the client has it now (main thread).
		UserInfo user = GameDataMng.UserInfo;
		JsonData body = new JsonData();
		body["action"] = request.mAction;
		body["ID"] = user != null ? user.ID : 0;
		body["sid"] = user != null && user.sid != null ? user.sid : string.Empty;
		body["Diamond"] = user != null ? user.Diamond : 0;
		body["args"] = request.mArgs;
		string json = body.ToJson();
		string url = ServerURL.instance.Url;
		if (!url.EndsWith("/"))
		{
			url += "/";
		}
		url += request.mAction;

		Task.Run(async () =>
		{
			try
			{
				using (HttpResponseMessage response = await mClient.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")))
				{
					response.EnsureSuccessStatusCode();
					string text = await response.Content.ReadAsStringAsync();
					JsonData msg = JsonMapper.ToObject(text);
					WebMessageDisposer.getInstance().Push(request, serial, msg);
				}
			}
			catch (Exception e)
			{
				lock (mFailed)
				{
					mFailed.Enqueue(new Failure { request = request, serial = serial, error = e.Message });
				}
			}
		});
	}
}
