using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleGame;

/// <summary>The end of an endless run in "ShootLevel_2_1": the revive offer, the results with their reward cards,
/// and the developer tuning panel; with the stand-in server where the game goes to it.</summary>
public class BattleEndTests : IDisposable
{
	readonly GameServer.Server server = new GameServer.Server { Log = null };
	readonly string shippedUrl = ServerURL.instance.Url;

	public BattleEndTests()
	{
		MenuGame.Fresh();
		Scenes.Register();
		server.Start(0);
		MainManager.getInstance(); // ticks the server requests
		Online(false);
	}

	public void Dispose()
	{
		MenuGame.Until(() => false, 200);
		server.Stop();
		ServerURL.instance.Url = shippedUrl;
	}

	/// <summary>The client pointed at the stand-in server, or at a closed port (no network).</summary>
	void Online(bool on) { ServerURL.instance.Url = "http://127.0.0.1:" + (on ? server.Port : 9) + "/"; }

	/// <summary>A killing hit, then frames until the dead panel (or the results) shows.</summary>
	static void Die()
	{
		for (int i = 0; i < 5 && GameScore.hp >= 1f; i++)
		{
			ClearSpawns();
			Engine.Frame();
			Engine.Seconds(Database.instance.systemData.hitInvulTime + 0.1f); // past the window of a hit by the map's enemies
			ClearSpawns();
			Engine.Frame();
			PlayerShoot.instance.SendMessage("OnDamage", 1000f);
		}
		Until(() => ShootManager.instance.gameStatus == ShootStatus.Dead, 120);
	}

	// ---- what the player does ----

	[Fact]
	public void ARevivePaysItsDiamondsThroughTheServerRetriedAfterANetworkErrorAndTheRunGoesOn()
	{
		StartBattle();
		Die();
		Assert.True(MenuGame.Shown("PanelDead"));
		Assert.Equal("x10复活", MenuGame.Label("PanelDead/ButtonRevive/Label"));
		Assert.Equal("本局剩余3次复活机会\n是否复活？", MenuGame.Label("PanelDead/LabelHit"));

		MenuGame.Click("PanelDead/ButtonRevive");
		Assert.True(MenuGame.Until(() => MenuGame.Shown("Panel - Confirm")));
		Assert.Equal("您的网络未连接，无法复活", MenuGame.Label("Panel - Confirm/Label - Confirm"));
		Online(true);
		MenuGame.Click("Panel - Confirm/Button - Confirm"); // 重试
		Assert.True(MenuGame.Until(() => !MenuGame.Shown("PanelDead")));
		Assert.Equal(40, GameDataMng.UserInfo.Diamond);
		Assert.Equal(2, GameDataMng.BattleInfo.ReviveTime);
		Assert.Equal("x20复活", MenuGame.Label("PanelDead/ButtonRevive/Label"));
		Assert.Equal(GameScore.maxHp, GameScore.hp);
		Until(() => Running && PlayerShoot.instance.status == PlayerShoot.PlayerStatus.Running, 300);
		float mileage = GameScore.mileage;
		Engine.Seconds(1f);
		Assert.True(GameScore.mileage > mileage);
		Assert.False(MenuGame.Shown("PanelFinal"));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheEndOfARunPaysTheGoldKeepsTheDistanceCountsTheScoreFlipsOneCardAndReplaysForOneEnergy()
	{
		StartBattle();
		Online(true);
		Engine.Seconds(2f);
		int gold = GameDataMng.UserInfo.Gold, energy = GameDataMng.UserInfo.Energy;
		GameDataMng.UserInfo.Mileages = 100000; // a longer run before: the best distance stays
		Die();
		Until(() => MenuGame.Shown("PanelFinal"), 600); // the dead panel's 3-2-1 runs out
		Assert.True(GameScore.mileage > 0);
		Assert.Equal(100000, GameDataMng.UserInfo.Mileages);
		Assert.Equal(gold + GameScore.totalGolden, GameDataMng.UserInfo.Gold);
		Assert.Equal(GameScore.totalGolden.ToString(), MenuGame.Label("PanelFinal/LabelGolden"));
		Until(() => MenuGame.Label("PanelFinal/Label - Mileage") == GameScore.totalScore.ToString("D6"), 300);

		UserInfo user = GameDataMng.UserInfo;
		int before = user.Gold // reward ids 14, 15, 17 go into bag items 5, 6, 8
			 + user.Diamond + user.Energy + user.GetItemNum(5) + user.GetItemNum(6) + user.GetItemNum(8);
		MenuGame.Click("GiftGroup2/Button");
		Assert.True(MenuGame.Until(() => MenuGame.Shown("PanelFinal/Button - Restart")));
		int won = int.Parse(MenuGame.Label("GiftGroup2/number"));
		Assert.Equal(before + won, user.Gold + user.Diamond + user.Energy + user.GetItemNum(5) + user.GetItemNum(6) + user.GetItemNum(8));
		Assert.True(MenuGame.Shown("PanelFinal/Button - MainMenu"));
		Assert.False(MenuGame.Shown("PanelFinal/Button - GetAll"));

		ShootManager old = ShootManager.instance;
		energy = user.Energy;
		MenuGame.Click("PanelFinal/Button - Restart");
		Assert.Equal(energy - 1, user.Energy);
		Until(() => ShootManager.instance != old && Running, 600);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheTuningPanelSetsTheRunSpeedAndTheWeaponsDamageForThreeSeconds()
	{
		StartBattle();
		float speed = GameDataMng.BattleInfo.Speed;
		Assert.Equal(speed.ToString(), MenuGame.Label("TestFunction/LabelRate"));
		MenuGame.Click("TestFunction/ButtonPlus");
		MenuGame.Click("TestFunction/ButtonPlus");
		Assert.Equal((speed + 2).ToString(), MenuGame.Label("TestFunction/LabelRate"));
		MenuGame.Click("TestFunction/ButtonDo");
		Assert.Equal(speed + 2, GameDataMng.BattleInfo.Speed);
		Engine.Seconds(3.1f);
		Assert.Equal(speed, GameDataMng.BattleInfo.Speed);

		WeaponData weapon = Arsenal.instance.equipedWeapon.weaponData.GetBaseData();
		float damage = weapon.damage;
		Assert.True(NGUIHost.Drag(MenuGame.Ui("Scroll View"), new Vector2(-400, 0))); // two pages on
		Engine.Frame();
		Assert.Equal(damage.ToString(), MenuGame.Label("TestFunction2/LabelRate"));
		MenuGame.Click("TestFunction2/ButtonMinus");
		MenuGame.Click("TestFunction2/ButtonDo");
		Assert.Equal(damage - 1, weapon.damage);
		Engine.Seconds(3.1f);
		Assert.Equal(damage, weapon.damage);
		Assert.Empty(Debug.Exceptions);
	}

	// ---- the rules ----

	[Fact]
	public void TheRevivePriceDoublesAndTheServersNotEnoughDiamondsEndsTheRun()
	{
		BattleInfo info = new BattleInfo();
		Assert.Equal(new[] { 10, 20, 40 }, new[] { 0, 1, 2 }.Select(n => { info.ReviveTime = 3 - n; return info.GetRevivePrice(); }));

		StartBattle();
		Online(true);
		Die();
		NGUIHost.Click(MenuGame.Ui("PanelDead/ButtonRevive"));
		GameDataMng.UserInfo.UseDiamond(45); // spent elsewhere before the request goes out: 5 left
		Assert.True(MenuGame.Until(() => MenuGame.Shown("Panel - Confirm")));
		Assert.Equal("钻石不足", MenuGame.Label("Panel - Confirm/Label - Confirm"));
		Assert.Equal(3, GameDataMng.BattleInfo.ReviveTime);
		MenuGame.Click("Panel - Confirm/Button - Confirm");
		Assert.True(MenuGame.Shown("PanelFinal"));
		Assert.False(MenuGame.Shown("PanelDead"));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheGoldPaidIsTheTotalScoreOverThirtyPlusTheRunsGold()
	{
		StartBattle();
		GameScore.score = 900;
		GameScore.kills = 10;
		GameScore.mileage = 500f;
		GameDataMng.BattleInfo.Gold = 7;
		Assert.Equal(900 + 10 * 23 + 50, GameScore.totalScore);
		int gold = GameDataMng.UserInfo.Gold;
		GSPanelMain.instance.OnFinal();
		Assert.Equal(gold + 1180 / 30 + 7, GameDataMng.UserInfo.Gold);
	}

	[Fact]
	public void OpeningAllCardsCostsTenDiamondsThroughTheServerThenTheMenuButtonLeaves()
	{
		StartBattle();
		Online(true);
		GSPanelMain.instance.OnFinal();
		Engine.Frame();
		UserInfo user = GameDataMng.UserInfo;
		int diamond = user.Diamond;
		MenuGame.Click("PanelFinal/Button - GetAll");
		Assert.True(MenuGame.Until(() => MenuGame.Shown("PanelFinal/Button - MainMenu")));
		Assert.True(user.Diamond >= diamond - 10 && user.Diamond <= diamond - 10 + 5 * 3);
		MenuGame.Click("PanelFinal/Button - MainMenu");
		Until(() => Application.loadedLevelName == "MainMenu", 600);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void OpeningAllCardsTappedTwiceBeforeTheAnswerIsDrawnAndPaidOnce()
	{
		StartBattle();
		Online(true);
		System.IO.StringWriter log = new System.IO.StringWriter();
		server.Log = System.IO.TextWriter.Synchronized(log);
		GSPanelMain.instance.OnFinal();
		Engine.Frame();
		Func<int> draws = () => log.ToString().Split('\n').Count(l => l.StartsWith("GameServer: Draw "));
		MenuGame.Click("PanelFinal/Button - GetAll");
		NGUIHost.Click(MenuGame.Ui("PanelFinal/Button - GetAll"));   // again, before the answer
		Engine.Frame();
		Assert.True(MenuGame.Until(() => MenuGame.Shown("PanelFinal/Button - MainMenu")));
		MenuGame.Until(() => draws() > 1, 1000);
		Assert.Equal(1, draws());
		Assert.Empty(Debug.Exceptions);
	}
}
