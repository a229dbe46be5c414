using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The battle scene "ShootLevel_2_1" as StatePrepare starts it, for the tests: a test user with the tutorial done, the
/// map of an endless run or a campaign stage, frames (optionally clearing what the map spawns) and things placed on the track.
/// For the scene's widgets use MenuGame.Ui, Shown and Label.
/// </summary>
public static class BattleGame
{
	/// <summary>A test user with the tutorial done and weapon `weaponId` in hand (`prepare` may change more); the map
	/// loaded the way StatePrepare does (stage > 0: that campaign stage, StageModeType.Finite; else the endless run,
	/// StatePrepare.LoadStageInfinite), the battle running.</summary>
	public static void StartBattle(int stage = 0, int weaponId = 0, Action<UserInfo> prepare = null)
	{
		MainManager.getInstance(); // as the menu left it: tables, settings, the server queue it ticks
		GameDataMng.UserInfo = UserInfo.Load("Test");
		GameDataMng.UserInfo.StageMode = stage > 0 ? StageModeType.Finite : StageModeType.Infinite;
		GameRuntimeData.currentHaveMessage = false; // statics of the game that outlive a scene
		GameRuntimeData.currentEncounterBoss = false;
		GameScore.vehicleArmor = 0f; // a static too: armour left from a ride would absorb this run's hits
		GameDataMng.UserInfo.AddWeapon(WeaponInfo.Create(weaponId));
		GameDataMng.UserInfo.MainWeapon = weaponId;
		if (prepare != null) prepare(GameDataMng.UserInfo);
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
		Assert.True(Running, string.Join("\n", Debug.Exceptions) + " guide=" + GuideManager.Share.CheckFinish());
		Assert.Empty(Debug.Exceptions);
	}

	public static bool Running { get { return ShootManager.instance != null && ShootManager.instance.gameStatus == ShootStatus.Running; } }

	/// <summary>Frames until done, which must come within `frames`.</summary>
	public static void Until(Func<bool> done, int frames, string what = "")
	{
		for (int i = 0; i < frames && !done(); i++) Engine.Frame();
		Assert.True(done(), what + string.Join("\n", Debug.Exceptions));
	}

	/// <summary>One frame, after which what the map spawned (under its segments' groups) is cleared, bosses apart, so
	/// only what a test places (or the boss) meets the player.</summary>
	public static void QuietFrame()
	{
		Engine.Frame();
		foreach (MapScript map in Object.FindObjectsOfType<MapScript>())
			foreach (Transform group in new[] { map.m_barrierGroup, map.m_neutralGroup })
				foreach (Transform t in group) if (!t.name.Contains("Boss")) Object.Destroy(t.gameObject);
	}

	public static void QuietFrames(int n) { for (int i = 0; i < n; i++) QuietFrame(); }

	public static void QuietSeconds(float s) { QuietFrames(Mathf.CeilToInt(s * 60f)); }

	/// <summary>Quiet frames until done, which must come within `frames`.</summary>
	public static void QuietUntil(Func<bool> done, int frames, string what = "")
	{
		for (int i = 0; i < frames && !done(); i++) QuietFrame();
		Assert.True(done(), what + string.Join("\n", Debug.Exceptions));
	}

	/// <summary>Clears every barrier and drop there is.</summary>
	public static void ClearSpawns()
	{
		foreach (Barrier b in Object.FindObjectsOfType<Barrier>()) Object.Destroy(b.gameObject);
		foreach (Drop d in Object.FindObjectsOfType<Drop>()) Object.Destroy(d.gameObject);
	}

	/// <summary>A barrier from the Barrier table placed the way MapScript places one.</summary>
	public static Barrier SpawnBarrier(string id, Vector3 position)
	{
		BarrierData data = Database.instance.barrierDB.getBarrierData(id);
		GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(data.prefab), position, Quaternion.identity);
		Barrier b = go.GetComponent<Barrier>();
		b.barrierData = data;
		return b;
	}

	/// <summary>A drop from the Drop table placed the way Barrier.ApplyDrop places one.</summary>
	public static Drop SpawnDrop(string id, Vector3 position) { return SpawnDrop(id, position, Quaternion.identity); }

	public static Drop SpawnDrop(string id, Vector3 position, Quaternion rotation)
	{
		DropData data = Database.instance.dropDB.getDropData(id);
		GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(data.prefab), position, rotation);
		Drop d = go.GetComponent<Drop>();
		d.dropData = data;
		return d;
	}

	/// <summary>The point `distance` ahead of the player.</summary>
	public static Vector3 Ahead(float distance) { PlayerShoot player = PlayerShoot.instance; return player.transform.position + player.transform.forward * distance; }

	/// <summary>The player's gun in hand (not the off-hand one).</summary>
	public static Weapon MainGun() { return PlayerShoot.instance.GetComponentsInChildren<Weapon>().First(w => !w.isOffHand); }

	/// <summary>Moves a barrier (and the others given, keeping their offsets) so that its box named `box` sits on the
	/// line from the player's gun in hand to the reticle's aim point, `distance` from the gun.</summary>
	public static void PutOnAim(Barrier b, string box, float distance, params Barrier[] with) { PutOnAim(MainGun(), b, box, distance, with); }

	/// <summary>The same with the given gun (a vehicle's, say).</summary>
	public static void PutOnAim(Weapon gun, Barrier b, string box, float distance, params Barrier[] with)
	{
		Transform sight = GSModuleScore.instance.frontSightParent.transform;
		Ray r = Camera.main.ScreenPointToRay(UICamera.mainCamera.WorldToScreenPoint(sight.position));
		Vector3 from = gun.transform.position, to = r.origin + r.direction * gun.weaponData.GetBaseData().range;
		Vector3 move = from + (to - from).normalized * distance - GenericHelper.FindChildByName(b.gameObject, box, true).transform.position;
		foreach (Barrier o in with.Concat(new[] { b }).Where(o => o != null)) o.transform.position += move;
	}
}
