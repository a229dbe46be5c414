using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleGame;

/// <summary>
/// The bosses in the battle scene "ShootLevel_2_1" on boss stage 5: the tank, the helicopter and the
/// cavalry (from a Town segment) enter, fire their ports' bullets at the player, take damage on the boss bar (the cavalry on its own hp bar), die
/// and drop their drops; then the rules: the boss segment brings a boss, the frenzy at AngryTime, the ports' intervals.
/// </summary>
public class BossTests
{
	static PlayerShoot player { get { return PlayerShoot.instance; } }

	public BossTests()
	{
		MenuGame.Fresh();
		Scenes.Register();
	}

	static float Bar() { return MenuGame.Ui("SliderBoss").GetComponent<UISlider>().value; }

	/// <summary>A boss from the Barrier table placed `distance` ahead on the current segment the way MapScript places a
	/// barrier (its data, the segment and the length along it).</summary>
	BossBase SpawnBoss(string id, float distance)
	{
		BarrierData data = Database.instance.barrierDB.getBarrierData(id);
		MapScript map = MapLoop.instance.GetCurrentMapScript();
		GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(data.prefab), player.transform.position + player.transform.forward * distance, player.transform.rotation);
		BossBase boss = go.GetComponent<BossBase>();
		boss.barrierData = data;
		boss.bezierScript = map;
		boss.bezierLength = MapLoop.instance.curMapLength + distance;
		return boss;
	}

	/// <summary>The boss bullets of one class (BulletStraight, BulletVirtical, BulletAimed) in flight.</summary>
	static List<MonoBehaviour> Bullets(string kind)
	{
		return Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.GetType().Name == kind).ToList();
	}

	static int Drops(string id)
	{
		DropData data = Database.instance.dropDB.getDropData(id);
		return Object.FindObjectsOfType<Drop>().Count(d => d.dropData == data);
	}

	/// <summary>Runs until the entry is over (the boss can be hurt) and gives the time it was.</summary>
	static float Entered(BossBase boss)
	{
		Health health = boss.GetComponent<Health>();
		QuietUntil(() => health.HealthValue > 0 && !health.invincible, 600, "the entry ");
		return Time.time;
	}

	static float HpLost(float damage) { return GameRuntimeData.CalculateHpMinus(damage); }

	// ---- the bosses, through the battle scene ----

	[Fact]
	public void TheTankDrivesInFiresItsGunAtThePlayerFallsOnTheBossBarAndDiesInExplosionsLeavingItsGemShower()
	{
		StartBattle(5);
		float speed = GameDataMng.BattleInfo.Speed;
		BossBase boss = SpawnBoss("BR_BossTank", 20);
		Health health = boss.GetComponent<Health>();
		QuietFrames(2);
		Assert.True(MenuGame.Shown("HintBoss"));
		Assert.True(MenuGame.Shown("SliderBoss"));
		Assert.Equal(1f, Bar());
		Assert.Equal(speed / 2, GameDataMng.BattleInfo.Speed); // the player slows for the fight
		health.OnDamage(100f, false);
		Assert.Equal(1500f, health.HealthValue); // invincible while it drives in
		Entered(boss);
		Assert.Equal(boss.barrierData.displayDistance, boss.transform.position.z - player.transform.position.z, 0);

		float hp = GameScore.hp;
		QuietUntil(() => Bullets("BulletStraight").Count > 0, 200, "the gun's bullet ");
		QuietUntil(() => GameScore.hp < hp, 120, "the bullet hits ");
		Assert.Equal(hp - HpLost(10), GameScore.hp, 2); // Bullet 1: 10

		health.OnDamage(750f, false);
		Assert.Equal(0.5f, Bar(), 3);
		health.OnDamage(750f, false);
		Assert.False(MenuGame.Shown("HintBoss"));
		QuietFrames(15);
		Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Explode(Clone)"));
		QuietUntil(() => boss == null, 60, "gone after a second ");
		Assert.Equal(new[] { 1, 26, 16, 5, 5 }, new[] { "DP_SK_Magnet", "DP_Emerald", "DP_Sapphire", "DP_Topaz", "DP_Ruby" }.Select(Drops));
		Assert.False(MenuGame.Shown("SliderBoss"));
		Assert.Equal(speed, GameDataMng.BattleInfo.Speed);
		Assert.Equal(new[] { 1, 0 }, MissionManager.Share.GetMissionNumber()); // 击败Boss, 消灭15个敌人 (not a boss)
		Assert.True(MenuGame.Shown("Panel - Success"));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheHelicopterFliesInLobsShellsOntoTheLanesOneOfWhichHitsTheBossBarFallsAndItsWreckLeavesItsGemShower()
	{
		Random.seed = 1; // the lanes are drawn at random: a run where a shell takes the player's lane within the loop
		StartBattle(5);
		BossBase boss = SpawnBoss("BR_BossHelicopter", 15);
		Health health = boss.GetComponent<Health>();
		Entered(boss);
		Assert.True(MenuGame.Shown("SliderBoss"));

		// Port 3 on Slot1..3: a shell per port, each on its own lane; the player's lane takes Bullet 2's 15.
		float[] lanes = { -3.7f, -1.75f, 0f, 1.75f, 3.7f };
		var losses = new List<float>();
		var landed = new HashSet<MonoBehaviour>();
		for (int i = 0; i < 900 && !losses.Any(l => Mathf.Abs(l - HpLost(15)) < 0.01f); i++)
		{
			float hp = GameScore.hp;
			QuietFrame();
			if (GameScore.hp < hp) losses.Add(hp - GameScore.hp);
			foreach (MonoBehaviour shell in Bullets("BulletAimed"))
				if (shell.transform.position.y < player.transform.position.y + 0.2f && landed.Add(shell))
					Assert.Contains(lanes, x => Mathf.Abs(shell.transform.position.x - MapLoop.instance.vpPosition.x - x) < 0.2f);
		}
		Assert.Contains(losses, l => Mathf.Abs(l - HpLost(15)) < 0.01f);
		Assert.NotEmpty(landed);

		health.OnDamage(300f, false);
		Assert.Equal(0.75f, Bar(), 3);
		health.OnDamage(900f, false);
		QuietUntil(() => boss == null, 30, "the wreck goes ");
		Assert.Equal(new[] { 1, 26, 16, 5, 5 }, new[] { "DP_SK_Magnet", "DP_Emerald", "DP_Sapphire", "DP_Topaz", "DP_Ruby" }.Select(Drops));
		Assert.False(MenuGame.Shown("SliderBoss"));
		Assert.False(GameRuntimeData.currentEncounterBoss);
		Assert.True(MenuGame.Shown("Panel - Success"));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheCavalryRidesInFromATownSegmentWithoutTheBossBarShootsThePlayerFallsOnItsOwnHpBarAndDropsOneDropUncounted()
	{
		Random.seed = 3; // a run whose first Town segment draws the cavalry (MapEvent Town 6: BR_Car:2|BR_BossCavalry:1)
		StartBattle(5);
		BossBase boss = null;
		QuietUntil(() => (boss = Object.FindObjectOfType<BossBase>()) != null, 600, "the cavalry ");
		Assert.Equal("BossCavalry(Clone)", boss.name);
		Assert.Equal("Map_Town(Clone)", boss.transform.parent.parent.name);
		Health health = boss.GetComponent<Health>();
		var field = typeof(Barrier).GetField("d_hpSlider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		UISlider bar = null;
		QuietUntil(() => (bar = (UISlider)field.GetValue(boss)) != null && bar.foregroundWidget.enabled, 1500, "rides in ");
		Entered(boss);
		QuietFrame();
		Assert.False(MenuGame.Shown("HintBoss"));
		Assert.False(MenuGame.Shown("SliderBoss"));
		Assert.False(GameRuntimeData.currentEncounterBoss);
		Assert.Equal(1f, bar.value);

		float hp = GameScore.hp;
		QuietUntil(() => GameScore.hp < hp, 300, "the rider's shot ");
		Assert.Equal(hp - HpLost(10), GameScore.hp, 2);

		health.OnDamage(400f, false);
		QuietFrame();
		Assert.Equal(0.5f, bar.value, 3);
		Assert.False(MenuGame.Shown("SliderBoss"));
		Vector3 at = boss.transform.position;
		health.OnDamage(400f, false);
		QuietUntil(() => boss == null, 30, "gone ");
		Drop drop = Object.FindObjectsOfType<Drop>().Single();
		Assert.Contains(drop.dropData.name, new[] { "DP_Ruby", "DP_SK_Magnet" }); // BR_BossCavalry drops
		Assert.Equal(at, drop.transform.position);
		Assert.Equal(new[] { 0, 0 }, MissionManager.Share.GetMissionNumber()); // neither 击败Boss nor 消灭15个敌人
		Assert.False(MenuGame.Shown("Panel - Success"));
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>The helicopter's shells (port 3 on Slot1..3, Bullet 2) show their ground marker where they will land
	/// from the moment they are fired, spread over all five lanes; its sweeping gun (port 5) turns with its shots.</summary>
	[Fact]
	public void TheHelicoptersShellMarkersShowTheLandingSpotOnAnyOfTheFiveLanesAndItsSweepingGunTurnsWithItsShots()
	{
		Random.seed = 2; // the lanes are drawn at random: a run whose volley takes a lane right of the centre
		StartBattle(5);
		BossBase boss = SpawnBoss("BR_BossHelicopter", 15);
		float t0 = Entered(boss);
		Transform gun = GenericHelper.FindChildByName(boss.gameObject, "Gun", true).transform;
		float[] lanes = { -3.7f, -1.75f, 0f, 1.75f, 3.7f };
		var marked = new HashSet<float>();
		var seen = new HashSet<MonoBehaviour>();
		int sweeps = 0;
		while (Time.time - t0 < 11.5f)
		{
			QuietFrame();
			foreach (Transform marker in Object.FindObjectsOfType<Transform>().Where(t => t.name == "Target(Clone)"))
			{
				Assert.True(Mathf.Abs(player.transform.position.z + 2.5f - marker.position.z) < 0.1f, marker.position + " player " + player.transform.position + " t " + (Time.time - t0)); // 3.5 ahead, 1 nearer while alive
				float lane = lanes.First(x => Mathf.Abs(marker.position.x - MapLoop.instance.vpPosition.x - x) < 0.2f);
				marked.Add(lane);
			}
			foreach (MonoBehaviour shot in Bullets("BulletStraight").Where(seen.Add))
				if (((Vector3)shot.GetType().GetField("orgRotate").GetValue(shot)).y != 0)
				{
					sweeps++;
					Assert.True(Quaternion.Angle(gun.rotation, shot.transform.rotation) < 0.5f, "the gun points where it shot");
				}
		}
		Assert.True(sweeps > 5);
		Assert.Contains(marked, x => x > 1f);
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>An entry track read with a negative speed (TrackConfig 1 at -5) brings the tank in all the same; once in,
	/// its Z track (TrackConfig 3: ±3 at 1/s) sways it back and forth ahead of the player.</summary>
	[Fact]
	public void ATankWhoseEntryTrackHasANegativeSpeedStillDrivesInThenSwaysOnItsZTrack()
	{
		StartBattle(5);
		GameDataMng.GameInfo.TrackConfig[1].Speed = -5;
		BossBase boss = SpawnBoss("BR_BossTank", 20);
		Entered(boss);
		float least = float.MaxValue, most = float.MinValue;
		for (int i = 0; i < 360; i++)
		{
			QuietFrame();
			float ahead = boss.transform.position.z - player.transform.position.z - boss.barrierData.displayDistance;
			least = Mathf.Min(least, ahead);
			most = Mathf.Max(most, ahead);
		}
		Assert.InRange(most - least, 2.5f, 6f);
		Assert.Empty(Debug.Exceptions);
	}

	// ---- the rules ----

	[Fact]
	public void TheBossSegmentOfABossStageBringsTheTankOrTheHelicopterWithTheEnemyRowItsConfigIdNames()
	{
		StartBattle(5); // Map_Town, Map_Desert, Map_Boss
		BossBase boss = null;
		QuietUntil(() => (boss = Object.FindObjectsOfType<BossBase>().FirstOrDefault(b => b.transform.parent.parent.name == "Map_Boss(Clone)")) != null && boss.bossInfo != null, 1500, "the boss ");
		Assert.Contains(boss.name, new[] { "BossTank(Clone)", "BossHelicopter(Clone)" });
		Assert.Equal(boss.barrierData.config_id, boss.bossInfo.ID);
		Assert.Equal(boss.bossInfo.model + "(Clone)", boss.name); // Enemy.model names the boss prefab
		Health health = boss.GetComponent<Health>();
		QuietUntil(() => health.invincible, 1500, "the encounter "); // within its displayDistance: it enters
		Assert.True(MenuGame.Shown("SliderBoss"));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AtAngryTimeTheFrenzyWarningEndsEveryBombPortFiresTheBarFlashesAndTheTimelineStartsAgain()
	{
		StartBattle(5);
		BossBase boss = SpawnBoss("BR_BossTank", 20);
		float angry = GameDataMng.GameInfo.BossesConfig[boss.barrierData.config_id].AngryTime; // Enemy 1: 20 s
		float t0 = Entered(boss);
		QuietUntil(() => MenuGame.Shown("BossFrenzy"), 1500, "the warning ");
		Assert.Equal(angry - 1, Time.time - t0, 1);
		var before = new HashSet<MonoBehaviour>(Bullets("BulletVirtical"));
		QuietUntil(() => !MenuGame.Shown("BossFrenzy"), 120, "the frenzy ");
		Assert.Equal(angry, Time.time - t0, 1);
		Assert.True(MenuGame.Ui("SliderBoss").GetComponent<TweenColor>().enabled);
		QuietFrame();
		Assert.Equal(3, Bullets("BulletVirtical").Count(b => !before.Contains(b))); // port 2 (type 2) on Slot1..3
		float t1 = Time.time;
		var straight = new HashSet<MonoBehaviour>(Bullets("BulletStraight")); // the volley before still flying
		QuietUntil(() => Bullets("BulletStraight").Any(b => !straight.Contains(b)), 200, "the gun again ");
		Assert.Equal(2f, Time.time - t1, 1); // AtkTimeLine 2~1 from the start
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void APortFiresEveryIntervalForItsDurationAtItsTimeAndAFanPortFiresArryCntBulletsAcrossItsRange()
	{
		StartBattle(5);
		BossBase boss = SpawnBoss("BR_BossTank", 20); // AtkTimeLine 2~1;5~2;8~4
		var gun = GameDataMng.GameInfo.PortsConfig[1];   // type 1: 0.5 s for 2 s
		var fan = GameDataMng.GameInfo.PortsConfig[4];   // type 4: 5 bullets over 40°, every 1 s for 2 s
		float t0 = Entered(boss);
		var seen = new HashSet<MonoBehaviour>();
		var shots = new List<KeyValuePair<float, List<MonoBehaviour>>>();
		while (Time.time - t0 < 10.5f)
		{
			QuietFrame();
			var fresh = Bullets("BulletStraight").Where(seen.Add).ToList();
			if (fresh.Count > 0) shots.Add(new KeyValuePair<float, List<MonoBehaviour>>(Time.time - t0, fresh));
		}
		var gunShots = shots.Where(s => s.Key < 6).ToList();
		Assert.Equal(gun.repeat, gunShots.Count); // (int)(2/0.5) = 4
		Assert.Equal(2f, gunShots[0].Key, 1);
		for (int i = 1; i < gunShots.Count; i++)
			Assert.InRange(gunShots[i].Key - gunShots[i - 1].Key, gun.interval, gun.interval + 2 / 60f);
		Assert.All(gunShots, s => Assert.Single(s.Value));

		var fanShots = shots.Where(s => s.Key > 6 && s.Key < 10).ToList();
		Assert.Equal(fan.repeat, fanShots.Count); // (int)(2/1) = 2
		Assert.Equal(8f, fanShots[0].Key, 1);
		Assert.All(fanShots, s => Assert.Equal(fan.arryCnt, s.Value.Count));
		var angles = fanShots[0].Value.Select(b => ((Vector3)b.GetType().GetField("orgRotate").GetValue(b)).y).OrderBy(a => a).ToArray();
		Assert.Equal(-fan.range / 2, angles.First(), 3);
		Assert.Equal(fan.range / 2, angles.Last(), 3);
		Assert.Empty(Debug.Exceptions);
	}
}
