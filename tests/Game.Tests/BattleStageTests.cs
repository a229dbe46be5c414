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
		Engine.Reset(Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName()));
		Scenes.Register();
	}

	/// <summary>A test user with the tutorial done; the map loaded the way StatePrepare does for the mode (stage > 0:
	/// a campaign stage, StageModeType.Finite), the battle running.</summary>
	void StartBattle(int stage = 0)
	{
		AppInfo.Get().Init();
		GameDataMng.GameInfo = new GameInfo();
		Database.instance.myInit();
		GameDataMng.UserInfo = UserInfo.Load("Test");
		GameDataMng.UserSetting = Setting.Load();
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
