/*
 * Drives the menu scene through MenuGame by tapping NGUI objects by name and stepping frames, then
 * checks the player's UserInfo, the save file, the stored settings and the labels on screen. Each
 * test opens its own MenuGame in a using block, with or without the local game server. It reaches
 * the home screen by an offline or online log-in and ends by asserting that Debug.Exceptions is
 * empty. The helpers at the top use reflection on private fields for two jobs: to learn which
 * charge row or skill a UI row shows, and to see whether WebRequestManager's queue has drained,
 * since that queue is shared across tests. Server traffic is counted through a TextWriter that is
 * handed to the server as its log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu's top-up (energy, gold, diamonds for money), daily missions, milestones, campaign stages,
/// the start of a battle or an endless run, settings and log-off, the menu's tutorial steps; then the rules they rest on.
/// </summary>
public class ShopTests
{

	/// <summary>
	/// Offline log-in to the home screen, and the home screen's ranks request settled (with no server its network error
	/// builds the local list): an answer that came after the menu is gone would fill a list no longer there.
	/// </summary>
	static void OfflineHome(string account)
	{
		MenuGame.LogInOffline(account);
		// Until's result is asserted, so a request that never settles fails the test here and not
		// in a later step.
		Assert.True(MenuGame.Until(NoRequests));
	}

	/// <summary>No server request waiting or under way (the shared queue outlives a test).</summary>
	static bool NoRequests()
	{
		// This reads the private collections mWaiting and mSending by reflection. If either field
		// is renamed, GetField returns null and the call throws instead of answering.
		WebRequestManager queue = WebRequestManager.getInstance();
		Func<string, int> count = name => ((System.Collections.ICollection)typeof(WebRequestManager)
			.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queue)).Count;
		// A request counts as pending while it sits in either collection, so both must be empty.
		return count("mWaiting") == 0 && count("mSending") == 0;
	}

	/// <summary>
	/// The property reads GameDataMng.UserInfo on every access. After a log-off and a new log-in it
	/// therefore gives the newly loaded account and not an object the test held earlier.
	/// </summary>
	static UserInfo User { get { return GameDataMng.UserInfo; } }

	/// <summary>Energy as after spending it just now (no refill yet).</summary>
	static void SetEnergy(int energy)
	{
		User.Energy = energy;
		// The time is stamped together with the value so that the boss test's exact checks after
		// setting 4, 5, 0 and then 10 see the number that was set.
		User.LastEnergyTime = Utility.GetCurrent();
	}

	/// <summary>A tap on an object, then one frame.</summary>
	static void Tap(GameObject go)
	{
		// Click's result is asserted, so a tap the object cannot take fails at the tap itself. The
		// following frame lets the menu act on the click before the test reads its state.
		Assert.True(NGUIHost.Click(go));
		Engine.Frame();
	}

	/// <summary>
	/// Child names such as "Button - Sell" or "Number" repeat in every row, so the search starts
	/// from the row and not from the scene.
	/// </summary>
	static GameObject Child(Component row, string name) { return GenericHelper.FindChildByName(row.gameObject, name, true); }

	/// <summary>
	/// This field is cached once for all tests. It reads the private chargeConfig that each
	/// UIChargeItem was filled with, so a row can be matched by config ID rather than by its
	/// position or its label text.
	/// </summary>
	static readonly FieldInfo ChargeOfRow = typeof(UIChargeItem).GetField("chargeConfig", BindingFlags.NonPublic | BindingFlags.Instance);

	/// <summary>The top-up screen's rows, in order, with the charge row each shows.</summary>
	static List<(UIChargeItem Row, ChargeConfig Config)> ChargeRows()
	{
		// Rows come in GetComponentsInChildren order. The tab test compares that order with the
		// order of the ChargeConfig table.
		return MenuGame.Ui("panel_Charge").GetComponentsInChildren<UIChargeItem>()
			.Select(r => (r, (ChargeConfig)ChargeOfRow.GetValue(r))).ToList();
	}

	/// <summary>Buys the top-up row for a charge id: its sell button, then the confirm box's OK.</summary>
	static void BuyRow(int chargeId)
	{
		// Single throws when the tab on screen has no row, or more than one row, for the id, so
		// the caller must have chosen the right tab first.
		Tap(Child(ChargeRows().Single(r => r.Config.ID == chargeId).Row, "Button - Sell"));
		// The sell button must have raised a confirm box before its OK is clicked.
		Assert.NotNull(MenuGame.Box());
		MenuGame.Click("Button - Confirm");
	}

	/// <summary>The tab sprite of each of the top-up screen's tabs: "changelabel1" marks the one shown.</summary>
	static string TabSprite(string tab) { return MenuGame.Ui(tab).GetComponent<UISprite>().spriteName; }

	/// <summary>The server's requests, by action (the stand-in logs one line per request).</summary>
	sealed class RequestLog : TextWriter
	{
		readonly List<string> lines = new List<string>();
		public override Encoding Encoding { get { return Encoding.UTF8; } }
		/// <summary>
		/// WriteLine and Count share one lock because the server may write while the test is
		/// counting.
		/// </summary>
		public override void WriteLine(string value) { lock (lines) lines.Add(value); }
		/// <summary>
		/// A line matches only on the prefix, the action and a trailing space, so an action name
		/// that begins with another one is not counted under it. An action logged in any other
		/// format counts as zero.
		/// </summary>
		public int Count(string action) { lock (lines) return lines.Count(l => l.StartsWith("GameServer: " + action + " ")); }
	}

	static MissionInfo Mission(int id) { return User.userMissions[id]; }

	/// <summary>The daily mission list's row for a mission.</summary>
	static Transform MissionRow(int id)
	{
		// Rows are told apart by their description label, compared with the mission's GetDesc.
		// Inactive rows are skipped, and Single fails if two visible rows show the same text.
		return MenuGame.Ui("panel_Mission/Grid").transform.Cast<Transform>()
			.Single(r => r.gameObject.activeSelf && GenericHelper.FindChildByName(r.gameObject, "MissionContent", true).GetComponent<UILabel>().text == Mission(id).GetDesc());
	}

	/// <summary>The endless run's consumable rows, by Skill id.</summary>
	static GameObject ItemRow(int skillId)
	{
		FieldInfo info = typeof(UIItemItem).GetField("info", BindingFlags.NonPublic | BindingFlags.Instance);
		// The private SkillData behind each row is read and its id cast to int. In these tests row
		// 6 carries Skill_ChargeShort's buyCoin price, and row 5 is the bomb.
		return MenuGame.Ui("Panel_Prepare").GetComponentsInChildren<UIItemItem>().Single(r => (int)((SkillDB.SkillData)info.GetValue(r)).id == skillId).gameObject;
	}

	/// <summary>The campaign stage's popup, from the home screen.</summary>
	static void OpenStage(int stageId)
	{
		MenuGame.Click("ButtonStage");
		// Stage n sits at Map1/Group(n-1)/Reward(n-1). For stage 5 the path is
		// Map1/Group4/Reward4, which later steps click directly while the stage panel is already
		// open.
		MenuGame.Click("Map1/Group" + (stageId - 1) + "/Reward" + (stageId - 1));
		Assert.True(MenuGame.Shown("Panel - StageMission"));
	}

	/// <summary>Frames while the loading bar fills; true once the battle scene is loaded. The bar only climbs.</summary>
	static bool LoadsTheBattle()
	{
		// The Temp panel must already be up before frames are counted. Otherwise the loop would be
		// measuring some other screen.
		Assert.True(MenuGame.Shown("Panel - Temp"));
		UISlider bar = MenuGame.Ui("Panel - Temp/Slider").GetComponent<UISlider>();
		float last = 0f;
		// At most 200 frames are stepped. In each one the slider must not read lower than in the
		// frame before.
		for (int i = 0; i < 200; i++)
		{
			if (Application.loadedLevelName == "ShootLevel_2_1")
				return last > 0.99f;
			Assert.True(bar.value >= last);
			last = bar.value;
			Engine.Frame();
		}
		return false;
	}

	/// <summary>
	/// The path is built from the account that is logged in now, so it is only right while that
	/// account is logged in. The log-off test builds the path from the account name instead.
	/// </summary>
	static string SavedFile() { return GameSaveLoadMng.getSavePath(Utility.GetAccountPath(User.Account)); }

	// ---- what the player does, through the menu scene ----

	[Fact]
	public void TheTopUpScreenOpensOnTheTabOfTheTopBarButtonAndOfTheShortageBox()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("topup");
			MenuGame.Click("Button - Energy");
			Assert.True(MenuGame.Shown("panel_Charge"));
			// The energy button opens on the tab whose sprite is the marked one, and every row on
			// that tab has ProductID 3.
			Assert.Equal("changelabel1", TabSprite("Button - BuyExperience"));
			Assert.All(ChargeRows(), r => Assert.Equal(3, r.Config.ProductID));
			MenuGame.Click("Button - BuyGolden");
			// Choosing the gold tab takes the mark off the energy tab and shows only rows with
			// ProductID 1.
			Assert.Equal("changelabel", TabSprite("Button - BuyExperience"));
			Assert.All(ChargeRows(), r => Assert.Equal(1, r.Config.ProductID));
			MenuGame.Click("panel_Charge/Button - Return");
			Assert.True(MenuGame.Shown("panel_Homepage"));
			// Coming back through the home screen, the diamond button opens the diamonds tab,
			// where every row has ProductID 2.
			MenuGame.Click("Button - Diamond");
			Assert.Equal("changelabel1", TabSprite("Button - BuyDiamond"));
			Assert.All(ChargeRows(), r => Assert.Equal(2, r.Config.ProductID));
			MenuGame.Click("panel_Charge/Button - Return");

			// The hero screen's maximum, short of diamonds: the box, and its OK opens the diamonds tab.
			MenuGame.Click("ButtonRoleInfor");
			// Offline, the new account lacks the diamonds the MAX button needs, so a box appears
			// instead of a purchase. Its OK then opens the charge screen already on the diamonds
			// tab.
			MenuGame.Click("ButtonMAX");
			Assert.Equal("钻石不足，是否去购买钻石？", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			Assert.True(MenuGame.Shown("panel_Charge"));
			Assert.Equal("changelabel1", TabSprite("Button - BuyDiamond"));
			Assert.All(ChargeRows(), r => Assert.Equal(2, r.Config.ProductID));
			// Any exception logged by a menu handler fails the test, even when every check above
			// has passed.
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void EnergyAndGoldAreBoughtWithDiamondsThroughTheServer()
	{
		using (new MenuGame(withServer: true))
		{
			MenuGame.OnlineHome("buyer");
			// Rows 7 and 1 of the table give the prices and amounts, so the assertions follow
			// whatever the table holds.
			ChargeConfig energy = GameDataMng.GameInfo.ChargeConfig[7], gold = GameDataMng.GameInfo.ChargeConfig[1];
			// All three values are read before any purchase, so each later check can be computed
			// from them.
			int energyBefore = User.Energy, goldBefore = User.Gold, diamonds = User.Diamond;

			MenuGame.Click("Button - Energy");
			Tap(Child(ChargeRows().Single(r => r.Config.ID == energy.ID).Row, "Button - Sell"));
			// The confirm text is built from this same row's PriceNum and ProductNum, so a mix-up
			// between rows shows here.
			Assert.Equal(string.Format("是否花费[99ff00]{0}[-]钻石购买[99ff00]{1}[-]体力？", energy.PriceNum, energy.ProductNum), MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			// The grant arrives only after the server answers over frames, so the test waits for
			// the new energy value.
			Assert.True(MenuGame.Until(() => User.Energy == energyBefore + energy.ProductNum));
			// Diamonds are taken exactly once, by the price.
			Assert.Equal(diamonds - energy.PriceNum, User.Diamond);
			Assert.Equal((energyBefore + energy.ProductNum).ToString(), MenuGame.Label("Button - Energy/Label"));

			MenuGame.Click("Button - BuyGolden");
			BuyRow(gold.ID);
			Assert.True(MenuGame.Until(() => User.Gold == goldBefore + gold.ProductNum));
			// After both buys the total is the starting diamonds less both prices. For example,
			// 100 diamonds with prices 10 and 20 would leave 70.
			Assert.Equal(diamonds - energy.PriceNum - gold.PriceNum, User.Diamond);   // the server's new total
			// The top bar labels are refreshed from the new totals.
			Assert.Equal(User.Diamond.ToString(), MenuGame.Label("Button - Diamond/Label"));
			Assert.Equal(User.Gold.ToString(), MenuGame.Label("Button - Golden/Label"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void DiamondsBoughtForMoneyArriveWhenTheServerConfirmsThePaidOrderOnARetry()
	{
		using (MenuGame game = new MenuGame(withServer: true))
		{
			RequestLog log = new RequestLog();
			// The log is attached before the log-in, so every request made after this point is
			// counted.
			game.Server.Log = log;
			MenuGame.OnlineHome("payer");
			ChargeConfig product = GameDataMng.GameInfo.ChargeConfig[5];   // 30 RMB: the channel with an order id
			int diamonds = User.Diamond;
			// A static on the Java bridge decides the payment result. The finally block puts back
			// the failing answer so that later tests never see a paid purchase.
			AndroidJavaClass.PaymentAnswer = "OnSucceed";
			try
			{
				MenuGame.Click("Button - Diamond");
				Tap(Child(ChargeRows().Single(r => r.Config.ID == product.ID).Row, "Button - Sell"));
				Assert.Equal(string.Format("是否花费[99ff00]{0}[-]RMB购买[99ff00]{1}[-]钻石？", product.PriceNum, product.ProductNum), MenuGame.Box());
				MenuGame.Click("Button - Confirm");
				// Confirming the purchase leads to exactly one ConfirmOrder check.
				Assert.True(MenuGame.Until(() => log.Count("ConfirmOrder") == 1));
				AndroidJavaClass.JavaCall pay = AndroidJavaClass.Calls.Single(c => c.Method == "uucunPay");
				Assert.Equal("com.lorberen.platform.UucunHelper", pay.ClassName);
				// The pay call's first argument is the order id, which is used later to mark the
				// order paid. The second argument is the amount in text, PriceNum times 100, so a
				// price of 30 becomes "3000".
				Assert.Equal((product.PriceNum * 100).ToString(), pay.Args[1]);

				// The billing had not reported yet: the first check answered unpaid, nothing added.
				MenuGame.Until(() => false, 300);
				Assert.Equal(diamonds, User.Diamond);

				// Once the server records the order as paid, the client's next check finds it
				// paid.
				game.Server.Pay((string)pay.Args[0], product.ProductNum);
				Assert.True(MenuGame.Until(() => User.Diamond == diamonds + product.ProductNum));   // the retry 5 s later
				Assert.Equal(2, log.Count("ConfirmOrder"));
				Assert.Equal(User.Diamond.ToString(), MenuGame.Label("Button - Diamond/Label"));
				// Six seconds pass, longer than the gap between retries, and the count stays at 2.
				Engine.Seconds(6f);
				Assert.Equal(2, log.Count("ConfirmOrder"));   // a confirmed order is not checked again
			}
			finally
			{
				AndroidJavaClass.PaymentAnswer = "OnFailed";
			}
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AFinishedDailyMissionsRewardIsClaimedThroughTheServer()
	{
		using (new MenuGame(withServer: true))
		{
			MenuGame.OnlineHome("missions");
			MissionInfo mission = Mission(1);
			mission.Completion = mission.GetTarget();   // as after the battles it asks for
			int gold = User.Gold;
			MenuGame.Click("ButtonMission");
			Transform row = MissionRow(1);
			Assert.Equal(mission.GetDesc(), Child(row, "MissionContent").GetComponent<UILabel>().text);
			// The row's button sends the claim, and gold rises only when the server answers.
			Tap(Child(row, "Button"));
			Assert.True(MenuGame.Until(() => User.Gold == gold + mission.GetRewardNum()));
			Assert.Equal(1, mission.GetRewardId());   // gold (MissionConfig)
			// LastTime is stamped with today's date when the reward is taken.
			Assert.True(Utility.IsToday(mission.LastTime));
			Assert.False(Child(row, "Button").activeSelf);
			Assert.True(Child(row, "underway").activeSelf);
			// After the claim, the count reads target over target, for example "3/3" for a target
			// of 3.
			Assert.Equal(mission.GetTarget() + "/" + mission.GetTarget(), Child(row, "MissionNumber").GetComponent<UILabel>().text);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AReachedMilestonesRewardIsClaimed()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("miles");
			MilestoneConfig first = Database.instance.milestoneConfigDB.GetMilestoneConfig(0);
			// Setting the mileage 100 past the first milestone's condition1 makes that milestone
			// reachable.
			User.Mileages = first.condition1 + 100;   // as after a run
			int gold = User.Gold;
			MenuGame.Click("Button - Milestone");
			// The reward icon already shows the claimable sprite before the milestone is opened.
			Assert.Equal("rewardEnable", MenuGame.Ui("panel_Milestone/Group0/Reward0").GetComponent<UISprite>().spriteName);
			MenuGame.Click("panel_Milestone/Group0/Reward0");
			Assert.Equal("累计奔跑" + first.condition1 + "米", MenuGame.Label("Panel - MilesContent/Condition/Content"));
			Assert.Equal(first.rewardNumber[0].ToString(), MenuGame.Label("Panel - MilesContent/Reward/Item1/number"));
			// The claim is made locally with no server, and the panel closes at once.
			MenuGame.Click("Panel - MilesContent/ButtonAcquire");
			Assert.False(MenuGame.Shown("Panel - MilesContent"));
			// The claim is recorded in MileageList under the milestone's index, 0 here.
			Assert.True(User.MileageList.ContainsKey(0));
			Assert.Equal(gold + first.rewardNumber[0], User.Gold);
			Assert.Equal(1, first.rewardType[0]);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AStagesPopupShowsItsGoalsRewardsTriesAndEnergyAndSellsABomb()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("stages");
			OpenStage(1);
			List<StageMissionConfig> goals = GameDataMng.GameInfo.StageMissionConfigs[1].stageMission;
			Dictionary<int, int> first = GameDataMng.GameInfo.StageFiniteConfigs[1].firstReward;
			Assert.Equal("第1关", MenuGame.Label("Panel - StageMission/Name"));
			Assert.Equal(goals[0].description, MenuGame.Label("Panel - StageMission/Condition/Label1"));
			Assert.Equal(goals[1].description, MenuGame.Label("Panel - StageMission/Condition/Label2"));
			Assert.Equal("×" + first[1], MenuGame.Label("Panel - StageMission/Reward/Label1"));
			Assert.Equal("×" + first[2], MenuGame.Label("Panel - StageMission/Reward/Label2"));
			// A fresh account has five tries left today at this stage.
			Assert.Equal("今日剩余 5 次", MenuGame.Label("Panel - StageMission/LabelTimes"));
			// Stage 1 costs one energy; compare stage 5 in the boss test.
			Assert.Equal("×1", MenuGame.Label("Panel - StageMission/LabelEnergy"));
			Assert.True(MenuGame.Shown("Panel - StageMission/ButtonAcquire"));

			int gold = User.Gold;
			// The popup sells item 5 for 800 gold, one at a time.
			MenuGame.Click("ButtonBuyBoom");
			Assert.Equal(1, User.GetItemNum(5));
			Assert.Equal(gold - 800, User.Gold);
			Assert.Equal("1", MenuGame.Label("Panel - StageMission/Number"));
			// The file is read right after the buy. The purchase must therefore write the save
			// without waiting for a log-off or an exit.
			LitJson.JsonData saved = LitJson.JsonMapper.ToObject(File.ReadAllText(SavedFile()));   // saved at once
			Assert.Equal(gold - 800, (int)saved["Gold"]);
			Assert.Equal(1, (int)saved["userItems"]["5"]);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void ACampaignBattleStartsFromTheStagePopupTakingATryAndEnergy()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("campaign");
			int energy = User.Energy;
			OpenStage(1);
			// The fight takes one energy and one try at once, before loading begins.
			MenuGame.Click("Panel - StageMission/ButtonAcquire");
			Assert.Equal(energy - 1, User.Energy);
			Assert.Equal(4, User.StageMissionTimes(1));
			Assert.Equal(1, User.StageIdSelected);
			// The loading tip starts with "1.", then the first goal's description, then two
			// spaces.
			Assert.StartsWith("1." + GameDataMng.GameInfo.StageMissionConfigs[1].stageMission[0].description + "  ", MenuGame.Label("Panel - Temp/LabelTip"));
			Assert.Empty(Debug.Exceptions);
			Assert.True(LoadsTheBattle());
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AnEndlessRunStartsAfterBuyingAConsumableForGold()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("endless");
			int energy = User.Energy, gold = User.Gold;
			MenuGame.Click("ButtonEndless");
			Assert.True(MenuGame.Shown("Panel_Prepare"));
			// Only what the battle uses: the bomb button, the shield at the start, the dash offer.
			FieldInfo info = typeof(UIItemItem).GetField("info", BindingFlags.NonPublic | BindingFlags.Instance);
			// Only skills 5 to 8 are listed, in this order.
			Assert.Equal(new[] { 5, 6, 7, 8 }, MenuGame.Ui("Panel_Prepare").GetComponentsInChildren<UIItemItem>().Select(r => (int)((SkillDB.SkillData)info.GetValue(r)).id));
			SkillDB.SkillData charge = Database.instance.skillDB.getSkillData(SkillDB.SkillEnum.Skill_ChargeShort);
			GameObject row = ItemRow(6);
			// The price label shows the skill's buyCoin, and the tap takes exactly that much gold.
			Assert.Equal(charge.buyCoin.ToString(), Child(row.GetComponent<UIItemItem>(), "Number").GetComponent<UILabel>().text);
			Tap(Child(row.GetComponent<UIItemItem>(), "ButtonItem"));
			Assert.Equal(1, User.GetItemNum(6));
			Assert.Equal(gold - (int)charge.buyCoin, User.Gold);
			Assert.Equal("1", Child(row.GetComponent<UIItemItem>(), "PlayerNumber").GetComponent<UILabel>().text);

			MenuGame.Click("ButtonStart");
			Assert.Equal(energy - 1, User.Energy);
			Assert.Equal(1, User.GetItemNum(6));   // items are used in the run, not at its start
			// The endless run's tip starts with a fixed prefix, unlike the campaign's numbered
			// goal.
			Assert.StartsWith("小提示：", MenuGame.Label("Panel - Temp/LabelTip"));
			Assert.True(LoadsTheBattle());
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheSettingsSaveSensitivityMusicAndSoundAndShowThePlayersId()
	{
		using (new MenuGame(withServer: true))
		{
			// The test gives the main menu's AudioSource a looping clip, so isPlaying can show the
			// music going off and on.
			AudioSource music = MainMenuManager.instance.GetComponent<AudioSource>();
			music.clip = Resources.Load<AudioClip>("Audios/MainMenu");   // the scene's looping music
			music.loop = true;
			MenuGame.OnlineHome("settings");
			Assert.True(music.isPlaying);
			MenuGame.Click("ButtonSetting");
			Assert.True(User.ID > 0);
			Assert.Equal("ID:" + User.ID, MenuGame.Label("label - id"));
			// A fresh setting starts at a sensitivity of 0.6.
			Assert.Equal(0.6f, MenuGame.Ui("SliderSensitivity").GetComponent<UISlider>().value);
			MenuGame.Ui("SliderSensitivity").GetComponent<UISlider>().value = 0.3f;   // the finger on the slider
			MenuGame.Click("ButtonMusicOff");
			Assert.False(music.isPlaying);
			// Each off button hides once it has been pressed. Its on button is clicked by name
			// later to turn the sound back on.
			Assert.False(MenuGame.Shown("ButtonMusicOff"));
			MenuGame.Click("ButtonVoiceOff");
			Assert.False(MenuGame.Shown("ButtonVoiceOff"));
			MenuGame.Click("panel_Setting/ButtonReturn");
			Assert.True(MenuGame.Shown("panel_Homepage"));

			// Setting.Load reads what was stored by the time Return was clicked, not what is held
			// in memory.
			Setting saved = Setting.Load();
			// Slider values are floats, so the comparison uses three decimals.
			Assert.Equal(0.3f, saved.xRate, 3);
			Assert.False(saved.IsMusicEnable());
			Assert.False(saved.IsAudioEnable());

			MenuGame.Click("ButtonSetting");
			Assert.Equal(0.3f, MenuGame.Ui("SliderSensitivity").GetComponent<UISlider>().value, 3);
			MenuGame.Click("ButtonMusicOn");
			MenuGame.Click("ButtonVoiceOn");
			Assert.True(music.isPlaying);
			MenuGame.Click("panel_Setting/ButtonReturn");
			Assert.True(Setting.Load().IsMusicEnable());
			Assert.True(Setting.Load().IsAudioEnable());
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void LogOffAndTheHomeExitSaveAndGoToTheAccountScreen()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("leaver");
			MenuGame.Click("ButtonEndless");
			Tap(Child(ItemRow(6).GetComponent<UIItemItem>(), "ButtonItem"));   // bought, not saved yet
			int gold = User.Gold;
			MenuGame.Click("Panel_Prepare/ButtonReturn");
			MenuGame.Click("ButtonSetting");
			// Log-off is reached from the home screen through the settings screen.
			MenuGame.Click("ButtonLogOff");
			Assert.True(MenuGame.Shown("panel_Account"));
			Assert.False(MenuGame.Shown("panel_MainMenu"));
			// The path is built from the account name rather than from User.
			LitJson.JsonData saved = LitJson.JsonMapper.ToObject(File.ReadAllText(GameSaveLoadMng.getSavePath(Utility.GetAccountPath("leaver"))));
			Assert.Equal(gold, (int)saved["Gold"]);
			// The save holds the item bought before the log-off and the gold left after paying for
			// it.
			Assert.Equal(1, (int)saved["userItems"]["6"]);

			// Logging in again loads the saved account, with the same gold.
			OfflineHome("leaver");
			Assert.Equal(gold, User.Gold);
			MenuGame.Click("ButtonEndless");
			Tap(Child(ItemRow(6).GetComponent<UIItemItem>(), "ButtonItem"));
			MenuGame.Click("Panel_Prepare/ButtonReturn");
			MenuGame.Click("Button-Exit");
			Assert.True(MenuGame.Shown("panel_Account"));
			saved = LitJson.JsonMapper.ToObject(File.ReadAllText(GameSaveLoadMng.getSavePath(Utility.GetAccountPath("leaver"))));
			// The home screen's exit also saves: after a second purchase the count reads 2.
			Assert.Equal(2, (int)saved["userItems"]["6"]);
			Assert.Equal(User.Gold, (int)saved["Gold"]);
			// The exit may leave requests still under way. Waiting for them keeps them out of the
			// next test.
			Assert.True(MenuGame.Until(NoRequests));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheMenusTutorialStepsPointAtTheEndlessRunTheFirstItemAndTheStart()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("newbie");
			// The arrow is a clone placed under the object it points at, so its parent shows which
			// step is on screen.
			GameObject arrow = MenuGame.Ui("GuideArrow(Clone)");
			Assert.True(arrow.activeInHierarchy);
			Assert.Equal(MenuGame.Ui("ButtonEndless").transform, arrow.transform.parent);
			Assert.Equal("点击这里\n准备战斗", arrow.GetComponentInChildren<UILabel>().text);
			Assert.True(MenuGame.Shown("GuideMask(Clone)"));

			MenuGame.Click("ButtonEndless");
			// Clicking the object the arrow points at records that guide step as clicked and moves
			// the arrow on.
			Assert.True(GuideManager.Share.IsClicked(GuideManager.GuideType.FirstBattlePrepareFight));
			arrow = MenuGame.Ui("GuideArrow(Clone)");
			Assert.Equal("点击这里\n购买道具", arrow.GetComponentInChildren<UILabel>().text);
			Assert.Equal(MenuGame.Ui("Panel_Prepare/Panel").transform, arrow.transform.parent);
			Assert.True(MenuGame.Shown("GuideMask(Clone)"));

			// The first active row of the grid must be the bomb, because that is the row the step
			// points at.
			Assert.Equal(ItemRow(5).transform, MenuGame.Ui("Panel_Prepare/Panel/Grid").transform.Cast<Transform>().First(r => r.gameObject.activeSelf));   // the bomb
			Tap(Child(ItemRow(5).GetComponent<UIItemItem>(), "ButtonItem"));
			Assert.True(GuideManager.Share.IsClicked(GuideManager.GuideType.FirstBattleBuyItems));
			arrow = MenuGame.Ui("GuideArrow(Clone)");
			Assert.Equal("点击这里\n开始战斗", arrow.GetComponentInChildren<UILabel>().text);
			Assert.Equal(MenuGame.Ui("ButtonStart").transform, arrow.transform.parent);

			MenuGame.Click("ButtonStart");
			Assert.True(GuideManager.Share.IsClicked(GuideManager.GuideType.FirstBattleStartFight));
			Assert.False(MenuGame.Shown("GuideArrow(Clone)"));
			// The last step is stored in the user's guide info with success set to 1.
			Assert.Contains(User.GetGuideInfo(), g => g.id == (int)GuideManager.GuideType.FirstBattleStartFight && g.success == 1);
			Assert.Empty(Debug.Exceptions);
		}
	}

	// ---- the rules ----

	[Fact]
	public void EachTopUpTabListsTheChargeRowsOfItsProductWithTheirPrice()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("tabs");
			// Each tab is paired with the ProductID that all of its rows must carry.
			foreach ((string button, int product) in new[] { ("Button - BuyExperience", 3), ("Button - BuyGolden", 1), ("Button - BuyDiamond", 2) })
			{
				// The first pass opens the charge screen through the gold button, and later passes
				// find it already shown.
				if (!MenuGame.Shown("panel_Charge")) MenuGame.Click("Button - Golden");
				MenuGame.Click(button);
				// The expected rows are the table's Values filtered by product, and the screen
				// must list them in that same order.
				List<ChargeConfig> expected = GameDataMng.GameInfo.ChargeConfig.Values.Where(c => c.ProductID == product).ToList();
				var rows = ChargeRows();
				Assert.Equal(expected.Select(c => c.ID), rows.Select(r => r.Config.ID));
				ItemConfig item = GameDataMng.GameInfo.ItemConfig[product];
				for (int i = 0; i < rows.Count; i++)
				{
					// The name label joins a fixed prefix, the amount and the product item's Name.
					// The currency sprite is the Image of the item that PriceID names.
					Assert.Equal("购买" + expected[i].ProductNum + item.Name, Child(rows[i].Row, "pName").GetComponent<UILabel>().text);
					Assert.Equal(expected[i].PriceNum.ToString(), Child(rows[i].Row, "price").GetComponent<UILabel>().text);
					Assert.Equal(GameDataMng.GameInfo.ItemConfig[expected[i].PriceID].Image, Child(rows[i].Row, "money").GetComponent<UISprite>().spriteName);
					Assert.Equal(product == 2, Child(rows[i].Row, "Labelcharge").activeSelf);   // first-pay label: diamonds, firstPayFlag 0
				}
			}
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AnUnpaidPaymentAddsNoDiamondsAndConfirmsNoOrder()
	{
		using (MenuGame game = new MenuGame(withServer: true))
		{
			RequestLog log = new RequestLog();
			game.Server.Log = log;
			MenuGame.OnlineHome("unpaid");
			// This row is used because its pay call has a different shape from the one in the
			// paid-order test.
			ChargeConfig product = GameDataMng.GameInfo.ChargeConfig[4];   // 6 RMB: the short channel
			int diamonds = User.Diamond;
			MenuGame.Click("Button - Diamond");
			BuyRow(product.ID);
			// The pay call is waited for over frames, after the order request.
			Assert.True(MenuGame.Until(() => AndroidJavaClass.Calls.Any(c => c.Method == "uucunPay")));
			AndroidJavaClass.JavaCall pay = AndroidJavaClass.Calls.Single(c => c.Method == "uucunPay");
			Assert.Equal("com.lorberen.platform_short.UucunHelper", pay.ClassName);
			Assert.Equal(product.ProductName, pay.Args[1]);
			// Here the second argument is the product name and the third is the price times 100 as
			// a number, not as text.
			Assert.Equal(product.PriceNum * 100, pay.Args[2]);
			Assert.Equal(1, log.Count("RequestOrder"));
			// Twelve seconds plus 300 frames go well past the 5 s retry gap of the paid-order
			// test, yet no ConfirmOrder is logged. A failed payment never starts the checks.
			Engine.Seconds(12f);
			MenuGame.Until(() => false, 300);
			Assert.Equal(0, log.Count("ConfirmOrder"));
			Assert.Equal(diamonds, User.Diamond);
			Assert.Equal(diamonds.ToString(), MenuGame.Label("Button - Diamond/Label"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void EnergyAndGoldShortOfDiamondsAreRefusedBeforeTheServer()
	{
		using (MenuGame game = new MenuGame(withServer: true))
		{
			RequestLog log = new RequestLog();
			game.Server.Log = log;
			MenuGame.OnlineHome("poor");
			// Diamonds are set after the log-in. The test needs the first row's price on both tabs
			// to be above 5.
			User.Diamond = 5;
			int energy = User.Energy, gold = User.Gold;
			MenuGame.Click("Button - Energy");
			Tap(Child(ChargeRows()[0].Row, "Button - Sell"));
			Assert.Equal("钻石不足", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			MenuGame.Click("Button - BuyGolden");
			Tap(Child(ChargeRows()[0].Row, "Button - Sell"));
			Assert.Equal("钻石不足", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			// Frames are allowed to pass, so a zero count shows that no buy request was sent at
			// all, not that one is still waiting in the queue.
			MenuGame.Until(() => false, 300);
			Assert.Equal(0, log.Count("BuyEnergy") + log.Count("BuyGold"));
			Assert.Equal(energy, User.Energy);
			Assert.Equal(gold, User.Gold);
			Assert.Equal(5, User.Diamond);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AMissionRewardTakenTodayAlreadyShowsTheCodesMessage()
	{
		using (new MenuGame(withServer: true))
		{
			MenuGame.OnlineHome("twice");
			MissionInfo mission = Mission(1);
			mission.Completion = mission.GetTarget();
			// Taken today on another device: the server knows, this one does not.
			bool answered = false;
			// The claim goes straight to the server, bypassing the menu. The server records it
			// while the mission's local state stays unclaimed.
			WebRequestHelper.GetMissionReward(mission.ID, msg => answered = true);
			Assert.True(MenuGame.Until(() => answered));
			int gold = User.Gold;
			MenuGame.Click("ButtonMission");
			Transform row = MissionRow(1);
			Tap(Child(row, "Button"));
			// The box appears only once the server's refusal has arrived.
			Assert.True(MenuGame.Until(() => MenuGame.Box() != null));
			Assert.Equal("奖励已经领取，请明天再来", MenuGame.Box());
			Assert.Equal(gold, User.Gold);
			// After the refusal, LastTime reads today and the button is hidden, in line with the
			// server.
			Assert.True(Utility.IsToday(mission.LastTime));
			Assert.False(Child(row, "Button").activeSelf);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AMissionClaimTheServerRefusesKeepsItsButtonForARetry()
	{
		using (new MenuGame(withServer: false))
		using (MenuTests.Answering server = new MenuTests.Answering())
		{
			OfflineHome("refused");
			MissionInfo mission = Mission(1);
			mission.Completion = mission.GetTarget();
			// The URL is pointed at the listener only after the offline log-in, so the claim is
			// the only request that reaches it.
			ServerURL.instance.Url = "http://127.0.0.1:" + server.Port + "/";
			server.Answer = "{\"result\":\"Failed\",\"error\":101,\"LastTime\":0}";   // not taken, refused
			int gold = User.Gold;
			MenuGame.Click("ButtonMission");
			Transform row = MissionRow(1);
			Tap(Child(row, "Button"));
			Assert.True(MenuGame.Until(() => { lock (server.Actions) return server.Actions.Count == 1; }));
			// One request has reached the listener and the queue is empty, so its answer has been
			// handled.
			Assert.True(MenuGame.Until(NoRequests));
			Assert.Equal(gold, User.Gold);
			// The refused claim leaves gold unchanged and the button shown, ready for a retry.
			Assert.True(Child(row, "Button").activeSelf);
			// A succeed answer carrying the current time as LastTime grants the reward on the
			// second tap.
			server.Answer = "{\"result\":\"Succeed\",\"LastTime\":" + Utility.GetCurrent() + "}";
			Tap(Child(row, "Button"));
			Assert.True(MenuGame.Until(() => User.Gold == gold + mission.GetRewardNum()));
			Assert.False(Child(row, "Button").activeSelf);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void MilestonesAreClaimedOnceAndInOrder()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("order");
			// This mileage reaches milestones 0 and 1 but not 2, as the clicks below check.
			User.Mileages = Database.instance.milestoneConfigDB.GetMilestoneConfig(1).condition1;
			MenuGame.Click("Button - Milestone");
			MenuGame.Click("panel_Milestone/Group1/Reward1");   // reached, but milestone 0 is not claimed
			// Milestone 1 has no claim button while milestone 0 is still unclaimed.
			Assert.False(MenuGame.Shown("Panel - MilesContent/ButtonAcquire"));
			MenuGame.Click("Panel - MilesContent/ButtonCancel");
			MenuGame.Click("panel_Milestone/Group0/Reward0");
			MenuGame.Click("Panel - MilesContent/ButtonAcquire");
			int gold = User.Gold;
			// Once milestone 0 has been claimed, opening it again shows no claim button.
			MenuGame.Click("panel_Milestone/Group0/Reward0");   // claimed
			Assert.False(MenuGame.Shown("Panel - MilesContent/ButtonAcquire"));
			MenuGame.Click("Panel - MilesContent/ButtonCancel");
			MenuGame.Click("panel_Milestone/Group1/Reward1");
			Assert.True(MenuGame.Shown("Panel - MilesContent/ButtonAcquire"));
			MenuGame.Click("Panel - MilesContent/ButtonAcquire");
			// Only milestone 1's first reward is added.
			Assert.Equal(gold + Database.instance.milestoneConfigDB.GetMilestoneConfig(1).rewardNumber[0], User.Gold);
			MenuGame.Click("panel_Milestone/Group2/Reward2");   // not reached
			Assert.False(MenuGame.Shown("Panel - MilesContent/ButtonAcquire"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AStageHasFiveTriesADayAndNoneLeftRefusesTheFightWithoutTakingEnergy()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("tries");
			StageMissionInfo stage = User.GetStageMissionInfo(1);
			User.StageMissionTimes(1);
			stage.Times = 0;
			int energy = User.Energy;
			OpenStage(1);
			Assert.Equal("今日剩余 0 次", MenuGame.Label("Panel - StageMission/LabelTimes"));
			MenuGame.Click("Panel - StageMission/ButtonAcquire");
			// With no tries left, the fight is refused before any energy is taken and before
			// loading starts.
			Assert.Equal("今日挑战次数为0", MenuGame.Box());
			Assert.Equal(energy, User.Energy);
			Assert.False(MenuGame.Shown("Panel - Temp"));
			MenuGame.Click("Button - Confirm");

			stage.LastTime = Utility.GetCurrent() - 24 * 3600;   // the tries were used yesterday
			// With LastTime a day back, reopening stage 1 shows the full five tries again.
			MenuGame.Click("Map1/Group0/Reward0");
			Assert.Equal("今日剩余 5 次", MenuGame.Label("Panel - StageMission/LabelTimes"));

			// A locked stage shows its popup without the fight button.
			MenuGame.Click("Panel - StageMission/ButtonCancel");
			MenuGame.Click("Map1/Group1/Reward1");
			// Stage 2's info reads locked 0, and its popup has no fight button.
			Assert.Equal(0, User.GetStageMissionInfo(2).locked);
			Assert.False(MenuGame.Shown("Panel - StageMission/ButtonAcquire"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void ABossStageNeedsFiveEnergyAndTakesSixAndNoEnergyRefusesAnEndlessRun()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("boss");
			Assert.True(GameDataMng.GameInfo.StageMissionConfigs[5].stageMission[0].time > 0);   // a timed boss goal
			// Setting locked to 1 gives stage 5's popup its fight button.
			User.GetStageMissionInfo(5).locked = 1;
			SetEnergy(4);
			OpenStage(5);
			// The popup shows 5 energy, yet 5 is refused below, and 10 leaves 4, so the fight
			// takes 6.
			Assert.Equal("×5", MenuGame.Label("Panel - StageMission/LabelEnergy"));
			MenuGame.Click("Panel - StageMission/ButtonAcquire");
			Assert.Equal("体力不足", MenuGame.Box());
			Assert.Equal(4, User.Energy);
			// The refusal leaves all 5 tries.
			Assert.Equal(5, User.StageMissionTimes(5));
			MenuGame.Click("Button - Confirm");
			SetEnergy(5);   // one short of the six it takes
			MenuGame.Click("Map1/Group4/Reward4");
			MenuGame.Click("Panel - StageMission/ButtonAcquire");
			Assert.Equal("体力不足", MenuGame.Box());
			Assert.Equal(5, User.Energy);
			MenuGame.Click("Button - Confirm");
			MenuGame.Click("panel_Stage/ButtonReturn");

			SetEnergy(0);
			MenuGame.Click("ButtonEndless");
			MenuGame.Click("ButtonStart");
			Assert.Equal("体力不足", MenuGame.Box());
			// With zero energy the endless run is refused before loading starts.
			Assert.False(MenuGame.Shown("Panel - Temp"));
			MenuGame.Click("Button - Confirm");
			MenuGame.Click("Panel_Prepare/ButtonReturn");

			SetEnergy(10);
			OpenStage(5);
			MenuGame.Click("Panel - StageMission/ButtonAcquire");
			Assert.Equal(4, User.Energy);
			// With enough energy, the boss fight takes both a try and the energy: 5 tries become
			// 4, and 10 energy becomes 4.
			Assert.Equal(4, User.StageMissionTimes(5));
			Assert.True(MenuGame.Shown("Panel - Temp"));
			Assert.Empty(Debug.Exceptions);
			UIStageMission.isBossStage = false;   // a static the battle reads: not left for other tests
		}
	}

	[Fact]
	public void ItemCapsAndShortGoldStopTheBombAndConsumableBuys()
	{
		using (new MenuGame(withServer: false))
		{
			OfflineHome("caps");
			int gold = User.Gold;

			// The pinpoint bomb on the stage popup: 20 at most, 800 gold each.
			User.userItems[5] = 20;
			OpenStage(1);
			MenuGame.Click("ButtonBuyBoom");
			// At the cap of 20, the buy is refused and neither the count nor the gold changes.
			Assert.Equal("道具数量已经达到最大值(20)", MenuGame.Box());
			Assert.Equal(20, User.GetItemNum(5));
			Assert.Equal(gold, User.Gold);
			MenuGame.Click("Button - Confirm");
			// With 799 gold and 19 bombs the player is one under the price and one under the cap,
			// so only the gold blocks the buy.
			User.Gold = 799;
			User.userItems[5] = 19;
			MenuGame.Click("ButtonBuyBoom");
			Assert.Equal("金币不足", MenuGame.Box());
			Assert.Equal(19, User.GetItemNum(5));
			MenuGame.Click("Button - Confirm");
			MenuGame.Click("Panel - StageMission/ButtonCancel");
			MenuGame.Click("panel_Stage/ButtonReturn");

			// The endless run's consumables: the Skill table's hold, then gold short goes to the gold tab.
			User.Gold = gold;
			SkillDB.SkillData charge = Database.instance.skillDB.getSkillData(SkillDB.SkillEnum.Skill_ChargeShort);
			// Holding exactly the skill's hold value puts the player at the cap.
			User.userItems[6] = charge.hold;
			MenuGame.Click("ButtonEndless");
			Tap(Child(ItemRow(6).GetComponent<UIItemItem>(), "ButtonItem"));
			Assert.Equal("道具数量已经达到最大值(" + charge.hold + ")", MenuGame.Box());
			Assert.Equal(charge.hold, User.GetItemNum(6));
			Assert.Equal(gold, User.Gold);
			MenuGame.Click("Button - Confirm");
			// One gold short of buyCoin opens the charge screen on the gold tab instead of a box.
			User.Gold = (int)charge.buyCoin - 1;
			Tap(Child(ItemRow(6).GetComponent<UIItemItem>(), "ButtonItem"));
			Assert.True(MenuGame.Shown("panel_Charge"));
			Assert.Equal("changelabel1", TabSprite("Button - BuyGolden"));
			Assert.Empty(Debug.Exceptions);
		}
	}
}
