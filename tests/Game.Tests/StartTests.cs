/*
 * Drives the menu scene through a simulated engine clock and scripted clicks, checking each step
 * from the logo to the home screen. Each test builds a MenuGame inside a using block so the scene
 * is torn down afterwards. Time moves forward through Engine.Seconds or Engine.Frame, and visible
 * panels and labels are read back by their UI names. Saved state is checked through the account
 * files that AccountFile resolves. Every test ends by asserting that no exception was logged.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start: the menu scene up to the home screen.</summary>
public class StartTests
{

	/// <summary>
	/// Passes the account path through the save-path helper, so tests can tell whether anything has
	/// been written for that account yet.
	/// </summary>
	static string AccountFile(string account) { return GameSaveLoadMng.getSavePath(Utility.GetAccountPath(account)); }

	/// <summary>
	/// Parses the account file as JSON, so saved fields such as Gold and Diamond are read from disk
	/// rather than from memory.
	/// </summary>
	static LitJson.JsonData Saved(string account) { return LitJson.JsonMapper.ToObject(File.ReadAllText(AccountFile(account))); }

	static UIPopupList History() { return MenuGame.Ui("Popup List").GetComponent<UIPopupList>(); }

	[Fact]
	public void TheLogoShowsForThreeSecondsThenTheAccountScreen()
	{
		using (new MenuGame())
		{
			Assert.NotNull(Engine.Find("MainManager").GetComponent<OnAndroidBack>());
			Assert.NotNull(Engine.Find("Store").GetComponent<UucunStoreHelper>());
			// 2.9 seconds is just under the three-second logo time and the extra 0.2 crosses it,
			// so this pair pins the switch between the two screens.
			Engine.Seconds(2.9f);
			Assert.True(MenuGame.Shown("panel_Loading/Logo"));
			Assert.False(MenuGame.Shown("panel_Account"));
			Engine.Seconds(0.2f);
			Assert.False(MenuGame.Shown("panel_Loading/Logo"));
			Assert.True(MenuGame.Shown("InputAccount"));
			Assert.False(MenuGame.Shown("panel_Common"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void ANewNameMakesTheAccountFromTheTablesAndLogsInOnlineToTheNoticeAndHome()
	{
		using (MenuGame game = new MenuGame(withServer: true))
		{
			MenuGame.LogIn("newcomer");
			// Right after login the new account exists only in memory; no file has been written.
			Assert.False(File.Exists(AccountFile("newcomer")));
			// The fresh account gets one role per shootData entry and one stage mission per finite
			// stage config, which shows it was built from the tables.
			Assert.Equal(Database.instance.playerDB.shootData.Count, GameDataMng.UserInfo.userRoles.Count);
			Assert.Equal(GameDataMng.GameInfo.StageFiniteConfigs.Count, GameDataMng.UserInfo.StageMission.Count);
			// The notice follows the server's reply, so the test waits on it with Until instead of
			// a fixed delay.
			Assert.True(MenuGame.Until(() => MenuGame.Shown("panel_Notice")));
			Assert.False(MenuGame.Shown("panel_Account"));
			Assert.NotEqual(0, GameDataMng.UserInfo.ID);   // the server's answer gave the account its id
			MenuGame.Click("ButtonConfirm");
			MenuGame.Click("ButtonSignin");
			Assert.True(MenuGame.Until(() => MenuGame.Shown("ui_rewardShow/Mask")));
			MenuGame.Click("ui_rewardShow/Mask");
			Assert.True(MenuGame.Shown("panel_MainMenu"));
			Assert.True(MenuGame.Shown("panel_Common"));
			Assert.Equal("newcomer", LoginHistory.Instance().GetInfo());
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AKnownNameLoadsItsSave()
	{
		using (new MenuGame())
		{
			UserInfo saved = new UserInfo("veteran");
			saved.Gold = 4321;
			saved.Save();
			// The offline path gets no server answer, so the gold can only come from the file that
			// Save wrote above.
			MenuGame.LogInOffline("veteran");
			Assert.Equal(4321, GameDataMng.UserInfo.Gold);
			Assert.Equal("4321", MenuGame.Label("Button - Golden/Label"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void WithNoServerTheBoxOffersRetryAndOfflinePlayGoesHome()
	{
		using (new MenuGame())
		{
			MenuGame.LogIn("tester");
			// Without withServer the request fails, and the confirm box names the server URL.
			Assert.True(MenuGame.Until(() => MenuGame.Shown("Panel - Confirm")));
			Assert.Contains(ServerURL.instance.Url, MenuGame.Label("Label - Confirm"));
			Assert.Equal("重试", MenuGame.Label("Button - Confirm/Label"));
			Assert.Equal("直接游戏", MenuGame.Label("Button - Cancel/Label"));
			MenuGame.Click("Button - Confirm");   // 重试: the same request again, which fails again
			// The box closes while the repeated request is pending and opens again when that
			// request fails.
			Assert.False(MenuGame.Shown("Panel - Confirm"));
			Assert.True(MenuGame.Until(() => MenuGame.Shown("Panel - Confirm")));
			MenuGame.Click("Button - Cancel");    // 直接游戏
			// With no server, offline play reaches the main menu without showing the notice.
			Engine.Seconds(1f);
			Assert.True(MenuGame.Shown("panel_MainMenu"));
			Assert.False(MenuGame.Shown("panel_Notice"));
			Assert.Equal("tester", GameDataMng.UserInfo.Account);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AnEmptyNameIsRefused()
	{
		using (new MenuGame())
		{
			MenuGame.LogIn("");
			// An empty name is refused before any request is made: the box shows at once, with no
			// waiting, and offers no cancel button.
			Assert.True(MenuGame.Shown("Panel - Confirm"));
			Assert.Equal("请输入账号", MenuGame.Label("Label - Confirm"));
			Assert.False(MenuGame.Shown("Button - Cancel"));
			MenuGame.Click("Button - Confirm");
			Assert.False(MenuGame.Shown("Panel - Confirm"));
			Assert.True(MenuGame.Shown("InputAccount"));
			Assert.Null(GameDataMng.UserInfo);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheDiceRollsANicknameOnePartFromEachRow()
	{
		using (new MenuGame())
		{
			// 3.5 seconds is past the logo, so the account screen and its dice button are live.
			Engine.Seconds(3.5f);
			MenuGame.Click("btnDice");
			string name = MenuGame.Ui("InputAccount").GetComponent<UIInput>().value;
			var rows = GenericHelper.ReadCSV("documents/nicknames");
			// Each row of the nickname table supplies one single-character part, so the name
			// length equals the row count and character i comes from row i.
			Assert.Equal(rows.Count, name.Length);   // one one-letter part from each row
			for (int i = 0; i < rows.Count; i++)
				Assert.Contains(name[i].ToString(), rows[i]);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AnEarlierAccountIsPickedFromTheHistory()
	{
		// All three games share one data folder, so the login history carries over from one game
		// to the next.
		string folder = MenuGame.NewFolder();
		foreach (string account in new[] { "first", "second" })
			using (new MenuGame(dataFolder: folder))
			{
				MenuGame.LogInOffline(account);
				// Each run quits, so its history is written before the next game reads the folder.
				Engine.ApplicationQuit();
			}
		using (new MenuGame(dataFolder: folder))
		{
			Engine.Seconds(3.5f);
			Assert.Equal("second", MenuGame.Ui("InputAccount").GetComponent<UIInput>().value);
			MenuGame.Click("arrow");
			Assert.True(History().isOpen);
			// The last account used fills the input box, and the history lists the newest account
			// first.
			Assert.Equal(new[] { "second", "first" }, History().items);
			Assert.True(NGUIHost.Select(MenuGame.Ui("Popup List"), "first"));
			Assert.Equal("first", MenuGame.Ui("InputAccount").GetComponent<UIInput>().value);
			MenuGame.Click("btnEnter");
			MenuGame.Until(() => MenuGame.Shown("Panel - Confirm"));
			MenuGame.Click("Button - Cancel");
			Assert.Equal("first", GameDataMng.UserInfo.Account);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheTopBarShowsEnergyWithItsCountdownGoldAndDiamonds()
	{
		using (new MenuGame())
		{
			MenuGame.LogInOffline("tester");
			UserInfo user = GameDataMng.UserInfo;
			// Gold and diamonds must differ, or swapped labels would pass unnoticed.
			Assert.NotEqual(user.Gold, user.Diamond);
			Assert.Equal(user.Gold.ToString(), MenuGame.Label("Button - Golden/Label"));
			Assert.Equal(user.Diamond.ToString(), MenuGame.Label("Button - Diamond/Label"));
			Assert.Equal("10", MenuGame.Label("Button - Energy/Label"));
			// At full energy, 10, no countdown shows. After using 3 the label reads 7 and the
			// countdown starts at 06:00, or 05:59 if a second ticks over.
			Assert.Equal("", MenuGame.Label("label - cd"));
			user.UseEnergy(3);
			Engine.Frame();
			Assert.Equal("7", MenuGame.Label("Button - Energy/Label"));
			Assert.Contains(MenuGame.Label("label - cd"), new[] { "06:00", "05:59" });
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void PauseAndQuitSaveWhatChanged()
	{
		using (new MenuGame())
		{
			MenuGame.LogInOffline("saver");
			// Nothing is saved at login, so the values read below can only come from the pause and
			// the quit.
			Assert.False(File.Exists(AccountFile("saver")));
			UserInfo user = GameDataMng.UserInfo;
			int gold = user.Gold, diamond = user.Diamond;
			user.AddGold(111);
			// Pausing writes the file, so the extra 111 gold is on disk before play resumes.
			Engine.ApplicationPause(true);
			Assert.Equal(gold + 111, (int)Saved("saver")["Gold"]);
			Engine.ApplicationPause(false);
			user.AddDiamond(7);
			Engine.ApplicationQuit();
			Assert.Equal(diamond + 7, (int)Saved("saver")["Diamond"]);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheBackKeyGoesToTheActivity()
	{
		using (new MenuGame())
		{
			Engine.Seconds(3.5f);
			Input.SetKeyUp(KeyCode.Escape);
			Engine.Frame();
			// Only calls that carry a method name count; the back key must make exactly one such
			// call.
			var back = AndroidJavaClass.Calls.Where(c => c.Method != null).ToList();
			Assert.Single(back);
			Assert.Equal("com.lorberen.core.CoreActivity", back[0].ClassName);
			Assert.Equal("onUnityBack", back[0].Method);
			Assert.Empty(Debug.Exceptions);
		}
	}
}
