using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle scene "ShootLevel_2_1" for the jobs of issue 9 (3-8): vehicles, the hostage, the mail mission, a campaign
/// stage with its goals, success and failure, the bosses and the props; then the rules they rest on.
/// </summary>
public class BattleStageTests
{
	PlayerShoot player;

	public BattleStageTests()
	{
		MenuGame.Fresh();
		Scenes.Register();
	}

	/// <summary>A test user with the tutorial done; the map loaded the way StatePrepare does for the mode (stage > 0:
	/// a campaign stage, StageModeType.Finite), the battle running.</summary>
	void StartBattle(int stage = 0)
	{
		MainManager.getInstance(); // as the menu left it: tables, settings, the server queue it ticks
		GameDataMng.UserInfo = UserInfo.Load("Test");
		GameDataMng.UserInfo.StageMode = stage > 0 ? StageModeType.Finite : StageModeType.Infinite;
		GameRuntimeData.currentHaveMessage = false; // statics of the game that outlive a scene
		GameRuntimeData.currentEncounterBoss = false;
		GameScore.vehicleArmor = 0;
		GameDataMng.UserInfo.AddWeapon(WeaponInfo.Create(0));
		GameDataMng.UserInfo.MainWeapon = 0;
		GuideManager.Share.Reset();
		var finish = typeof(GuideManager).GetMethod("FinishGuide", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		for (var t = GuideManager.GuideType.FirstBattlePrepareFight; t <= GuideManager.GuideType.FirstBattleAmmo; t++)
			if (GuideManager.Share.CheckGuide(t)) finish.Invoke(GuideManager.Share, new object[] { (int)t });
		GameRuntimeData.SetMission("Fight", 1);
		if (stage > 0)
		{
			GameDataMng.UserInfo.StageIdSelected = stage;
			MapManager.Share.SetStageId(stage);
			MapManager.Share.SetStageFinite(true);
			MapManager.Share.SetMapNumber(GameDataMng.GameInfo.StageFiniteConfigs[stage].stageMax);
		}
		else
		{
			MapManager.Share.SetStageFinite(false);
			MapManager.Share.SetMapNumber(39);
		}
		MapManager.Share.LoadMap();
		Engine.LoadScene("ShootLevel_2_1");
		for (int i = 0; i < 300 && !Running; i++) Engine.Frame();
		Assert.True(Running, string.Join("\n", Debug.Exceptions));
		player = PlayerShoot.instance;
		Assert.Empty(Debug.Exceptions);
	}

	static bool Running { get { return ShootManager.instance != null && ShootManager.instance.gameStatus == ShootStatus.Running; } }
	static GameObject Ui(string path) { return Engine.Find(path); }
	static bool Shown(string path) { GameObject go = Engine.Find(path); return go != null && go.activeInHierarchy; }
	static string Label(string path) { return Ui(path).GetComponent<UILabel>().text; }
	static void Until(System.Func<bool> done, int frames, string what = "")
	{
		for (int i = 0; i < frames && !done(); i++) Frame();
		Assert.True(done(), what + string.Join("\n", Debug.Exceptions));
	}
	static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
	static void Seconds(float s) { Frames(Mathf.CeilToInt(s * 60f)); }

	/// <summary>One frame, after which what the map spawned (under its segments' groups) is cleared, so only what a
	/// test places meets the player.</summary>
	static void Frame()
	{
		Engine.Frame();
		foreach (MapScript map in Object.FindObjectsOfType<MapScript>())
			foreach (Transform group in new[] { map.m_barrierGroup, map.m_neutralGroup })
				foreach (Transform t in group) Object.Destroy(t.gameObject);
	}

	/// <summary>Clears every barrier and drop there is.</summary>
	static void ClearSpawns()
	{
		foreach (Barrier b in Object.FindObjectsOfType<Barrier>()) Object.Destroy(b.gameObject);
		foreach (Drop d in Object.FindObjectsOfType<Drop>()) Object.Destroy(d.gameObject);
	}

	/// <summary>A barrier from the Barrier table placed the way MapScript places one.</summary>
	static Barrier SpawnBarrier(string id, Vector3 position)
	{
		BarrierData data = Database.instance.barrierDB.getBarrierData(id);
		GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(data.prefab), position, Quaternion.identity);
		Barrier b = go.GetComponent<Barrier>();
		b.barrierData = data;
		return b;
	}

	/// <summary>A drop from the Drop table placed the way MapScript places one, `distance` ahead on the track.</summary>
	Drop SpawnDrop(string id, float distance)
	{
		DropData data = Database.instance.dropDB.getDropData(id);
		GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(data.prefab), Ahead(distance), player.transform.rotation);
		Drop d = go.GetComponent<Drop>();
		d.dropData = data;
		d.bezierLength = MapLoop.instance.curMapLength + distance;
		return d;
	}

	Vector3 Ahead(float distance) { return player.transform.position + player.transform.forward * distance; }

	// ---- the jobs, through the battle scene ----

	static bool Riding { get { return Shown("SliderVehicleHp") && MapLoop.instance.speedMultiple > 1f; } }

	static int FreeFlag(bool motor) { return motor ? GameDataMng.UserInfo.freeMotorFlag : GameDataMng.UserInfo.freeFlyingFlag; }

	[Theory]
	[InlineData("DP_Motor")]
	[InlineData("DP_Wing")]
	public void AVehicleIsFreeTheFirstTimeItsGunFiresAndItsArmourTakesHitsAndDrainsUntilThePlayerGetsOff(string drop)
	{
		StartBattle(1); // a campaign stage: no shield charge from the endless run's start

		ClearSpawns();
		bool motor = drop == "DP_Motor";
		DropData data = Database.instance.dropDB.getDropData(drop);
		GameDataMng.UserInfo.freeMotorFlag = GameDataMng.UserInfo.freeFlyingFlag = 0;
		SpawnDrop(drop, 70);
		Until(() => FreeFlag(motor) == 1, 600, "the offer ");
		Assert.False(Shown("PanelVehicle")); // the first ride is given at once
		Until(() => Riding, 600, "mounted ");
		Assert.Equal(data.buff, MapLoop.instance.speedMultiple);
		Assert.Equal(data.duration, GameScore.vehicleArmor, 0);

		// its gun (the motorbike's VehicleGun, the wing's WingLaserGun) fires at an enemy on its aim
		Weapon gun = motor ? (Weapon)player.GetComponentInChildren<VehicleGun>() : player.GetComponentInChildren<WingLaserGun>();
		Assert.NotNull(gun);
		Seconds(0.5f);
		ClearSpawns();
		Barrier soldier = SpawnBarrier("BR_Soldier", Ahead(30));
		Health health = soldier.GetComponent<Health>();
		NGUIHost.Press(Ui("ButtonFire"));
		for (int i = 0; i < 60 && health != null && health.HealthValue >= 30; i++) { PutOnAim(gun, soldier, 4f); Frame(); }
		NGUIHost.Release(Ui("ButtonFire"));
		Assert.True(health == null || health.HealthValue < 30);

		// a hit is taken by the armour, not by hp; the armour drains; at 0 the player gets off
		float hp = GameScore.hp, armour = GameScore.vehicleArmor;
		player.SendMessage("OnDamage", 10f);
		Assert.Equal(hp, GameScore.hp);
		Assert.Equal(armour - 9f, GameScore.vehicleArmor, 1);
		Seconds(1f);
		Assert.Equal(armour - 9f - data.dehp, GameScore.vehicleArmor, 0);
		GameScore.vehicleArmor = 1f;
		Until(() => !Shown("SliderVehicleHp") && MapLoop.instance.speedMultiple == 1f, 120, "off ");
		Until(() => gun == null && player.status == PlayerShoot.PlayerStatus.Running, 300, "back on foot ");
		Assert.Same(Arsenal.instance.equipedWeapon, player.GetComponentsInChildren<Weapon>().First(w => !w.isOffHand));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AHostageIsFreedByShootingHerCageAndTheDropInHerHandIsTakenOnTheRun()
	{
		StartBattle(4); // 解救1名人质 is a goal of stage 4
		ClearSpawns();
		Barrier hostage = SpawnBarrier("BR_Hostage", Ahead(40));
		Frames(2);
		Assert.True(Shown("SliderEnergy")); // her distance bar
		Weapon gun = player.GetComponentsInChildren<Weapon>().First(w => !w.isOffHand);
		NGUIHost.Press(Ui("ButtonFire"));
		for (int i = 0; i < 120 && !Shown("Broken"); i++) { PutOnAim(gun, hostage, 6f); Frame(); }
		NGUIHost.Release(Ui("ButtonFire"));
		Assert.True(Shown("Broken"));
		Assert.False(Shown("Help"));
		Assert.Equal(0, GameScore.kills); // not a kill
		Assert.Equal(new[] { 0, 0, 1 }, MissionManager.Share.GetMissionNumber()); // Distance, Enemy, Hostage
		hostage.transform.position = Ahead(8) - Vector3.up * Ahead(8).y;
		Until(() => GenericHelper.FindChildByName(hostage.gameObject, "Hand", true).transform.childCount == 1, 30, "the drop in her hand ");
		Seconds(0.15f);
		Assert.False(Shown("Cage"));
		Assert.False(Shown("SliderEnergy"));
		Until(() => hostage == null, 120, "taken ");
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AMailGivesARandomMissionWhoseKillsCountAndWhoseGoldIsPaidOnCompletionOrWhichIsClosed()
	{
		StartBattle();
		ClearSpawns();
		SpawnDrop("DP_Mail", 5);
		Until(() => Shown("PanelMission"), 60, "the mission ");
		MissionInfo mission = GameDataMng.BattleInfo.CurrentMission;
		Assert.Contains(mission.ID, new[] { 101, 102, 103, 104 }); // the scene's MapLoop.mapNumber is 0: any but the last
		Assert.Equal(mission.GetDesc(), Label("PanelMission/Mission/MissionName"));
		Assert.Equal("0/" + mission.GetTarget(), Label("PanelMission/Mission/MissionNumber"));
		NGUIHost.Click(Ui("PanelMission/Mission/ButtonClose"));
		Frame();
		Assert.False(Shown("PanelMission"));
		Assert.False(GameDataMng.BattleInfo.HasMission());

		SpawnDrop("DP_Mail", 5);
		Until(() => Shown("PanelMission"), 60, "the second mission ");
		mission = GameDataMng.BattleInfo.CurrentMission;
		string enemy = mission.GetCondition() == "MovedSoldier" ? "BR_FreeSoldier" : "BR_" + mission.GetCondition();
		int gold = GameDataMng.UserInfo.Gold;
		for (int k = 1; k <= mission.GetTarget(); k++)
		{
			Barrier b = SpawnBarrier(enemy, Ahead(20));
			Frames(2);
			b.GetComponent<Health>().OnDamage(1000f, false);
			Frame();
			if (k < mission.GetTarget()) Assert.Equal(k + "/" + mission.GetTarget(), Label("PanelMission/Mission/MissionNumber"));
		}
		Assert.Equal(gold + mission.GetRewardNum(), GameDataMng.UserInfo.Gold);
		Until(() => Shown("PanelMission/MissionFinish"), 180, "the finish ");
		Assert.Equal(mission.GetRewardNum().ToString(), Label("PanelMission/MissionFinish/Spritereward/Label"));
		Until(() => !Shown("PanelMission"), 300, "closed ");
		Assert.False(GameDataMng.BattleInfo.HasMission());
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>Frames with short sleeps while a server answer may be on its way.</summary>
	static bool Answered(System.Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < 5000) { Frame(); System.Threading.Thread.Sleep(2); }
		return done();
	}

	void KillEnemies(int n)
	{
		for (int k = 0; k < n; k++)
		{
			Barrier b = SpawnBarrier("BR_Soldier", Ahead(20));
			Frames(2);
			b.GetComponent<Health>().OnDamage(1000f, false);
			Frame();
		}
	}

	[Fact]
	public void ACampaignStageCountsItsGoalsEndsAtTheTerminalAndPaysTheFirstClearRewardStarsAndACard()
	{
		var server = new GameServer.Server { Log = null };
		server.Start(0);
		string shipped = ServerURL.instance.Url;
		try
		{
			StartBattle(1); // goals: 到达终点 (Distance, required), 消灭10个敌人 (Enemy: stars at 5/10/15)
			ServerURL.instance.Url = "http://127.0.0.1:" + server.Port + "/";
			ClearSpawns();
			Assert.True(Shown("StageMission/Toggle2"));
			Assert.False(Shown("StageMission/Toggle3"));
			KillEnemies(4);
			Assert.Equal("消灭10个敌人(4/10)", Label("StageMission/Toggle2/Label"));
			KillEnemies(6);
			Assert.Equal("消灭10个敌人(10/10)", Label("StageMission/Toggle2/Label"));
			Assert.True(Ui("StageMission/Toggle2").GetComponent<UIToggle>().value);

			int gold = GameDataMng.UserInfo.Gold, diamond = GameDataMng.UserInfo.Diamond;
			SpawnDrop("DP_Terminal", 5);
			Until(() => Shown("Panel - Success"), 120, "success ");
			Assert.Equal(new[] { 1, 10 }, MissionManager.Share.GetMissionNumber());
			Assert.True(Answered(() => Shown("Panel - Success/SpriteFirstReward")), "the first-clear reward");
			Assert.Equal(gold + 400, GameDataMng.UserInfo.Gold); // StageFinite 1: 1:400|2:5
			Assert.Equal(diamond + 5, GameDataMng.UserInfo.Diamond);
			Assert.Equal("×400", Label("Panel - Success/SpriteFirstReward/FirstReGold"));
			Assert.True(GameDataMng.UserInfo.IsStageFirstRewarded(1));
			Assert.True(Shown("Panel - Success/TwoStars")); // 10 kills: two stars
			Assert.Equal(2, GameDataMng.UserInfo.GetStageMissionInfo(1).star);

			NGUIHost.Click(Ui("Panel - Success/GiftGroup2/Button"));
			Assert.True(Answered(() => Shown("Panel - Success/GiftGroup2/effect")), "the card");
			Assert.False(Shown("Panel - Success/GiftGroup1/effect"));
			Assert.NotEqual("", Label("Panel - Success/GiftGroup2/number"));
			Assert.Empty(Debug.Exceptions);
		}
		finally
		{
			ServerURL.instance.Url = shipped;
			server.Stop();
		}
	}

	[Fact]
	public void ABossStageFailsWhenItsTimeIsUpAndARestartCostsItsEnergy()
	{
		StartBattle(5); // 击败Boss within 180 s
		ClearSpawns();
		GameScore.GameTime = 179.9f; // the run's clock, as MapLoop counts it, near the limit
		Until(() => Shown("Panel - Failure"), 30, "failure ");
		Assert.Equal(0f, MapLoop.instance.speedMultiple); // the run stops
		Frame();
		int energy = GameDataMng.UserInfo.Energy;
		ShootManager before = ShootManager.instance;
		NGUIHost.Click(Ui("Panel - Failure/Button - Restart"));
		Assert.Equal(energy - (UIStageMission.isBossStage ? 5 : 1), GameDataMng.UserInfo.Energy);
		Until(() => ShootManager.instance != before && Running, 900, "the stage again ");
		Assert.False(Shown("Panel - Failure"));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void DyingInACampaignStageShowsTheFailurePanelWhoseMenuButtonLeavesTheBattle()
	{
		StartBattle(1);
		ClearSpawns();
		GameScore.hp = 1f;
		player.SendMessage("OnDamage", 50f);
		Until(() => Shown("Panel - Failure"), 120, "failure ");
		Assert.False(Shown("PanelDead")); // no revive in a stage
		Frame();
		NGUIHost.Click(Ui("Panel - Failure/Button - MainMenu"));
		Until(() => Application.loadedLevelName == "MainMenu", 600, "the menu ");
		Assert.Empty(Debug.Exceptions);
	}

	// ---- the rules ----

	[Fact]
	public void AfterTheFreeRideAMotorbikeCostsTwentyDiamondsHeldBackTillTheServerAndUnboughtItGoesAfterFiveSeconds()
	{
		StartBattle(1);
		ClearSpawns();
		GameDataMng.UserInfo.freeMotorFlag = 1;
		GameDataMng.UserInfo.UseDiamond(GameDataMng.UserInfo.Diamond - 49); // 49
		SpawnDrop("DP_Motor", 65);
		Until(() => Shown("PanelVehicle"), 600, "the offer ");
		Frame();
		Assert.Equal("20", Label("PanelVehicle/ButtonBuy/LabelNumber"));
		NGUIHost.Click(Ui("PanelVehicle/ButtonBuy"));
		Frame();
		Assert.Equal(20, GameDataMng.UserInfo.DiamondDelay);
		Assert.Equal(29, GameDataMng.UserInfo.Diamond); // held back until the next server answer settles it
		Until(() => Riding, 600, "mounted ");
		GameScore.vehicleArmor = 0f;
		Until(() => player.GetComponentInChildren<VehicleGun>() == null && player.status == PlayerShoot.PlayerStatus.Running, 300, "off ");

		GameDataMng.UserInfo.UseDiamond(10); // 19: too few
		Drop unbought = SpawnDrop("DP_Motor", 65);
		Until(() => Shown("PanelVehicle"), 600, "the second offer ");
		Frame();
		Assert.False(Ui("PanelVehicle/ButtonBuy").GetComponent<UIButton>().isEnabled);
		Seconds(5.1f);
		Assert.False(Shown("PanelVehicle"));
		Assert.True(unbought == null);
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>Moves a barrier so that its body sits on the line from the gun to the reticle's aim point, `distance` from the gun.</summary>
	static void PutOnAim(Weapon gun, Barrier b, float distance)
	{
		Transform sight = GSModuleScore.instance.frontSightParent.transform;
		Ray r = Camera.main.ScreenPointToRay(UICamera.mainCamera.WorldToScreenPoint(sight.position));
		Vector3 from = gun.transform.position, to = r.origin + r.direction * gun.weaponData.GetBaseData().range;
		Vector3 spot = from + (to - from).normalized * distance;
		Transform t = GenericHelper.FindChildByName(b.gameObject, "BodyBox", true).transform;
		b.transform.position += spot - t.position;
	}
}
