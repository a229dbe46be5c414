using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;

/// <summary>The client's requests against the stand-in server, ticked by MainManager's Update in the frame loop.</summary>
public class ServerTests : IDisposable
{
	readonly GameServer.Server server = new GameServer.Server { Log = null };
	readonly string shippedUrl = ServerURL.instance.Url;

	public ServerTests()
	{
		MenuGame.Fresh();
		server.Start(0);
		MainManager.getInstance();
		ServerURL.instance.Url = Address(server.Port);
		GameDataMng.UserInfo = new UserInfo("tester");
	}

	public void Dispose()
	{
		server.Stop();
		ServerURL.instance.Url = shippedUrl;
	}

	static string Address(int port) { return "http://127.0.0.1:" + port + "/"; }

	/// <summary>Frames with short sleeps until done, for at most 5 s; at 10 ms a frame that stays under
	/// WebRequestManager's 10 s (game time) time-out.</summary>
	static void FramesUntil(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < 5000)
		{
			Engine.Frame();
			Thread.Sleep(10);
		}
	}

	[Fact]
	public void SignInThenRegisterTwiceSucceedsThenAnswersSignedInToday()
	{
		UserInfo user = GameDataMng.UserInfo;
		JsonData signIn = null;
		int mainThread = Thread.CurrentThread.ManagedThreadId, callbackThread = 0;
		WebRequestHelper.SignIn(user.ToString(), m => { signIn = m; callbackThread = Thread.CurrentThread.ManagedThreadId; });
		Engine.Frame();
		// The answer waits for the main loop: no frame, no callback.
		Thread.Sleep(1000);
		Assert.Null(signIn);
		FramesUntil(() => signIn != null);
		Assert.True(Utility.WebSucceed(signIn));
		Assert.Equal(mainThread, callbackThread);
		// The account takes over the ID and sid the answer carries.
		Assert.Equal((int)signIn["ID"], user.ID);
		Assert.Equal((string)signIn["sid"], user.sid);

		var answers = new List<JsonData>();
		WebRequestHelper.Register(answers.Add);
		WebRequestHelper.Register(answers.Add);
		FramesUntil(() => answers.Count == 2);
		Assert.Equal(2, answers.Count);
		Assert.True(Utility.WebSucceed(answers[0]));
		Assert.False(Utility.WebSucceed(answers[1]));
		Assert.Equal(GameServer.Server.SignedInToday, Utility.GetWebError(answers[1]));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AServerThatDoesNotAnswerReachesTheErrorCallbackAndResendSendsAgain()
	{
		// Nothing listens: the connection is refused.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		ServerURL.instance.Url = Address(closedPort);
		int errors = 0;
		JsonData answer = null;
		WebRequest request = WebRequestHelper.Register(m => answer = m);
		request.mErrorCallback = () => errors++;
		FramesUntil(() => errors > 0);
		Assert.Equal(1, errors);

		// A server that takes the connection and never answers: the request times out on the game clock.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			ServerURL.instance.Url = Address(((IPEndPoint)silent.LocalEndpoint).Port);
			request.Resend();
			Engine.Frame();
			Thread.Sleep(300);
			Engine.Seconds(9.4f);
			Assert.Equal(1, errors);
			Engine.Seconds(1f);
			Assert.Equal(2, errors);
			Assert.Null(answer);

			// Sent again, to the server that answers.
			ServerURL.instance.Url = Address(server.Port);
			request.Resend();
			FramesUntil(() => answer != null);
			Assert.True(Utility.WebSucceed(answer));
			Assert.Equal(2, errors);
		}
		finally
		{
			silent.Stop();
		}
		Assert.Empty(Debug.Exceptions);
	}
}
