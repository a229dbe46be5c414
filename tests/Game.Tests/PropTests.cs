using System.Linq;
using UnityEngine;
using Xunit;
using static BattleGame;

/// <summary>
/// The battle scene "ShootLevel_2_1" with its props and cars to destroy for points: the gas cask
/// (DestructibleBarrier) that explodes with area damage, the breakable prop (DestBarrier), the taxi (TaxiCar); then the
/// rules they rest on.
/// </summary>
public class PropTests
{
	static PlayerShoot player { get { return PlayerShoot.instance; } }

	public PropTests()
	{
		MenuGame.Fresh();
		Scenes.Register();
	}

	/// <summary>The battle started (stage > 0: that campaign stage, else the endless run), every barrier and drop there
	/// is cleared.</summary>
	static void StartBattle(int stage = 0)
	{
		BattleGame.StartBattle(stage);
		ClearSpawns();
		Assert.Empty(Debug.Exceptions);
	}

	static bool Shown(GameObject go, string child) { GameObject c = GenericHelper.FindChildByName(go, child, true); return c != null && c.activeInHierarchy; }

	/// <summary>Holds the fire button, keeping the barrier on the aim, until `done` or the frames run out.</summary>
	void FireAt(Barrier b, float distance, System.Func<bool> done, int frames, params Barrier[] with)
	{
		NGUIHost.Press(MenuGame.Ui("ButtonFire"));
		for (int i = 0; i < frames && !done() && b != null; i++) { PutOnAim(b, "BodyBox", distance, with); QuietFrame(); }
		NGUIHost.Release(MenuGame.Ui("ButtonFire"));
		Assert.True(done(), string.Join("\n", Debug.Exceptions));
	}

	static int RewardNumbers { get { return MenuGame.Ui("ModuleScore/Score").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf); } }

	// ---- what the player does, through the battle scene ----

	[Fact]
	public void ShootingAGasCaskExplodesItHurtingTheEnemiesNearItAndCountsTheStageGoal()
	{
		StartBattle(3); // 引爆3个汽油桶 (GasolineCask) is a goal of stage 3
		Vector3 side = player.transform.right;
		Barrier cask = SpawnBarrier("BR_GasolineCask", Ahead(30));
		Barrier near = SpawnBarrier("BR_Soldier", cask.transform.position + side * 4f);
		Barrier far = SpawnBarrier("BR_Soldier", cask.transform.position - side * 12f);
		Health caskHealth = cask.GetComponent<Health>(), nearHealth = near.GetComponent<Health>(), farHealth = far.GetComponent<Health>();
		QuietFrames(2);
		int score = GameScore.score, numbers = RewardNumbers;
		FireAt(cask, 8f, () => caskHealth.HealthValue <= 0, 60, near, far);
		Assert.Equal(numbers + 1, RewardNumbers); // its 1 or 2 points fly up (the soldier's kill may add a combo)
		string award = MenuGame.Ui("ModuleScore/Score").transform.Cast<Transform>().Last().GetComponent<UISprite>().spriteName;
		Assert.Contains(award, new[] { "add_1", "add_2" });
		Assert.True(GameScore.score - score >= int.Parse(award.Substring(4)));
		Assert.Equal(new[] { 0, 1 }, MissionManager.Share.GetMissionNumber()); // Distance, GasolineCask
		Assert.Single(Object.FindObjectsOfType<SpawnerExplode>());
		Assert.Equal(0f, nearHealth.HealthValue);
		Assert.Equal(30f, farHealth.HealthValue);
		QuietUntil(() => cask == null && near == null, 30, "the cask and the soldier near it gone ");
		Assert.True(far != null);
		Assert.Equal(1, GameScore.kills); // the soldier, not the cask
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ABreakablePropSwapsToItsBrokenModelWhenShotAndPaysItsScoreOnce()
	{
		StartBattle();
		Barrier crate = SpawnBarrier("BR_Crate", Ahead(30));
		QuietFrames(2);
		Assert.True(Shown(crate.gameObject, "ModelNew"));
		Assert.False(Shown(crate.gameObject, "ModelBroken"));
		int score = GameScore.score, numbers = RewardNumbers;
		FireAt(crate, 8f, () => Shown(crate.gameObject, "ModelBroken"), 60);
		Assert.False(Shown(crate.gameObject, "ModelNew"));
		int award = GameScore.score - score;
		Assert.InRange(award, 1, 2);
		Assert.Equal(numbers + 1, RewardNumbers);
		Assert.Equal("add_" + award, MenuGame.Ui("ModuleScore/Score").transform.Cast<Transform>().Last().GetComponent<UISprite>().spriteName);
		QuietFrames(60); // the broken prop stays (Dead), its score is not paid again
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
		QuietFrames(30);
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
		QuietFrames(50);
		Assert.True(taxi != null);
		QuietUntil(() => taxi == null, 20, "gone a second after ");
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
		QuietFrames(2);
		inside.GetComponent<Health>().HealthValue = 500f;
		outside.GetComponent<Health>().HealthValue = 500f;
		cask.GetComponent<Health>().OnDamage(10f, false);
		Assert.Equal(500f - row.weaponDamage, inside.GetComponent<Health>().HealthValue);
		Assert.Equal(500f, outside.GetComponent<Health>().HealthValue);
		Assert.Equal(new[] { 0, 1, 0 }, MissionManager.Share.GetMissionNumber()); // Distance, GasolineCaskKill, Enemy
		QuietFrames(2);
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>During a boss fight a prop that comes into its display distance skips straight to Dead, unseen.</summary>
	[Fact]
	public void ABreakablePropReachedDuringABossFightStaysUnseenAndPaysNothing()
	{
		StartBattle();
		GameRuntimeData.currentEncounterBoss = true;
		int score = GameScore.score, numbers = RewardNumbers;
		Barrier crate = SpawnBarrier("BR_Crate", Ahead(20));
		QuietFrames(3);
		Assert.False(Shown(crate.gameObject, "ModelNew"));
		Assert.False(Shown(crate.gameObject, "ModelBroken"));
		Assert.Equal(score, GameScore.score);
		Assert.Equal(numbers, RewardNumbers);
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
			QuietFrames(2);
			int score = GameScore.score;
			Health health = crate.GetComponent<Health>();
			health.OnDamage(4f, false);
			health.OnDamage(4f, false);
			health.OnDamage(4f, false); // the third kills it
			QuietFrames(3);
			Assert.InRange(GameScore.score - score, 1, 2);
			awards.Add(GameScore.score - score);
			Object.Destroy(crate.gameObject);
		}
		Assert.Equal(new[] { 1, 2 }, awards.OrderBy(a => a));
		Assert.Empty(Debug.Exceptions);
	}
}
