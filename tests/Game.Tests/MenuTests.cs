/*
 * Plays the menu scene as a player would, through clicks, drags and typed text sent by NGUIHost
 * and MenuGame. Each test then checks the user data, labels, message boxes and save file that
 * result. Every test opens a MenuGame in a using block, with a server or offline. Some tests point
 * the server URL at an Answering listener on loopback, which gives a fixed JSON answer and records
 * each action requested. Server replies are awaited with MenuGame.Until and timed behaviour with
 * Engine.Seconds. Each test ends by asserting that Debug.Exceptions is empty, so an exception
 * logged anywhere along the way fails it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>The menu after log-in: daily reward, home screen, heroes, weapons, leaderboard, lottery.</summary>
public class MenuTests
{

	/// <summary>
	/// This is read again on every use rather than stored, so it follows whatever
	/// GameDataMng.UserInfo holds at that moment, including after a log-in with another account in
	/// the same test.
	/// </summary>
	static UserInfo User { get { return GameDataMng.UserInfo; } }

	static RoleInfo Role(int id) { return User.GetOneRoleInfo(id); }

	/// <summary>The account as saved when the application pauses.</summary>
	static LitJson.JsonData Saved()
	{
		// Pausing is what writes the save. The file is then read back from the account's save
		// path, so the assertions check what was saved to disk, not what is held in memory.
		Engine.ApplicationPause(true);
		string file = GameSaveLoadMng.getSavePath(Utility.GetAccountPath(User.Account));
		return LitJson.JsonMapper.ToObject(File.ReadAllText(file));
	}

	/// <summary>The tab the top-up screen shows: the ProductID of its rows.</summary>
	static int ChargeTab()
	{
		// The product ID is read from the private chargeConfig field by reflection. Single fails
		// the test if the rows show more than one tab or show none. In these tests, 1 is the gold
		// top-up and 2 is the diamond top-up.
		FieldInfo config = typeof(UIChargeItem).GetField("chargeConfig", BindingFlags.NonPublic | BindingFlags.Instance);
		return MenuGame.Ui("panel_Charge").GetComponentsInChildren<UIChargeItem>()
			.Select(i => ((ChargeConfig)config.GetValue(i)).ProductID).Distinct().Single();
	}

	/// <summary>A label of the n-th row of the home screen's ranks.</summary>
	static string Rank(int n, string label)
	{
		// Rows are counted from 1, and in the rank tests row 1 is the player's own entry. A
		// missing row fails here rather than with a null reference later.
		GameObject row = Engine.Find("Grid/Template_Item#" + n);
		Assert.NotNull(row);
		return GenericHelper.FindChildByName(row, label, true).GetComponent<UILabel>().text;
	}

	/// <summary>A drag on the carousel's touch panel, then the turn's half second.</summary>
	static void Spin(float dx)
	{
		// A negative dx is a leftward drag and moves to the next hero. A positive dx goes back,
		// and from the first hero it wraps to the last. The 0.6 s wait lets the half-second turn
		// finish before labels are read.
		Assert.True(NGUIHost.Drag(MenuGame.Ui("TouchPanel"), new Vector2(dx, 0)));
		Engine.Seconds(0.6f);
	}

	/// <summary>The weapon shop's row for a weapon (rows carry the weapon's picture).</summary>
	static void ChooseWeapon(int id)
	{
		// This has no upper bound. It checks rows 1, 2, 3 and so on until an icon matches the
		// weapon's image, and a weapon that is not in the shop fails at the NotNull check once the
		// rows run out.
		for (int n = 1; ; n++)
		{
			GameObject row = Engine.Find("panel_Shop/UIGrid/Template_Item#" + n);
			Assert.NotNull(row);
			if (GenericHelper.FindChildByName(row, "Icon", true).GetComponent<UISprite>().spriteName == WeaponInfo.Create(id).GetImage())
			{
				Assert.True(NGUIHost.Click(row));
				// The frame lets the click take effect before the caller reads the panel.
				Engine.Frame();
				return;
			}
		}
	}

	// ---- what the player does, through the menu scene ----

	[Fact]
	public void TheDailyRewardIsClaimedAfterLogInAndASecondClaimTheSameDayIsRefused()
	{
		using (new MenuGame(withServer: true))
		{
			// This logs in as "daily" and stops on the reward screen, so day 1's count is shown
			// before any claim.
			MenuGame.ToDailyReward("daily");
			LoginRewordConfig day1 = GameDataMng.GameInfo.LoginRewardConfig[1];
			Assert.Equal("x" + day1.Num, MenuGame.Label("Day1/number"));
			int gold = User.Gold;
			MenuGame.Click("ButtonSignin");
			Assert.True(MenuGame.Until(() => MenuGame.Shown("ui_rewardShow/Mask")));
			Assert.Equal(GameDataMng.GameInfo.ItemConfig[day1.ItemID].Name + " x" + day1.Num, MenuGame.Label("Panel_Item/Desc"));
			Assert.Equal(gold + day1.Num, User.Gold);   // day 1 gives gold (LoginConfig)
			MenuGame.Click("ui_rewardShow/Mask");
			Assert.True(MenuGame.Shown("panel_Homepage"));
			Assert.Equal((gold + day1.Num).ToString(), MenuGame.Label("Button - Golden/Label"));
			// The save must hold the claim: one day signed in and the new gold.
			LitJson.JsonData saved = Saved();
			Assert.Equal(1, (int)saved["SignInDays"]);
			Assert.Equal(gold + day1.Num, (int)saved["Gold"]);

			// Out through the home screen's exit, the save deleted, in again: this device does not know of the claim, the server does.
			MenuGame.Click("Button-Exit");
			// With the local save gone, a refusal after the next log-in can come only from the
			// server.
			File.Delete(GameSaveLoadMng.getSavePath(Utility.GetAccountPath("daily")));
			NGUIHost.Type(MenuGame.Ui("InputAccount"), "daily");
			MenuGame.Click("btnEnter");
			// A fresh log-in shows the notice first, and confirming it brings back the reward
			// screen with the sign-in button.
			Assert.True(MenuGame.Until(() => MenuGame.Shown("panel_Notice")));
			MenuGame.Click("ButtonConfirm");
			// Gold is taken again after the log-in, so the check below only needs the refusal to
			// leave gold unchanged.
			gold = User.Gold;
			MenuGame.Click("ButtonSignin");
			Assert.True(MenuGame.Until(() => MenuGame.Box() != null));
			// The message box text is compared exactly. This is the same-day refusal, which is
			// different from the general failure box in the next test.
			Assert.Equal("今日已签到", MenuGame.Box());
			Assert.Equal(gold, User.Gold);
			MenuGame.Click("Button - Confirm");
			Assert.True(MenuGame.Shown("panel_Homepage"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void ADailyRewardTheServerRefusesForAnotherReasonOrDoesNotAnswerSaysSoAndGoesOnToTheHomeScreen()
	{
		using (new MenuGame(withServer: false))
		using (Answering server = new Answering())
		{
			// The URL is set after MenuGame starts, so the sign-in request goes to this listener.
			ServerURL.instance.Url = "http://127.0.0.1:" + server.Port + "/";
			MenuGame.ToDailyReward("refused");
			int gold = User.Gold;
			// This error code is not the same-day refusal, so the reward screen shows the general
			// failure message.
			server.Answer = "{\"result\":\"Failed\",\"error\":101}";
			MenuGame.Click("ButtonSignin");
			Assert.True(MenuGame.Until(() => MenuGame.Box() != null));
			Assert.Equal("签到失败", MenuGame.Box());
			// The last path requested is the sign-in action's name as the server received it.
			Assert.Equal("Register", server.Actions.Last());
			MenuGame.Click("Button - Confirm");
			Assert.True(MenuGame.Shown("panel_Homepage"));
			// A failed claim changes neither gold nor SignInDays.
			Assert.Equal((gold, 0), (User.Gold, User.SignInDays));

			// Back to the reward (the notice button, then its confirm), the server gone: no answer fails it the same way.
			MenuGame.Click("ButtonNotice");
			MenuGame.Click("ButtonConfirm");
			// The listener is stopped here, so the next request gets no answer and takes the same
			// failure path. The using block disposes it again at the end, which Dispose allows.
			server.Dispose();
			MenuGame.Click("ButtonSignin");
			Assert.True(MenuGame.Until(() => MenuGame.Box() != null));
			Assert.Equal("签到失败", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			Assert.True(MenuGame.Shown("panel_Homepage"));
			Assert.Equal((gold, 0), (User.Gold, User.SignInDays));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void DraggingTheCarouselSelectsAHeroAndShowsItsNameLevelAndButton()
	{
		using (new MenuGame(withServer: false))
		{
			// The offline account starts on hero 0, the only hero it owns.
			MenuGame.LogInOffline("spinner");
			Assert.Equal(Role(0).GetNameUI(), MenuGame.Label("ButtonRoleInfor/LabelName"));
			Spin(-50);   // a leftward drag: the next hero, locked
			RoleInfo next = Role(1);
			Assert.Equal(1, User.RoleSelected);
			Assert.Equal(next.GetNameUI(), MenuGame.Label("ButtonRoleInfor/LabelName"));
			Assert.Equal("Lv" + next.GetMaxLevel(), MenuGame.Label("ButtonRoleInfor/LabelLevel"));
			// A locked hero hides the upgrade button and the stage button.
			Assert.False(MenuGame.Shown("ButtonRoleInfor/ButtonLock"));
			Assert.False(MenuGame.Shown("ButtonStage"));
			// The price is written on the home screen's prepare button (a button the home screen keeps hidden).
			Assert.Equal(next.GetPriceGold().ToString(), MenuGame.Label("SkillPicture/LabelSkillName"));
			// The "money" sprite marks a price in gold. The hero screen uses "diamond" for diamond
			// prices.
			Assert.Equal("money", MenuGame.Ui("SkillPicture/Sprite").GetComponent<UISprite>().spriteName);
			Spin(50);    // back to the owned hero: its level and the upgrade button
			Assert.Equal(0, User.RoleSelected);
			Assert.Equal("Lv1", MenuGame.Label("ButtonRoleInfor/LabelLevel"));
			Assert.True(MenuGame.Shown("ButtonRoleInfor/ButtonLock"));
			Assert.Equal("升级", MenuGame.Label("ButtonLock/Label"));
			Assert.True(MenuGame.Shown("ButtonStage"));
			Spin(50);    // a rightward drag from the first hero wraps to the last
			Assert.Equal(2, User.RoleSelected);
			// The new selection is already in the save the moment the application pauses.
			Assert.Equal(2, (int)Saved()["RoleSelected"]);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheCarouselTurnsToTheSelectedHeroWhenTheHomeScreenIsEnteredAgain()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("turner");
			Spin(-50);   // the second hero, the carousel turned one step
			Assert.Equal(1, User.RoleSelected);
			MenuGame.Click("Button-Exit");
			// A different account must start from its own first hero, not from the one selected
			// before.
			MenuGame.LogInOffline("returner");   // a new account: its first hero
			// This gives the carousel time to turn back before the angle is read.
			Engine.Seconds(0.6f);
			Assert.Equal(0, User.RoleSelected);
			// Heroes sit 120 degrees apart. DeltaAngle compares angles modulo 360, so 0 and 360
			// count as equal, and precision 1 rounds to one decimal place.
			Assert.Equal(0f, Mathf.DeltaAngle(MenuGame.Ui("panel_MainMenu/Pivot").transform.eulerAngles.y, 0f), 1);
			Spin(-50);
			Assert.Equal(1, User.RoleSelected);
			// One leftward step from hero 0 turns the pivot to 120 degrees.
			Assert.Equal(0f, Mathf.DeltaAngle(MenuGame.Ui("panel_MainMenu/Pivot").transform.eulerAngles.y, 120f), 1);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void ALockedHeroIsBoughtForGoldWithTheHomeScreensPriceButton()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("shopper");
			RoleInfo hero = Role(1);   // sold for gold (Player)
			Spin(-50);
			Assert.True(MenuGame.Shown("ButtonPrepare/SkillPicture"));
			// Entered again (back from the shop) with the locked hero selected.
			MenuGame.Click("ButtonShop");
			MenuGame.Click("panel_Shop/Button - Return");
			Assert.True(MenuGame.Shown("ButtonPrepare/SkillPicture"));
			Assert.Equal(hero.GetPriceGold().ToString(), MenuGame.Label("SkillPicture/LabelSkillName"));
			// The exact price, so the purchase must leave 0 gold.
			User.Gold = hero.GetPriceGold();
			MenuGame.Click("ButtonPrepare");
			Assert.True(hero.IsUnLock());
			Assert.Equal(0, User.Gold);
			Assert.False(MenuGame.Shown("ButtonPrepare"));
			Assert.Equal("升级", MenuGame.Label("ButtonLock/Label"));
			// Once the hero is bought, its lock marker on the carousel is hidden.
			Assert.False(MenuGame.Shown("Player_2/locked"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AHeroIsUnlockedForDiamondsThroughTheServerOnTheHeroScreen()
	{
		using (new MenuGame(withServer: true))
		{
			MenuGame.OnlineHome("buyer");
			RoleInfo hero = Role(2);
			// The 20 diamonds over the price mean that 20 left afterwards matches the total the
			// server sends back.
			User.Diamond = hero.GetPriceDiamond() + 20;
			// A rightward drag from hero 0 wraps to hero 2.
			Spin(50);
			MenuGame.Click("ButtonRoleInfor");
			Assert.True(MenuGame.Shown("panel_CharacterUpgrade"));
			Assert.Equal(hero.GetPriceDiamond().ToString(), MenuGame.Label("Button - RoleBuy/Labelcost"));
			Assert.Equal("diamond", MenuGame.Ui("Button - RoleBuy/Sprite").GetComponent<UISprite>().spriteName);
			MenuGame.Click("Button - RoleBuy");
			// The unlock waits for the server's answer, so the check polls rather than asserting
			// at once.
			Assert.True(MenuGame.Until(() => hero.IsUnLock()));
			Assert.Equal(1, hero.Level);
			Assert.Equal(20, User.Diamond);   // the server's new total
			Assert.False(MenuGame.Shown("Button - RoleBuy"));
			Assert.True(MenuGame.Shown("panel_CharacterUpgrade/ButtonUpgrade"));
			Assert.Equal("20", MenuGame.Label("Button - Diamond/Label"));
			// The save stores heroes under their index as a string key, with IsLock set to 0 once
			// unlocked.
			Assert.Equal(0, (int)Saved()["userRoles"]["2"]["IsLock"]);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheHomeScreenShowsTheServersRanks()
	{
		using (new MenuGame(withServer: true))
		{
			MenuGame.OnlineHome("ranked");
			// The ranks arrive from the server. One more frame lets the grid build its rows from
			// the list.
			Assert.True(MenuGame.Until(() => User.GetRankList().Count > 0));
			Engine.Frame();
			// The server knows this one account: one row, its name, first place.
			Assert.Equal("ranked", Rank(1, "Name"));
			Assert.Equal("1", Rank(1, "PeopleNo"));
			// No second row exists.
			Assert.Null(Engine.Find("Grid/Template_Item#2"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheBadgesCountClaimableMissionsAndMilestones()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("badges");
			Assert.False(MenuGame.Shown("ButtonMission/LabelMessage"));
			Assert.False(MenuGame.Shown("Button - Milestone/LabelMessage"));
			MissionInfo mission = User.userMissions.Values.First();
			// One finished mission makes the mission badge read 1.
			mission.Completion = mission.GetTarget();
			List<MilestoneConfig> milestones = Database.instance.milestoneConfigDB.MilestoneConfigData.Values.OrderBy(m => m.condition1).ToList();
			// Milestones are sorted by condition1, and mileage is set to the third one's
			// threshold. With thresholds 100, 200 and 300, the mileage is 300 and three milestones
			// are reached. One of them is already taken, so the badge reads 2.
			User.Mileages = milestones[2].condition1;
			User.MileageList[milestones[0].id] = DateTime.Now.ToString();   // one already taken
			int claimable = milestones.Count(m => m.condition1 <= User.Mileages) - 1;
			// The badges are counted when the home screen is entered.
			MenuGame.Click("ButtonShop");
			MenuGame.Click("panel_Shop/Button - Return");
			Assert.True(MenuGame.Shown("ButtonMission/Message"));
			Assert.Equal("1", MenuGame.Label("ButtonMission/LabelMessage"));
			Assert.True(MenuGame.Shown("Button - Milestone/Message"));
			Assert.Equal(claimable.ToString(), MenuGame.Label("Button - Milestone/LabelMessage"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AHeroGoesUpOneLevelForGoldAndToTheMaximumForDiamonds()
	{
		using (new MenuGame(withServer: true))
		{
			MenuGame.OnlineHome("trainer");
			RoleInfo hero = Role(0);
			// Price and gold are read before the click, because the label changes to the next
			// level's price afterwards.
			int price = hero.UpgradePrice, gold = User.Gold;
			MenuGame.Click("ButtonRoleInfor");
			Assert.Equal(price.ToString(), MenuGame.Label("panel_CharacterUpgrade/ButtonUpgrade/Label"));
			Assert.Equal("icon_gold", MenuGame.Ui("panel_CharacterUpgrade/ButtonUpgrade/Sprite").GetComponent<UISprite>().spriteName);
			MenuGame.Click("panel_CharacterUpgrade/ButtonUpgrade");
			Assert.Equal(2, hero.Level);
			Assert.Equal(gold - price, User.Gold);
			Assert.Equal("LV2", MenuGame.Label("panel_CharacterUpgrade/Item/LabelCurrentLevel"));
			Assert.Equal(hero.UpgradePrice.ToString(), MenuGame.Label("panel_CharacterUpgrade/ButtonUpgrade/Label"));
			// After the upgrade, the old-value column shows the HP at the new level.
			Assert.Equal(hero.GetHp().ToString(), MenuGame.Label("Item/UnlockHide/Prop1/LabelOld"));

			// Exactly the cost of the maximum, so the server's answer should leave 0 diamonds.
			User.Diamond = hero.GetMaxCost();
			Assert.Equal(hero.GetMaxCost().ToString(), MenuGame.Label("panel_CharacterUpgrade/ButtonMAX/Label"));
			MenuGame.Click("panel_CharacterUpgrade/ButtonMAX");
			Assert.True(MenuGame.Until(() => hero.IsMaxLevel()));
			Assert.Equal(0, User.Diamond);
			Assert.True(MenuGame.Shown("panel_CharacterUpgrade/SpriteMAX"));
			Assert.False(MenuGame.Shown("panel_CharacterUpgrade/ButtonUpgrade"));
			LitJson.JsonData saved = Saved();
			Assert.Equal(hero.GetMaxLevel(), (int)saved["userRoles"]["0"]["Level"]);
			// The maximum upgrade is paid in diamonds, so the saved gold still shows only the
			// single gold upgrade.
			Assert.Equal(gold - price, (int)saved["Gold"]);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheWeaponShopSellsUpgradesAndEquipsWeapons()
	{
		using (new MenuGame(withServer: true))
		{
			MenuGame.OnlineHome("gunner");
			MenuGame.Click("ButtonShop");
			// Inspect: an unsold weapon shows its stats and price from the tables.
			WeaponData gatling = Database.instance.weaponDB.weaponData.First(w => w.id == 2);
			ChooseWeapon(2);
			Assert.Equal(gatling.price.ToString(), MenuGame.Label("Button - Weapon/Label"));
			Assert.Equal("diamond", MenuGame.Ui("Button - Weapon/Sprite").GetComponent<UISprite>().spriteName);
			// The damage stat is shown with the rounded maximum damage after a slash.
			Assert.EndsWith("/" + Mathf.RoundToInt(gatling.damageMax), MenuGame.Label("Prop2/PropNew"));
			// Buy it for diamonds (the server answers the new total), then equip it.
			User.Diamond = gatling.price + 100;
			MenuGame.Click("Button - Weapon");
			Assert.True(MenuGame.Until(() => User.GetWeapon(2) != null));
			Assert.Equal(100, User.Diamond);
			Assert.True(MenuGame.Shown("Button - Equipment"));
			Assert.Equal("装配", MenuGame.Label("LabelEquipment"));
			MenuGame.Click("Button - Equipment");
			Assert.Equal(2, User.MainWeapon);
			Assert.Equal("已装配", MenuGame.Label("LabelEquipment"));

			// The pistol: one level for gold, then to the maximum for diamonds.
			ChooseWeapon(0);
			WeaponInfo pistol = User.GetWeapon(0);
			int item, cost, gold = User.Gold;
			// Both the currency and the cost are returned. Only the cost is checked against the
			// label and the gold spent.
			pistol.GetUpgradePrice(out item, out cost);
			Assert.Equal(cost.ToString(), MenuGame.Label("Button - Upgrade/Label"));
			MenuGame.Click("Button - Upgrade");
			Assert.Equal(2, pistol.Level);
			Assert.Equal(gold - cost, User.Gold);
			MenuGame.Click("Button - UpgradeMax");
			Assert.True(MenuGame.Until(() => pistol.IsMaxLevel()));
			// The 100 left after buying the gatling, minus the cost of the maximum upgrade.
			Assert.Equal(100 - pistol.GetCostMax(), User.Diamond);
			Assert.True(MenuGame.Shown("panel-WeaponUpgrade/SpriteMax"));
			Assert.False(MenuGame.Shown("Button - Upgrade"));
			LitJson.JsonData saved = Saved();
			Assert.Equal(2, (int)saved["MainWeapon"]);
			Assert.Equal(pistol.GetMaxLevel(), (int)saved["userWeapons"]["0"]["Level"]);
			Assert.True(saved["userWeapons"].ContainsKey("2"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AWeaponBoughtOrUpgradedForDiamondsIsTheOneTheServerAnswersForAfterAnotherIsChosen()
	{
		using (new MenuGame(withServer: false))
		using (Answering server = new Answering())
		{
			MenuGame.LogInOffline("switcher");
			ServerURL.instance.Url = "http://127.0.0.1:" + server.Port + "/";
			MenuGame.Click("ButtonShop");
			WeaponInfo pistol = User.GetWeapon(0);
			User.Diamond = 10000;
			ChooseWeapon(2);   // the gatling, sold for diamonds
			// Resetting Open holds back the server's answer, so the player can choose another
			// weapon while the request is pending. Set lets the answer go.
			server.Open.Reset();
			MenuGame.Click("Button - Weapon");
			ChooseWeapon(0);   // before the answer
			server.Open.Set();
			Assert.True(MenuGame.Until(() => User.GetWeapon(2) != null));
			// The purchase answer adds the gatling but must not take over the pistol's panel,
			// which now shows an owned weapon's upgrade button.
			Assert.True(MenuGame.Shown("Button - Upgrade"));   // the pistol still shown, owned

			server.Open.Reset();
			MenuGame.Click("Button - UpgradeMax");   // the pistol to its maximum
			ChooseWeapon(2);
			server.Open.Set();
			Assert.True(MenuGame.Until(() => pistol.IsMaxLevel()));
			// The maximum upgrade reaches the pistol, which made the request, and not the gatling
			// shown when the answer arrives.
			Assert.False(User.GetWeapon(2).IsMaxLevel());
			Assert.True(MenuGame.Shown("Button - UpgradeMax"));   // the gatling shown at its own level
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheFreeLotteryGivesAPrizeThenCountsDownTwoMinutes()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("lucky");
			MenuGame.Click("ButtonShop");
			// A seed whose draw is gold, so the prize shows on the top bar.
			int seed = 0, itemId = 0, count = 0;
			// Seeds 1, 2 and so on are tried until Draw(1001, ...) gives item 1, the gold of the
			// setup comment. The same seed is then set again, so the draw made by the click
			// repeats that result and count.
			do { UnityEngine.Random.seed = ++seed; count = Utility.Draw(1001, ref itemId); } while (itemId != 1);
			UnityEngine.Random.seed = seed;
			int gold = User.Gold;
			MenuGame.Click("Button - FreeLottery");
			Assert.Equal(gold + count, User.Gold);
			Assert.Equal((gold + count).ToString(), MenuGame.Label("Button - Golden/Label"));
			Engine.Seconds(1.1f);
			// After 1.1 s of a two-minute wait, the countdown shows between 118 and 120 seconds,
			// and the button's label is that count in ChangeTimeForm's format.
			Assert.InRange(User.GetDrawCD(), 118, 120);
			Assert.Equal(Utility.ChangeTimeForm(User.GetDrawCD()), MenuGame.Label("Button - FreeLottery/Label"));
			Assert.Equal(gold + count, (int)Saved()["Gold"]);
			Assert.Empty(Debug.Exceptions);
		}
	}

	// ---- the rules they rest on ----

	[Fact]
	public void ASecondSignInOnTheSameDeviceTheSameDayIsNotOffered()
	{
		using (new MenuGame(withServer: true))
		{
			MenuGame.OnlineHome("twice");
			// OnlineHome has already claimed day 1 on the way to the home screen.
			Assert.Equal(1, User.SignInDays);
			// Back to the reward screen the same day (the notice button, then its confirm): day 1 shows taken, only "all" is offered.
			MenuGame.Click("ButtonNotice");
			MenuGame.Click("ButtonConfirm");
			Assert.False(MenuGame.Shown("ButtonSignin"));
			Assert.True(MenuGame.Shown("Day1/Select"));
			Assert.True(MenuGame.Shown("Day1/flag"));
			Assert.False(MenuGame.Shown("Day2/Select"));
			MenuGame.Click("ButtonAll");
			Assert.True(MenuGame.Shown("panel_Homepage"));
			// The next day, day 2 is offered.
			User.LastLoginTime -= 24 * 3600;
			MenuGame.Click("ButtonNotice");
			MenuGame.Click("ButtonConfirm");
			Assert.True(MenuGame.Shown("ButtonSignin"));
			Assert.False(MenuGame.Shown("ButtonAll"));
			Assert.True(MenuGame.Shown("Day2/Select"));
			Assert.False(MenuGame.Shown("Day2/flag"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void WithoutAServerTheRanksAreBuiltLocallyWithThePlayerFirst()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("loner");
			// Row 2 appearing shows that the locally built list has filled the grid.
			Assert.True(MenuGame.Until(() => Engine.Find("Grid/Template_Item#2") != null));
			List<RankInfo> bots = GameDataMng.ServerInfo.Ranks.Values.OrderByDescending(r => r.Score).ToList();
			// The player's place is the number of entries that score higher, plus one. With 5
			// higher scores the label reads "6".
			int higher = bots.Count(r => r.Score > User.Score);
			Assert.Equal("loner", Rank(1, "Name"));
			Assert.Equal((higher + 1).ToString(), Rank(1, "PeopleNo"));
			// Then the best 19 by score, highest first.
			for (int i = 0; i < 19; i++)
			{
				Assert.Equal(bots[i].NickName, Rank(i + 2, "Name"));
				Assert.Equal(bots[i].Score.ToString(), Rank(i + 2, "Number"));
			}
			// 20 rows in all: the player and 19 others.
			Assert.Null(Engine.Find("Grid/Template_Item#21"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheHeroScreensUnlockNeedsAHeroAtTheMaximumAndEnoughMoney()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("picky");
			RoleInfo second = Role(1), third = Role(2);
			Spin(-50);
			MenuGame.Click("ButtonRoleInfor");
			// Hero 1's unlock condition is shown on its screen, and buying it without meeting the
			// condition is refused.
			Assert.Equal("至少拥有一个满级角色才可以解锁", MenuGame.Label("roleIntrLabel"));
			Assert.Equal(second.GetPriceGold().ToString(), MenuGame.Label("Button - RoleBuy/Labelcost"));
			MenuGame.Click("Button - RoleBuy");
			Assert.Equal("没满足解锁条件哦", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			Assert.False(second.IsUnLock());

			// With a hero at the maximum: gold short, the box leads to the gold top-up.
			Role(0).Level = Role(0).GetMaxLevel();
			User.Gold = second.GetPriceGold() - 1;
			MenuGame.Click("Button - RoleBuy");
			Assert.Equal("金币不足，是否去购买金币？", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			Assert.True(MenuGame.Shown("panel_Charge"));
			// Tab 1 is the gold top-up.
			Assert.Equal(1, ChargeTab());
			MenuGame.Click("panel_Charge/Button - Return");

			// Enough gold: bought locally, no server.
			User.Gold = second.GetPriceGold();
			// Returning from the top-up lands back on the hero screen, where the purchase is tried
			// again.
			Assert.True(MenuGame.Shown("panel_CharacterUpgrade"));
			MenuGame.Click("Button - RoleBuy");
			Assert.True(second.IsUnLock());
			Assert.Equal(0, User.Gold);
			Assert.Equal("0", MenuGame.Label("Button - Golden/Label"));

			// The third hero has no condition; diamonds short lead to the diamond top-up.
			MenuGame.Click("panel_CharacterUpgrade/Button - Return");
			Spin(-50);
			MenuGame.Click("ButtonRoleInfor");
			Assert.False(MenuGame.Shown("roleIntrLabel"));
			User.Diamond = third.GetPriceDiamond() - 1;
			MenuGame.Click("Button - RoleBuy");
			Assert.Equal("钻石不足，是否去购买钻石？", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			// Tab 2 is the diamond top-up.
			Assert.Equal(2, ChargeTab());
			Assert.False(third.IsUnLock());
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AHeroUpgradeShortOfGoldOffersTheTopUpAndTheMaximumShortOfDiamondsToo()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("poor");
			RoleInfo hero = Role(0);
			// Each currency is set one short of its price, so both buttons show the top-up box.
			User.Gold = hero.UpgradePrice - 1;
			User.Diamond = hero.GetMaxCost() - 1;
			MenuGame.Click("ButtonRoleInfor");
			MenuGame.Click("panel_CharacterUpgrade/ButtonUpgrade");
			Assert.Equal("金币不足，是否去购买金币？", MenuGame.Box());
			// Cancel closes the box and stays on the hero screen.
			MenuGame.Click("Button - Cancel");
			Assert.True(MenuGame.Shown("panel_CharacterUpgrade"));
			MenuGame.Click("panel_CharacterUpgrade/ButtonMAX");
			Assert.Equal("钻石不足，是否去购买钻石？", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			Assert.Equal(2, ChargeTab());
			// Neither attempt spent anything or changed the level.
			Assert.Equal(1, hero.Level);
			Assert.Equal(hero.UpgradePrice - 1, User.Gold);
			Assert.Empty(Debug.Exceptions);
		}
	}

	/// <summary>The server's error answers to a diamond upgrade: 100 offers the top-up, 101 takes the server's level and price, 102 locks the hero.</summary>
	[Fact]
	public void TheServersErrorsToADiamondUpgradeAreHandled()
	{
		using (new MenuGame(withServer: false))
		using (Answering server = new Answering())
		{
			MenuGame.LogInOffline("disputed");
			RoleInfo hero = Role(2);   // paid in diamonds (RoleUpgrade)
			// Hero 2 is unlocked locally at level 1, and an UpgradeItem of 2 makes its upgrade go
			// through the server.
			hero.UnLock();
			hero.Level = 1;
			Assert.Equal(2, hero.UpgradeItem);
			User.Diamond = 100;
			ServerURL.instance.Url = "http://127.0.0.1:" + server.Port + "/";
			// A rightward drag from hero 0 wraps to hero 2.
			Spin(50);
			MenuGame.Click("ButtonRoleInfor");

			server.Answer = "{\"result\":\"Failed\",\"error\":100}";
			MenuGame.Click("panel_CharacterUpgrade/ButtonUpgrade");
			Assert.True(MenuGame.Until(() => MenuGame.Box() != null));
			Assert.Equal("钻石不足，是否去购买钻石？", MenuGame.Box());
			Assert.Equal("RoleUpgrade", server.Actions.Last());
			MenuGame.Click("Button - Cancel");
			Assert.Equal(1, hero.Level);

			// Error 101 comes with the server's own level and price, and the screen shows them
			// once the box is confirmed.
			server.Answer = "{\"result\":\"Failed\",\"error\":101,\"level\":5,\"UpgradeItem\":2,\"UpgradePrice\":13}";
			MenuGame.Click("panel_CharacterUpgrade/ButtonUpgrade");
			Assert.True(MenuGame.Until(() => MenuGame.Box() != null));
			Assert.Equal("您的角色信息有误", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			Assert.Equal((5, 13), (hero.Level, hero.UpgradePrice));
			Assert.Equal("LV5", MenuGame.Label("panel_CharacterUpgrade/Item/LabelCurrentLevel"));
			Assert.Equal("13", MenuGame.Label("panel_CharacterUpgrade/ButtonUpgrade/Label"));

			server.Answer = "{\"result\":\"Failed\",\"error\":102}";
			MenuGame.Click("panel_CharacterUpgrade/ButtonUpgrade");
			Assert.True(MenuGame.Until(() => MenuGame.Box() != null));
			Assert.Equal("请先解锁该角色", MenuGame.Box());
			// Error 102 locks the hero again, and confirming returns to the home screen.
			Assert.False(hero.IsUnLock());
			MenuGame.Click("Button - Confirm");
			Assert.True(MenuGame.Shown("panel_Homepage"));
			// No error answer took any diamonds.
			Assert.Equal(100, User.Diamond);
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void AWeaponShortOfMoneyOffersTheTopUpAndALockedOneCannotBeBought()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("window");
			MenuGame.Click("ButtonShop");
			WeaponData rifle = Database.instance.weaponDB.weaponData.First(w => w.id == 1);
			// Item 1 is the gold currency, shown by the "money" sprite.
			Assert.Equal(1, rifle.itemId);
			User.Gold = rifle.price - 1;
			ChooseWeapon(1);
			Assert.Equal(rifle.price.ToString(), MenuGame.Label("Button - Weapon/Label"));
			Assert.Equal("money", MenuGame.Ui("Button - Weapon/Sprite").GetComponent<UISprite>().spriteName);
			MenuGame.Click("Button - Weapon");
			Assert.Equal("金币不足，是否去购买金币？", MenuGame.Box());
			MenuGame.Click("Button - Cancel");
			Assert.Null(User.GetWeapon(1));
			// Enough gold: bought locally at the level the shop showed.
			User.Gold = rifle.price;
			MenuGame.Click("Button - Weapon");
			Assert.Equal(0, User.Gold);
			Assert.NotNull(User.GetWeapon(1));
			Assert.True(MenuGame.Shown("Button - Upgrade"));
			// The pistol's upgrade short of gold, its maximum short of diamonds.
			ChooseWeapon(0);
			MenuGame.Click("Button - Upgrade");
			Assert.Equal("金币不足，是否去购买金币？", MenuGame.Box());
			MenuGame.Click("Button - Cancel");
			User.Diamond = User.GetWeapon(0).GetCostMax() - 1;
			MenuGame.Click("Button - UpgradeMax");
			Assert.Equal("钻石不足，是否去购买钻石？", MenuGame.Box());
			MenuGame.Click("Button - Cancel");
			Assert.Equal(1, User.GetWeapon(0).Level);
			// A locked weapon (Weapon.locked) shows no buy button.
			ChooseWeapon(Database.instance.weaponDB.weaponData.First(w => w.isSell && w.locked).id);
			Assert.False(MenuGame.Shown("Button - Weapon"));
			Assert.True(MenuGame.Shown("panel-WeaponUpgrade/SpriteMask"));
			Assert.Empty(Debug.Exceptions);
		}
	}

	[Fact]
	public void TheLotteryIsRefusedUntilItsTwoMinutesHavePassed()
	{
		using (new MenuGame(withServer: false))
		{
			MenuGame.LogInOffline("eager");
			MenuGame.Click("ButtonShop");
			MenuGame.Click("Button - FreeLottery");
			// The draw time is kept, so the refused second draw can be shown not to move it.
			int drawn = User.LastDrawTime;
			Assert.InRange(User.GetDrawCD(), 119, 120);
			MenuGame.Click("Button - FreeLottery");
			Assert.Equal("抽奖冷却时间未到", MenuGame.Box());
			MenuGame.Click("Button - Confirm");
			Assert.Equal(drawn, User.LastDrawTime);
			User.LastDrawTime -= 121;   // two minutes on
			MenuGame.Click("Button - FreeLottery");
			// No box means the draw went ahead.
			Assert.Null(MenuGame.Box());
			Assert.InRange(User.GetDrawCD(), 119, 120);   // drawn again, the wait starts over
			Assert.Empty(Debug.Exceptions);
		}
	}

	/// <summary>A server that answers every action with the test's answer and notes the actions asked.</summary>
	internal sealed class Answering : IDisposable
	{
		/// <summary>
		/// This serves one request at a time on a background loop.
		/// </summary>
		readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// Locked on write because the loop thread adds to it while the test reads it.
		/// </summary>
		public readonly List<string> Actions = new List<string>();
		/// <summary>
		/// Volatile because the test writes it while the loop thread reads it. By default every
		/// action succeeds.
		/// </summary>
		public volatile string Answer = "{\"result\":\"Succeed\"}";
		/// <summary>Reset: answers wait until it is set again.</summary>
		public readonly System.Threading.ManualResetEventSlim Open = new System.Threading.ManualResetEventSlim(true);
		public readonly int Port;

		public Answering()
		{
			// Binding to port 0 lets the system choose a free port. The port is read and released,
			// and HttpListener then listens on it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			// This runs in the background, so the constructor returns as soon as the listener has
			// started.
			Task.Run(Loop);
		}

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				// GetContextAsync throws once the listener is stopped, and that ends the loop.
				try { ctx = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				// The action is the path with its slashes trimmed, so a request for
				// "/RoleUpgrade/" records "RoleUpgrade".
				lock (Actions) Actions.Add(ctx.Request.Url.AbsolutePath.Trim('/'));
				// This waits up to 10 s while Open is reset. Answer is read after the wait, so the
				// answer that goes out is the one the test has set by then.
				Open.Wait(10000);
				byte[] bytes = Encoding.UTF8.GetBytes(Answer);
				ctx.Response.ContentType = "application/json; charset=utf-8";
				// The length is set before the body is written, and closing the stream sends the
				// response.
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.OutputStream.Close();
			}
		}

		public void Dispose()
		{
			// Open is set first so the loop is not left waiting on it. Catching
			// ObjectDisposedException lets Dispose run twice, once directly and once at the end of
			// the using block.
			Open.Set();
			try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
		}
	}
}
