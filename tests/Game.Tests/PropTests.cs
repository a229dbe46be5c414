using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle scene "ShootLevel_2_1" for issue 9 job 8, props and cars to destroy for points: the gas cask
/// (DestructibleBarrier) that explodes with area damage, the breakable prop (DestBarrier), the taxi (TaxiCar); then the
/// rules they rest on.
/// </summary>
public class PropTests
{
	PlayerShoot player;

	public PropTests()
	{
		MenuGame.Fresh();
		Scenes.Register();
	}

	/// <summary>A test user with the tutorial done; the map loaded the way StatePrepare does (stage > 0: that campaign
	/// stage, else the endless run), the battle running.</summary>
	void StartBattle(int stage = 0)
	{
		MainManager.getInstance();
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
		MapManager.Share.SetStageFinite(stage > 0);
		if (stage > 0)
		{
			GameDataMng.UserInfo.StageIdSelected = stage;
			MapManager.Share.SetStageId(stage);
			MapManager.Share.SetMapNumber(GameDataMng.GameInfo.StageFiniteConfigs[stage].stageMax);
		}
		else MapManager.Share.SetMapNumber(39);
		MapManager.Share.LoadMap();
		Engine.LoadScene("ShootLevel_2_1");
		for (int i = 0; i < 300 && !Running; i++) Engine.Frame();
		Assert.True(Running, string.Join("\n", Debug.Exceptions));
		player = PlayerShoot.instance;
		foreach (Barrier b in Object.FindObjectsOfType<Barrier>()) Object.Destroy(b.gameObject);
		foreach (Drop d in Object.FindObjectsOfType<Drop>()) Object.Destroy(d.gameObject);
		Assert.Empty(Debug.Exceptions);
	}

	static bool Running { get { return ShootManager.instance != null && ShootManager.instance.gameStatus == ShootStatus.Running; } }
	static GameObject Ui(string path) { return Engine.Find(path); }
	static bool Shown(GameObject go, string child) { GameObject c = GenericHelper.FindChildByName(go, child, true); return c != null && c.activeInHierarchy; }

	/// <summary>One frame, after which what the map spawned (under its segments' groups) is cleared, so only what a
	/// test places meets the player.</summary>
	static void Frame()
	{
		Engine.Frame();
		foreach (MapScript map in Object.FindObjectsOfType<MapScript>())
			foreach (Transform group in new[] { map.m_barrierGroup, map.m_neutralGroup })
				foreach (Transform t in group) Object.Destroy(t.gameObject);
	}
	static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
	static void Until(System.Func<bool> done, int frames, string what = "")
	{
		for (int i = 0; i < frames && !done(); i++) Frame();
		Assert.True(done(), what + string.Join("\n", Debug.Exceptions));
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

	Vector3 Ahead(float distance) { return player.transform.position + player.transform.forward * distance; }

	/// <summary>Moves a barrier (and the others given, keeping their offsets) so that its body box sits on the line
	/// from the gun to the reticle's aim point, `distance` from the gun.</summary>
	void PutOnAim(Barrier b, float distance, params Barrier[] with)
	{
		Weapon gun = player.GetComponentsInChildren<Weapon>().First(w => !w.isOffHand);
		Transform sight = GSModuleScore.instance.frontSightParent.transform;
		Ray r = Camera.main.ScreenPointToRay(UICamera.mainCamera.WorldToScreenPoint(sight.position));
		Vector3 from = gun.transform.position, to = r.origin + r.direction * gun.weaponData.GetBaseData().range;
		Vector3 move = from + (to - from).normalized * distance - GenericHelper.FindChildByName(b.gameObject, "BodyBox", true).transform.position;
		foreach (Barrier o in with.Concat(new[] { b }).Where(o => o != null)) o.transform.position += move;
	}

	/// <summary>Holds the fire button, keeping the barrier on the aim, until `done` or the frames run out.</summary>
	void FireAt(Barrier b, float distance, System.Func<bool> done, int frames, params Barrier[] with)
	{
		NGUIHost.Press(Ui("ButtonFire"));
		for (int i = 0; i < frames && !done() && b != null; i++) { PutOnAim(b, distance, with); Frame(); }
		NGUIHost.Release(Ui("ButtonFire"));
		Assert.True(done(), string.Join("\n", Debug.Exceptions));
	}

	static int RewardNumbers { get { return Ui("ModuleScore/Score").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf); } }

	// ---- the jobs, through the battle scene ----

	[Fact]
	public void ShootingAGasCaskExplodesItHurtingTheEnemiesNearItAndCountsTheStageGoal()
	{
		StartBattle(3); // 引爆3个汽油桶 (GasolineCask) is a goal of stage 3
		Vector3 side = player.transform.right;
		Barrier cask = SpawnBarrier("BR_GasolineCask", Ahead(30));
		Barrier near = SpawnBarrier("BR_Soldier", cask.transform.position + side * 4f);
		Barrier far = SpawnBarrier("BR_Soldier", cask.transform.position - side * 12f);
		Health caskHealth = cask.GetComponent<Health>(), nearHealth = near.GetComponent<Health>(), farHealth = far.GetComponent<Health>();
		Frames(2);
		int score = GameScore.score, numbers = RewardNumbers;
		FireAt(cask, 8f, () => caskHealth.HealthValue <= 0, 60, near, far);
		Assert.Equal(numbers + 1, RewardNumbers); // its 1 or 2 points fly up (the soldier's kill may add a combo)
		string award = Ui("ModuleScore/Score").transform.Cast<Transform>().Last().GetComponent<UISprite>().spriteName;
		Assert.Contains(award, new[] { "add_1", "add_2" });
		Assert.True(GameScore.score - score >= int.Parse(award.Substring(4)));
		Assert.Equal(new[] { 0, 1 }, MissionManager.Share.GetMissionNumber()); // Distance, GasolineCask
		Assert.Single(Object.FindObjectsOfType<SpawnerExplode>());
		Assert.Equal(0f, nearHealth.HealthValue);
		Assert.Equal(30f, farHealth.HealthValue);
		Until(() => cask == null && near == null, 30, "the cask and the soldier near it gone ");
		Assert.True(far != null);
		Assert.Equal(1, GameScore.kills); // the soldier, not the cask
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ABreakablePropSwapsToItsBrokenModelWhenShotAndPaysItsScoreOnce()
	{
		StartBattle();
		Barrier crate = SpawnBarrier("BR_Crate", Ahead(30));
		Frames(2);
		Assert.True(Shown(crate.gameObject, "ModelNew"));
		Assert.False(Shown(crate.gameObject, "ModelBroken"));
		int score = GameScore.score, numbers = RewardNumbers;
		FireAt(crate, 8f, () => Shown(crate.gameObject, "ModelBroken"), 60);
		Assert.False(Shown(crate.gameObject, "ModelNew"));
		int award = GameScore.score - score;
		Assert.InRange(award, 1, 2);
		Assert.Equal(numbers + 1, RewardNumbers);
		Assert.Equal("add_" + award, Ui("ModuleScore/Score").transform.Cast<Transform>().Last().GetComponent<UISprite>().spriteName);
		Frames(60); // the broken prop stays (Dead), its score is not paid again
		Assert.True(crate != null);
		Assert.Equal(score + award, GameScore.score);
		Assert.Equal(0, GameScore.kills);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ATaxiDrivesAtThePlayerBurnsAfterFiveHitsThenBlowsUpAndIsGoneASecondLater()
	{
		StartBattle();
		Barrier taxi = SpawnBarrier("BR_Car", Ahead(55));
		Vector3 start = taxi.transform.position;
		Frames(30);
		Assert.Equal(-3f, Vector3.Dot(taxi.transform.position - start, player.transform.forward), 1); // 6 m/s toward the player
		Assert.True(Shown(taxi.gameObject, "Model"));
		Health health = taxi.GetComponent<Health>();
		int hitsWhenBurning = -1; // the two pistols may land two hits in one frame
		FireAt(taxi, 8f, () => { if (hitsWhenBurning < 0 && Shown(taxi.gameObject, "ModelFire")) hitsWhenBurning = health.hitCnt; return hitsWhenBurning >= 0; }, 120);
		Assert.InRange(hitsWhenBurning, 5, 6);
		Assert.True(Shown(taxi.gameObject, "FX_carfire"));
		Assert.False(Shown(taxi.gameObject, "Model"));
		var hints = (System.Collections.Generic.Dictionary<GameObject, GameObject>)typeof(GSPanelMain)
			.GetField("DestroyHintList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GSPanelMain.instance);
		Assert.True(hints.ContainsKey(taxi.gameObject));
		FireAt(taxi, 8f, () => health.HealthValue <= 0, 240);
		Assert.True(Shown(taxi.gameObject, "ModelBoom"));
		Assert.True(Shown(taxi.gameObject, "hit_carboom"));
		Assert.False(Shown(taxi.gameObject, "ModelFire"));
		Assert.False(Shown(taxi.gameObject, "BodyBox"));
		Frames(50);
		Assert.True(taxi != null);
		Until(() => taxi == null, 20, "gone a second after ");
		Assert.Empty(Debug.Exceptions);
	}

	// ---- the rules ----

	/// <summary>The explosion reaches the Rayhit boxes within the row's weaponInfo (6) of the cask and takes the row's
	/// weaponDamage (100) once from each target (its head box is skipped); each hit counts for GasolineCaskKill.</summary>
	[Fact]
	public void AGasCaskExplosionDealsItsWeaponDamageOnceToEachTargetWithinItsWeaponInfoRadius()
	{
		StartBattle(9); // 用汽油桶炸伤3个敌人 (GasolineCaskKill) is a goal of stage 9
		BarrierData row = Database.instance.barrierDB.getBarrierData("BR_GasolineCask");
		Assert.Equal(6f, row.weaponInfo);
		Vector3 side = player.transform.right;
		Barrier cask = SpawnBarrier("BR_GasolineCask", Ahead(30));
		// Distances from the cask to the targets' box edges (box 1 wide): 5.5 (inside), 6.5 (outside).
		Barrier inside = SpawnBarrier("BR_Soldier", cask.transform.position + side * 6f);
		Barrier outside = SpawnBarrier("BR_Soldier", cask.transform.position - side * 7f);
		Frames(2);
		inside.GetComponent<Health>().HealthValue = 500f;
		outside.GetComponent<Health>().HealthValue = 500f;
		cask.GetComponent<Health>().OnDamage(10f, false);
		Assert.Equal(500f - row.weaponDamage, inside.GetComponent<Health>().HealthValue);
		Assert.Equal(500f, outside.GetComponent<Health>().HealthValue);
		Assert.Equal(new[] { 0, 1, 0 }, MissionManager.Share.GetMissionNumber()); // Distance, GasolineCaskKill, Enemy
		Frames(2);
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>A breakable prop pays 1 or 2 points (Random.Range(1, 3)), once, however often it is hit and although
	/// its Dead state runs every frame.</summary>
	[Fact]
	public void ABreakablePropPaysOneOrTwoPointsOnceHoweverOftenItIsHit()
	{
		StartBattle();
		var awards = new System.Collections.Generic.HashSet<int>();
		for (int i = 0; i < 20; i++)
		{
			Barrier crate = SpawnBarrier("BR_Crate", Ahead(20));
			Frames(2);
			int score = GameScore.score;
			Health health = crate.GetComponent<Health>();
			health.OnDamage(4f, false);
			health.OnDamage(4f, false);
			health.OnDamage(4f, false); // the third kills it
			Frames(3);
			Assert.InRange(GameScore.score - score, 1, 2);
			awards.Add(GameScore.score - score);
			Object.Destroy(crate.gameObject);
		}
		Assert.Equal(new[] { 1, 2 }, awards.OrderBy(a => a));
		Assert.Empty(Debug.Exceptions);
	}
}
