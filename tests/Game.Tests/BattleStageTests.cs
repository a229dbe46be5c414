/*
 * Checks the battle scene through BattleGame's helpers: vehicles, the hostage, the mail mission, a
 * campaign stage's goals and rewards, boss-stage failure, death, and the boarding and buying
 * rules. The constructor resets the menu state and registers the scenes. A test then starts a
 * battle with StartBattle, clears what the map spawned, places drops or barriers ahead of the
 * player, and runs quiet frames until a panel, label or GameDataMng value reaches the expected
 * state. The reward test runs a local GameServer, points ServerURL at it, and puts the shipped URL
 * back in a finally block.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleGame;

/// <summary>
/// The battle scene "ShootLevel_2_1" with vehicles, the hostage, the mail mission, a campaign
/// stage with its goals, success and failure, the bosses and the props; then the rules they rest on.
/// </summary>
public class BattleStageTests
{
	/// <summary>
	/// Read from PlayerShoot.instance on each access rather than cached, because every StartBattle
	/// loads a new scene with its own player.
	/// </summary>
	static PlayerShoot player { get { return PlayerShoot.instance; } }

	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test.
	/// </summary>
	public BattleStageTests()
	{
		MenuGame.Fresh();
		Scenes.Register();
	}

	/// <summary>A drop from the Drop table placed the way MapScript places one, `distance` ahead on the track.</summary>
	static Drop SpawnDrop(string id, float distance)
	{
		// Uses the player's rotation so the drop faces along the track, like one the map places.
		Drop d = BattleGame.SpawnDrop(id, Ahead(distance), player.transform.rotation);
		// The drop's length along the track is the player's current length plus the distance. For
		// example, curMapLength 120 and distance 70 give 190.
		d.bezierLength = MapLoop.instance.curMapLength + distance;
		return d;
	}

	// ---- what the player does, through the battle scene ----

	static bool Riding { get { return MenuGame.Shown("SliderVehicleHp") && MapLoop.instance.speedMultiple > 1f; } }

	/// <summary>
	/// A flag of 0 means the free ride for that vehicle is still owed, so boarding mounts at once
	/// without the offer panel. A flag of 1 means it is used, so boarding opens the offer panel.
	/// </summary>
	static int FreeFlag(bool motor) { return motor ? GameDataMng.UserInfo.freeMotorFlag : GameDataMng.UserInfo.freeFlyingFlag; }

	/// <summary>
	/// Runs once for each vehicle drop.
	/// </summary>
	[Theory]
	[InlineData("DP_Motor")]
	[InlineData("DP_Wing")]
	public void AVehicleIsFreeTheFirstTimeItsGunFiresAndItsArmourTakesHitsAndDrainsUntilThePlayerGetsOff(string drop)
	{
		StartBattle(1); // a campaign stage: no shield charge from the endless run's start

		// Removes every barrier and drop already in the scene, so only the drop placed next
		// reaches the player.
		ClearSpawns();
		bool motor = drop == "DP_Motor";
		DropData data = Database.instance.dropDB.getDropData(drop);
		// Both flags are zeroed so that either vehicle's boarding counts as its free first ride.
		GameDataMng.UserInfo.freeMotorFlag = GameDataMng.UserInfo.freeFlyingFlag = 0;
		SpawnDrop(drop, 70);
		// 600 quiet frames is 10 s at the 60 frames per second QuietSeconds assumes. The flag
		// turning to 1 marks the free ride as taken.
		QuietUntil(() => FreeFlag(motor) == 1, 600, "the offer ");
		Assert.False(MenuGame.Shown("PanelVehicle")); // the first ride is given at once
		QuietUntil(() => Riding, 600, "mounted ");
		// Mounting sets the track speed multiple to the drop's buff and the armour to its
		// duration, compared to 0 decimals.
		Assert.Equal(data.buff, MapLoop.instance.speedMultiple);
		Assert.Equal(data.duration, GameScore.vehicleArmor, 0);

		// its gun (the motorbike's VehicleGun, the wing's WingLaserGun) fires at an enemy on its aim
		Weapon gun = motor ? (Weapon)player.GetComponentInChildren<VehicleGun>() : player.GetComponentInChildren<WingLaserGun>();
		Assert.NotNull(gun);
		// Only the motorbike has an engine sound, found by its clip name. For the wing, engine
		// stays null, and the asserts below skip it through !motor.
		AudioSource engine = motor ? player.GetComponentInChildren<Motor>().GetComponents<AudioSource>().Single(a => a.clip != null && a.clip.name == "Motorcycle_Run") : null;
		Assert.True(!motor || engine.isPlaying); // the motorbike's engine, from its start
		// Half a second of riding passes first, and anything spawned meanwhile is cleared before
		// the soldier is placed 30 ahead.
		QuietSeconds(0.5f);
		ClearSpawns();
		Barrier soldier = SpawnBarrier("BR_Soldier", Ahead(30));
		Health health = soldier.GetComponent<Health>();
		NGUIHost.Press(MenuGame.Ui("ButtonFire"));
		// Fire stays held. Each frame the soldier is moved so its BodyBox sits 4 units along the
		// vehicle gun's aim line. This stops after 60 frames, or once health drops below 30 or is
		// destroyed; a destroyed component compares equal to null.
		for (int i = 0; i < 60 && health != null && health.HealthValue >= 30; i++) { PutOnAim(gun, soldier, "BodyBox", 4f); QuietFrame(); }
		NGUIHost.Release(MenuGame.Ui("ButtonFire"));
		Assert.True(health == null || health.HealthValue < 30);

		// a hit is taken by the armour, not by hp; the armour drains; at 0 the player gets off
		float hp = GameScore.hp, armour = GameScore.vehicleArmor;
		// 10 damage leaves hp untouched and lowers the armour by 9, checked to 1 decimal.
		player.SendMessage("OnDamage", 10f);
		Assert.Equal(hp, GameScore.hp);
		Assert.Equal(armour - 9f, GameScore.vehicleArmor, 1);
		QuietSeconds(1f);
		// One second later the armour has also lost data.dehp. If armour was 20 and dehp is 2, it
		// reads 20 - 9 - 2 = 9.
		Assert.Equal(armour - 9f - data.dehp, GameScore.vehicleArmor, 0);
		player.SendMessage("OnSkill", SkillDB.SkillEnum.Skill_SuperShield); // outlasting the ride
		// With 1 armour left, the drain empties it and ends the ride within the 120 frames allowed
		// below.
		GameScore.vehicleArmor = 1f;
		QuietUntil(() => !MenuGame.Shown("SliderVehicleHp") && MapLoop.instance.speedMultiple == 1f, 120, "off ");
		Assert.True(!motor || !engine.isPlaying); // silent from the ride's end
		// The vehicle gun counts as null once destroyed, so this waits for it to go and for the
		// player to be back to Running.
		QuietUntil(() => gun == null && player.status == PlayerShoot.PlayerStatus.Running, 300, "back on foot ");
		// The gun in hand is the arsenal's equipped weapon again.
		Assert.Same(Arsenal.instance.equipedWeapon, player.GetComponentsInChildren<Weapon>().First(w => !w.isOffHand));
		Assert.True(MenuGame.Shown("ButtonGuard") && player.Invulnerable);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ADashTakenWhileBoardingLetsTheRideStartWithItsGun()
	{
		StartBattle(1);
		ClearSpawns();
		GameDataMng.UserInfo.freeMotorFlag = 0;
		SpawnDrop("DP_Motor", 70);
		// Waits for either boarding status, so the dash below is taken mid-boarding.
		QuietUntil(() => player.status == PlayerShoot.PlayerStatus.Vehicle || player.status == PlayerShoot.PlayerStatus.VehicleStart, 600, "boarding ");
		player.SendMessage("OnSkill", SkillDB.SkillEnum.Skill_Charge);
		Assert.True(player.d_isCharging);
		QuietUntil(() => Riding && player.status == PlayerShoot.PlayerStatus.Running, 600, "riding ");
		Assert.NotNull(player.GetComponentInChildren<VehicleGun>());
		// The bike stays parented to the player after the dash.
		Assert.Same(player.GetComponentInChildren<Motor>().transform.parent, player.transform);
		Assert.Contains(GSModuleScore.instance.frontSightParent.GetComponentsInChildren<FrontSight>(), f => f.name.StartsWith("FrontSight300")); // the bike's gun is loaded
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AHostageIsFreedByShootingHerCageAndTheDropInHerHandIsTakenOnTheRun()
	{
		StartBattle(4); // 解救1名人质 is a goal of stage 4
		ClearSpawns();
		Barrier hostage = SpawnBarrier("BR_Hostage", Ahead(40));
		QuietFrames(2);
		Assert.True(MenuGame.Shown("SliderEnergy")); // her distance bar
		Weapon gun = player.GetComponentsInChildren<Weapon>().First(w => !w.isOffHand);
		NGUIHost.Press(MenuGame.Ui("ButtonFire"));
		// Fire is held and the hostage's BodyBox is kept 6 units along the aim line until "Broken"
		// shows, for at most 120 frames.
		for (int i = 0; i < 120 && !MenuGame.Shown("Broken"); i++) { PutOnAim(gun, hostage, "BodyBox", 6f); QuietFrame(); }
		NGUIHost.Release(MenuGame.Ui("ButtonFire"));
		Assert.True(MenuGame.Shown("Broken"));
		Assert.False(MenuGame.Shown("Help"));
		Assert.Equal(0, GameScore.kills); // not a kill
		Assert.Equal(new[] { 0, 0, 1 }, MissionManager.Share.GetMissionNumber()); // Distance, Enemy, Hostage
		// Moves her 8 ahead and down to y = 0. Ahead(8) minus Vector3.up times its own y removes
		// the height.
		hostage.transform.position = Ahead(8) - Vector3.up * Ahead(8).y;
		// She takes a drop into her Hand child once the player is near.
		QuietUntil(() => GenericHelper.FindChildByName(hostage.gameObject, "Hand", true).transform.childCount == 1, 30, "the drop in her hand ");
		QuietSeconds(0.15f);
		Assert.False(MenuGame.Shown("Cage"));
		Assert.False(MenuGame.Shown("SliderEnergy"));
		// Destroyed objects compare equal to null, so this waits until the player has taken her.
		QuietUntil(() => hostage == null, 120, "taken ");
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AMailGivesARandomMissionWhoseKillsCountAndWhoseGoldIsPaidOnCompletionOrWhichIsClosed()
	{
		// No stage number, so this is the endless run.
		StartBattle();
		ClearSpawns();
		SpawnDrop("DP_Mail", 5);
		QuietUntil(() => MenuGame.Shown("PanelMission"), 60, "the mission ");
		MissionInfo mission = GameDataMng.BattleInfo.CurrentMission;
		Assert.Contains(mission.ID, new[] { 101, 102, 103, 104 }); // early in the scene's run of MapLoop.mapNumber 39 maps: one of the first three missions
		Assert.Equal(mission.GetDesc(), MenuGame.Label("PanelMission/Mission/MissionName"));
		Assert.Equal("0/" + mission.GetTarget(), MenuGame.Label("PanelMission/Mission/MissionNumber"));
		// Closing the panel drops the mission entirely.
		NGUIHost.Click(MenuGame.Ui("PanelMission/Mission/ButtonClose"));
		QuietFrame();
		Assert.False(MenuGame.Shown("PanelMission"));
		Assert.False(GameDataMng.BattleInfo.HasMission());

		SpawnDrop("DP_Mail", 5);
		QuietUntil(() => MenuGame.Shown("PanelMission"), 60, "the second mission ");
		mission = GameDataMng.BattleInfo.CurrentMission;
		// The condition becomes a barrier id: "MovedSoldier" maps to BR_FreeSoldier, and any other
		// value gets a BR_ prefix.
		string enemy = mission.GetCondition() == "MovedSoldier" ? "BR_FreeSoldier" : "BR_" + mission.GetCondition();
		int gold = GameDataMng.UserInfo.Gold;
		for (int k = 1; k <= mission.GetTarget(); k++)
		{
			Barrier b = SpawnBarrier(enemy, Ahead(20));
			QuietFrames(2);
			// 1000 damage kills the soldier outright.
			b.GetComponent<Health>().OnDamage(1000f, false);
			QuietFrame();
			// The last kill completes the mission, so the running count "k/target" is checked only
			// before it.
			if (k < mission.GetTarget()) Assert.Equal(k + "/" + mission.GetTarget(), MenuGame.Label("PanelMission/Mission/MissionNumber"));
		}
		// The reward gold is credited as the mission completes, before the finish panel is
		// awaited.
		Assert.Equal(gold + mission.GetRewardNum(), GameDataMng.UserInfo.Gold);
		QuietUntil(() => MenuGame.Shown("PanelMission/MissionFinish"), 180, "the finish ");
		Assert.Equal(mission.GetRewardNum().ToString(), MenuGame.Label("PanelMission/MissionFinish/Spritereward/Label"));
		QuietUntil(() => !MenuGame.Shown("PanelMission"), 300, "closed ");
		Assert.False(GameDataMng.BattleInfo.HasMission());
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>Frames with short sleeps while a server answer may be on its way.</summary>
	static bool Answered(System.Func<bool> done)
	{
		// Uses wall-clock time, at most 5 s, rather than a frame count. The 2 ms sleeps give the
		// server time to answer between frames.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < 5000) { QuietFrame(); System.Threading.Thread.Sleep(2); }
		// Checks once more after the loop, so the result also covers the last frame.
		return done();
	}

	/// <summary>
	/// Each soldier is placed 20 ahead and given two frames to settle. It then takes 1000 damage,
	/// with one more frame for the kill to count.
	/// </summary>
	void KillEnemies(int n)
	{
		for (int k = 0; k < n; k++)
		{
			Barrier b = SpawnBarrier("BR_Soldier", Ahead(20));
			QuietFrames(2);
			b.GetComponent<Health>().OnDamage(1000f, false);
			QuietFrame();
		}
	}

	[Fact]
	public void ACampaignStageCountsItsGoalsEndsAtTheTerminalAndPaysItsGoldTheFirstClearRewardStarsAndACard()
	{
		// The URL below is built from server.Port after the start, not from the argument.
		var server = new GameServer.Server { Log = null };
		server.Start(0);
		// Saved so the finally block can restore it whatever the test does.
		string shipped = ServerURL.instance.Url;
		try
		{
			StartBattle(1); // goals: 到达终点 (Distance, required), 消灭10个敌人 (Enemy: stars at 5/10/15)
			// Set after StartBattle, so the stage loads with the shipped URL and only later
			// requests reach the local server.
			ServerURL.instance.Url = "http://127.0.0.1:" + server.Port + "/";
			ClearSpawns();
			// Stage 1 has two goals, so a second toggle shows and a third does not.
			Assert.True(MenuGame.Shown("StageMission/Toggle2"));
			Assert.False(MenuGame.Shown("StageMission/Toggle3"));
			KillEnemies(4);
			Assert.Equal("消灭10个敌人(4/10)", MenuGame.Label("StageMission/Toggle2/Label"));
			KillEnemies(6);
			Assert.Equal("消灭10个敌人(10/10)", MenuGame.Label("StageMission/Toggle2/Label"));
			Assert.True(MenuGame.Ui("StageMission/Toggle2").GetComponent<UIToggle>().value);

			int gold = GameDataMng.UserInfo.Gold, diamond = GameDataMng.UserInfo.Diamond;
			SpawnDrop("DP_Terminal", 5);
			QuietUntil(() => MenuGame.Shown("Panel - Success"), 120, "success ");
			// Goal counts in order: the terminal reached (1) and the kills (10).
			Assert.Equal(new[] { 1, 10 }, MissionManager.Share.GetMissionNumber());
			Assert.True(Answered(() => MenuGame.Shown("Panel - Success/SpriteFirstReward")), "the first-clear reward");
			int golden = int.Parse(MenuGame.Label("Panel - Success/Golden/Label")); // the run's gold, paid with the reward
			Assert.True(golden > 0);
			// For example, 1000 gold before and 35 from the run give 1000 + 35 + 400 = 1435.
			Assert.Equal(gold + golden + 400, GameDataMng.UserInfo.Gold); // StageFinite 1: 1:400|2:5
			Assert.Equal(diamond + 5, GameDataMng.UserInfo.Diamond);
			Assert.Equal("×400", MenuGame.Label("Panel - Success/SpriteFirstReward/FirstReGold"));
			Assert.True(GameDataMng.UserInfo.IsStageFirstRewarded(1));
			Assert.True(MenuGame.Shown("Panel - Success/TwoStars")); // 10 kills: two stars
			Assert.Equal(2, GameDataMng.UserInfo.GetStageMissionInfo(1).star);

			// too few diamonds to open all three: the server says so and one card may still be picked
			GameDataMng.UserInfo.UseDiamond(GameDataMng.UserInfo.Diamond);
			// Confirm asks the server to open all three cards, and its answer is the shortage box
			// below.
			NGUIHost.Click(MenuGame.Ui("Panel - Success/ButtonConfirm"));
			Assert.True(Answered(() => MenuGame.Box() == "您的钻石不足，请选择一个宝箱抽奖"), "the shortage box");
			// Dismissing the box leaves the cards open for a single pick.
			MenuGame.Click("Panel - Confirm/Button - Confirm");
			NGUIHost.Click(MenuGame.Ui("Panel - Success/GiftGroup2/Button"));
			Assert.True(Answered(() => MenuGame.Shown("Panel - Success/GiftGroup2/effect")), "the card");
			Assert.False(MenuGame.Shown("Panel - Success/GiftGroup1/effect"));
			Assert.NotEqual("", MenuGame.Label("Panel - Success/GiftGroup2/number"));
			Assert.Empty(Debug.Exceptions);
		}
		finally
		{
			// Restored before stopping the server, so later tests use the shipped URL.
			ServerURL.instance.Url = shipped;
			server.Stop();
		}
	}

	[Fact]
	public void ABossStagePlayedWithoutFiringCarriesTheBossAlongAndEndsInFailureAtItsTimeLimit()
	{
		StartBattle(5); // Map_Town, Map_Desert, Map_Boss: no End segment to finish it
		// Nor riding or dashing: the end of a ride or a dash clears the screen, bosses too.
		Until(() =>
		{
			// Refilling hp every frame keeps the player from dying, so only the time limit can end
			// the run.
			GameScore.hp = GameScore.maxHp;
			foreach (Drop d in Object.FindObjectsOfType<Drop>()) if (d is Vehicle || d.dropData.name == "DP_SK_Charge") Object.Destroy(d.gameObject);
			return MenuGame.Shown("Panel - Failure") || MenuGame.Shown("Panel - Success");
		}, 12000, "the end ");
		Assert.True(MenuGame.Shown("Panel - Failure"));
		Assert.True(GameScore.GameTime >= 180f); // 击败Boss within 180 s
		// Some boss other than the cavalry is still alive when the run fails.
		Assert.Contains(Object.FindObjectsOfType<BossBase>(), b => b.name != "BossCavalry(Clone)" && b.Hp > 0f);
		Assert.False(GameDataMng.UserInfo.IsStageFirstRewarded(5));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ABossStageFailsWhenItsTimeIsUpAndARestartCostsItsEnergy()
	{
		StartBattle(5); // 击败Boss within 180 s
		ClearSpawns();
		// Setting GameTime 0.1 s short of the limit lets the check fire within the 30 frames
		// allowed.
		GameScore.GameTime = 179.9f; // the run's clock, as MapLoop counts it, near the limit
		QuietUntil(() => MenuGame.Shown("Panel - Failure"), 30, "failure ");
		Assert.Equal(0f, MapLoop.instance.speedMultiple); // the run stops
		QuietFrame();
		int energy = GameDataMng.UserInfo.Energy;
		ShootManager before = ShootManager.instance;
		NGUIHost.Click(MenuGame.Ui("Panel - Failure/Button - Restart"));
		// A restart costs 5 energy on a boss stage and 1 otherwise, read from
		// UIStageMission.isBossStage.
		Assert.Equal(energy - (UIStageMission.isBossStage ? 5 : 1), GameDataMng.UserInfo.Energy);
		// A restart reloads the scene, so this waits for a different ShootManager instance that is
		// running.
		QuietUntil(() => ShootManager.instance != before && Running, 900, "the stage again ");
		Assert.False(MenuGame.Shown("Panel - Failure"));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void DyingInACampaignStageShowsTheFailurePanelWhoseMenuButtonLeavesTheBattle()
	{
		StartBattle(1);
		ClearSpawns();
		GameScore.hp = 1f;
		// At 1 hp, 50 damage is enough to kill.
		player.SendMessage("OnDamage", 50f);
		QuietUntil(() => MenuGame.Shown("Panel - Failure"), 120, "failure ");
		Assert.False(MenuGame.Shown("PanelDead")); // no revive in a stage
		QuietFrame();
		NGUIHost.Click(MenuGame.Ui("Panel - Failure/Button - MainMenu"));
		// The failure panel's menu button loads the "MainMenu" level.
		QuietUntil(() => Application.loadedLevelName == "MainMenu", 600, "the menu ");
		Assert.Empty(Debug.Exceptions);
	}

	// ---- the rules ----

	[Fact]
	public void ABoardingBoxOpensNoOfferForAnEnemyOrAnEnemyBulletOnlyForThePlayer()
	{
		StartBattle(1);
		ClearSpawns();
		// The free ride is marked as used, so the player's boarding opens the offer panel.
		GameDataMng.UserInfo.freeMotorFlag = 1;
		Drop motor = SpawnDrop("DP_Motor", 75);
		QuietFrame();
		Vector3 box = GenericHelper.FindChildByName(motor.gameObject, "VehicleBox", true).transform.position;
		SpawnBarrier("BR_Soldier", box); // its body and attack boxes in the boarding box
		// An enemy bullet is placed one unit above the boarding box.
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/Bullet/EnemyBullet"), box + Vector3.up, Quaternion.identity);
		QuietFrames(5);
		// Five frames with an enemy and its bullet inside the box open no offer.
		Assert.False(MenuGame.Shown("PanelVehicle"));
		QuietUntil(() => MenuGame.Shown("PanelVehicle"), 600, "the player's offer ");
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AVehicleIsMountedOnlyByItsGrantNotByADashThroughItsBoardingBoxNorDuringAnUntappedOffer()
	{
		StartBattle(1);
		ClearSpawns();
		GameDataMng.UserInfo.freeMotorFlag = 0; // a boarding now would give the free ride at once
		Drop passed = SpawnDrop("DP_Motor", 70);
		// A charge drop 2 ahead sets off a dash before the motorbike 70 ahead is reached.
		SpawnDrop("DP_SK_Charge", 2);
		QuietUntil(() => player.d_isCharging, 60, "dashing ");
		// Checked on every frame for 6 s: no offer, no ride and no vehicle gun.
		for (int i = 0; i < 360; i++)
		{
			QuietFrame();
			Assert.False(MenuGame.Shown("PanelVehicle") || Riding || player.GetComponentInChildren<VehicleGun>() != null, "frame " + i);
		}
		Assert.True(passed.transform.position.z < player.transform.position.z); // run past it
		// Still 0, so passing through during the dash did not use up the free ride.
		Assert.Equal(0, GameDataMng.UserInfo.freeMotorFlag);

		QuietUntil(() => !player.d_isCharging, 300, "the dash's end ");
		GameDataMng.UserInfo.freeMotorFlag = 1;
		Drop offered = SpawnDrop("DP_Motor", 65);
		QuietUntil(() => MenuGame.Shown("PanelVehicle"), 600, "the offer ");
		// The bike is held on the player for a second while the offer is never tapped.
		for (int i = 0; i < 60; i++) { offered.transform.position = player.transform.position; QuietFrame(); }
		Assert.Null(player.GetComponentInChildren<VehicleGun>());
		QuietSeconds(5f);
		// After 5 s the unbought bike is destroyed.
		Assert.True(offered == null);
		Assert.False(Riding);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AfterTheFreeRideAMotorbikeCostsTwentyDiamondsHeldBackTillTheServerAndUnboughtItGoesAfterFiveSeconds()
	{
		StartBattle(1);
		ClearSpawns();
		GameDataMng.UserInfo.freeMotorFlag = 1;
		GameDataMng.UserInfo.UseDiamond(GameDataMng.UserInfo.Diamond - 49); // 49
		SpawnDrop("DP_Motor", 65);
		QuietUntil(() => MenuGame.Shown("PanelVehicle"), 600, "the offer ");
		QuietFrame();
		// Price on the buy button: 20 diamonds.
		Assert.Equal("20", MenuGame.Label("PanelVehicle/ButtonBuy/LabelNumber"));
		NGUIHost.Click(MenuGame.Ui("PanelVehicle/ButtonBuy"));
		QuietFrame();
		Assert.Equal(20, GameDataMng.UserInfo.DiamondDelay);
		// The 20 is held back as DiamondDelay: 49 - 20 = 29.
		Assert.Equal(29, GameDataMng.UserInfo.Diamond); // held back until the next server answer settles it
		QuietUntil(() => Riding, 600, "mounted ");
		// Zero armour ends the ride.
		GameScore.vehicleArmor = 0f;
		QuietUntil(() => player.GetComponentInChildren<VehicleGun>() == null && player.status == PlayerShoot.PlayerStatus.Running, 300, "off ");

		// 29 - 10 = 19 diamonds, one short of the price.
		GameDataMng.UserInfo.UseDiamond(10); // 19: too few
		Drop unbought = SpawnDrop("DP_Motor", 65);
		QuietUntil(() => MenuGame.Shown("PanelVehicle"), 600, "the second offer ");
		QuietFrame();
		Assert.False(MenuGame.Ui("PanelVehicle/ButtonBuy").GetComponent<UIButton>().isEnabled);
		// Just past the 5 s the offer lasts.
		QuietSeconds(5.1f);
		Assert.False(MenuGame.Shown("PanelVehicle"));
		Assert.True(unbought == null);
		Assert.Empty(Debug.Exceptions);
	}
}
