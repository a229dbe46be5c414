using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The menu scene as the start runs it, for the tests: a fresh data folder, scene "MainMenu" loaded, taps and
/// frames; optionally the stand-in server on a free loopback port.
/// </summary>
public class MenuGame : IDisposable
{
	public GameServer.Server Server;
	readonly string shippedUrl = ServerURL.instance.Url;

	/// <summary>A fresh start; with a server, the client is pointed at it (else at a closed port).</summary>
	public MenuGame(bool withServer = false, string dataFolder = null)
	{
		ResetGameStatics();
		Engine.Reset(dataFolder ?? NewFolder());
		Scenes.Register();
		if (withServer)
		{
			Server = new GameServer.Server { Log = null };
			Server.Start(0);
		}
		Engine.LoadScene("MainMenu");
		Engine.Frame();
		ServerURL.instance.Url = "http://127.0.0.1:" + (withServer ? Server.Port : 9) + "/";
	}

	/// <summary>The game's statics that a new process would start without (they outlive a scene load).</summary>
	public static void ResetGameStatics()
	{
		MainMenuManager.isLoading = true;
		GameDataMng.UserInfo = null;
		GameRuntimeData.currentSelectPeople = 0;
		Static(typeof(LoginHistory), "instance");
		Static(typeof(WebRequestManager), "mInst");
		Static(typeof(WebMessageDisposer), "mInst");
	}

	static void Static(Type type, string field)
	{
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>A new process's start: the game's statics cleared, the engine reset on a fresh data folder.</summary>
	public static void Fresh()
	{
		ResetGameStatics();
		Engine.Reset(NewFolder());
	}

	public static string NewFolder() { return Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName()); }

	public void Dispose()
	{
		// Let the last answers arrive so nothing is left in the shared request queue.
		Until(() => false, 200);
		if (Server != null) Server.Stop();
		ServerURL.instance.Url = shippedUrl;
	}

	public static GameObject Ui(string path)
	{
		GameObject go = Engine.Find(path);
		if (go == null) throw new Exception("no object " + path);
		return go;
	}

	public static bool Shown(string path) { GameObject go = Engine.Find(path); return go != null && go.activeInHierarchy; }

	public static string Label(string path) { return Ui(path).GetComponent<UILabel>().text; }

	/// <summary>A tap, then one frame, as the start does.</summary>
	public static void Click(string path)
	{
		if (!NGUIHost.Click(Ui(path))) throw new Exception("the tap does not reach " + path);
		Engine.Frame();
	}

	/// <summary>Frames (with short sleeps while a server answer may be on its way) until done or maxMs passes.</summary>
	public static bool Until(Func<bool> done, int maxMs = 5000)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.ElapsedMilliseconds > maxMs) return false;
			Engine.Frame();
			Thread.Sleep(2);
		}
		return true;
	}

	/// <summary>Past the logo, an account name typed and the enter button tapped.</summary>
	public static void LogIn(string account)
	{
		Engine.Seconds(3.5f);
		NGUIHost.Type(Ui("InputAccount"), account);
		Click("btnEnter");
	}

	/// <summary>Log in with no server: the error box, then "play offline" to the home screen.</summary>
	public static void LogInOffline(string account)
	{
		LogIn(account);
		Until(() => Shown("Panel - Confirm"));
		Click("Button - Cancel");   // 直接游戏
		Engine.Seconds(1f);
	}
	/// <summary>Online log-in past the notice to the daily reward.</summary>
	public static void ToDailyReward(string account)
	{
		LogIn(account);
		Xunit.Assert.True(Until(() => Shown("panel_Notice")));
		Click("ButtonConfirm");
		Xunit.Assert.True(Shown("panel_Loading/Signin"));
	}

	/// <summary>Online log-in, today's reward claimed and its popup closed: the home screen.</summary>
	public static void OnlineHome(string account)
	{
		ToDailyReward(account);
		Click("ButtonSignin");
		Xunit.Assert.True(Until(() => Shown("ui_rewardShow/Mask")));
		Click("ui_rewardShow/Mask");
		Xunit.Assert.True(Shown("panel_Homepage"));
	}

	/// <summary>The text of the message box on screen, or null.</summary>
	public static string Box() { return Shown("Panel - Confirm") ? Label("Label - Confirm") : null; }
}
