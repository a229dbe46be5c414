/*
 * Drives the battle scene as a player would and pins down the rules behind it. Each test starts a
 * run through the shared BattleGame helpers and steers it by pressing NGUI buttons, faking touches
 * and stepping the engine frame by frame or second by second. It then checks hp, score, UI panels
 * and saved user data. The game state is static and shared (GameScore, GameDataMng, the
 * singletons), so the constructor resets it before every test. Most tests end by asserting that
 * Debug.Exceptions is empty, so any exception logged during those frames fails the test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleGame;

/// <summary>The battle scene "ShootLevel_2_1", reached the way StatePrepare starts an endless run, and the rules its play rests on.</summary>
public class BattleTests
{
	/// <summary>
	/// Reads the singleton on every access, so after a restart or a second StartBattle it points at
	/// the current player rather than a destroyed one.
	/// </summary>
	static PlayerShoot player { get { return PlayerShoot.instance; } }

	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test and no run
	/// inherits the previous one's score, hp or scene.
	/// </summary>
	public BattleTests()
	{
		MenuGame.Fresh();
		Scenes.Register();
	}

	/// <summary>
	/// Holds fire for `frames` frames, releases it, then runs one more frame so the release is
	/// handled before the caller checks anything.
	/// </summary>
	void Fire(int frames)
	{
		NGUIHost.Press(MenuGame.Ui("ButtonFire"));
		Engine.Frames(frames);
		NGUIHost.Release(MenuGame.Ui("ButtonFire"));
		Engine.Frame();
	}

	// ---- what the player does, through the battle scene ----

	[Fact]
	public void AnEnemyHitLowersHpAndDeathShowsTheDeadPanelThenTheResults()
	{
		StartBattle();
		ClearSpawns();
		// Gives at most five tries, each with a fresh soldier 6 ahead and 60 frames to land a hit.
		// A miss then fails at the assert below instead of looping forever.
		for (int i = 0; i < 5 && GameScore.hp >= GameScore.maxHp; i++) { ClearSpawns(); SpawnBarrier("BR_Soldier", Ahead(6)); Engine.Frames(60); }
		Assert.True(GameScore.hp < GameScore.maxHp);
		Engine.Seconds(1.5f); // the bar eases to the new value
		// Both values are cast to int, so an hp of 91.0 out of 100 must read "91/100".
		Assert.Equal((int)GameScore.hp + "/" + (int)GameScore.maxHp, MenuGame.Label("SliderHp/Label"));

		// With hp at 1 the next soldier hit is lethal.
		GameScore.hp = 1f;
		Engine.Seconds(2f);
		for (int i = 0; i < 5 && ShootManager.instance.gameStatus != ShootStatus.Dead; i++) { ClearSpawns(); SpawnBarrier("BR_Soldier", Ahead(6)); Engine.Frames(60); }
		Assert.Equal(ShootStatus.Dead, ShootManager.instance.gameStatus);
		Assert.True(MenuGame.Shown("PanelDead"));
		// The dead panel must give way to the results panel; 600 is the bound on the wait.
		Until(() => MenuGame.Shown("PanelFinal"), 600);
		Assert.False(MenuGame.Shown("PanelDead"));
		Assert.Equal(GameScore.totalGolden.ToString(), MenuGame.Label("PanelFinal/LabelGolden"));
		// The run's mileage is saved to the user record truncated to an int.
		Assert.Equal((int)GameScore.mileage, GameDataMng.UserInfo.Mileages);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheTrackTriggersMakeThePlayerJumpAndSlideAndHintsWarnOfWhatIsAhead()
	{
		StartBattle();
		ClearSpawns();
		// No barrier is spawned; the jump and the slide come from the track itself. The player
		// must rise above 1, land back at y≈0 running, then slide.
		Until(() => player.status == PlayerShoot.PlayerStatus.Jumping, 600);
		Until(() => player.transform.position.y > 1f, 30);
		Until(() => player.status == PlayerShoot.PlayerStatus.Running && player.transform.position.y < 0.01f, 60);
		Until(() => player.status == PlayerShoot.PlayerStatus.Slipping, 600);

		ClearSpawns();
		SpawnBarrier("BR_Soldier", Ahead(20));
		Until(() => MenuGame.Shown("Hint"), 30);
		// The destroy hint over a prop to shoot (its clip is a blank placeholder, so the marker goes at once: read the list).
		Barrier cask = SpawnBarrier("BR_GasolineCask", Ahead(25));
		// The marker over the cask disappears at once, so the test reads the panel's private
		// DestroyHintList, keyed by the prop's GameObject, through reflection.
		var hints = (System.Collections.Generic.Dictionary<GameObject, GameObject>)typeof(GSPanelMain)
			.GetField("DestroyHintList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GSPanelMain.instance);
		Until(() => hints.ContainsKey(cask.gameObject), 30);
		// a hint added after the prop is gone drops its entry
		Object.Destroy(cask.gameObject);
		Engine.Frame();
		Barrier next = SpawnBarrier("BR_GasolineCask", Ahead(25));
		Until(() => hints.ContainsKey(next.gameObject), 30);
		Assert.Single(hints);
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>
	/// Weapon 1 is not covered here; the headshot test uses it.
	/// </summary>
	[Theory]
	[InlineData(0)] // pistol: hitscan VirtualBulletGun
	[InlineData(3)] // FlameThrower
	[InlineData(4)] // LaserGun
	[InlineData(5)] // ProjectileLauncher: physical rockets
	public void EachWeaponKindFiresAtTheEnemyOnItsAim(int weaponId)
	{
		StartBattle(weaponId: weaponId);
		ClearSpawns();
		Barrier soldier = SpawnBarrier("BR_Soldier", Ahead(30));
		Engine.Frame();
		Health health = soldier.GetComponent<Health>();
		float full = health.HealthValue, ammo = GameDataMng.BattleInfo.VolumeLeft;
		NGUIHost.Press(MenuGame.Ui("ButtonFire"));
		// Re-aims each frame because the soldier moves, and stops after 30 frames or at the first
		// damage. Health can turn null through Unity's destroyed-object equality if the hit kills,
		// hence the null checks. The message prints the live rocket count to help diagnose the
		// launcher case.
		for (int i = 0; i < 30 && health != null && health.HealthValue >= full; i++) { PutOnAim(soldier, "BodyBox", 4f); Engine.Frame(); }
		NGUIHost.Release(MenuGame.Ui("ButtonFire"));
		Assert.True(health == null || health.HealthValue < full, "hp " + (health == null ? 0 : health.HealthValue) + " bullets " + Object.FindObjectsOfType<SpawnerPhysicalBullet>().Length);
		Assert.True(GameDataMng.BattleInfo.VolumeLeft < ammo);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void AHeadHitKillsAtOnceShowsTheBannerAndGivesTenPoints()
	{
		StartBattle(weaponId: 1);
		ClearSpawns();
		Barrier soldier = SpawnBarrier("BR_Soldier", Ahead(30));
		NGUIHost.Press(MenuGame.Ui("ButtonFire"));
		PutOnAim(soldier, "HeadBox", 3f);
		// One head hit must kill within 10 frames.
		Until(() => GameScore.kills == 1, 10);
		NGUIHost.Release(MenuGame.Ui("ButtonFire"));
		Assert.True(MenuGame.Shown("ShootHead"));
		Engine.Frame();
		// Clearing spawns before reading the score keeps any other kill or pickup out of it. Over
		// the next 1.2 s the score must then rise by exactly 10.
		ClearSpawns();
		int score = GameScore.score;
		Engine.Seconds(1.2f);
		Assert.Equal(score + 10, GameScore.score);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheReticleFollowsTheStickAndMarksAnEnemyItIsOver()
	{
		StartBattle();
		ClearSpawns();
		FrontSight sight = GSModuleScore.instance.frontSightParent.GetComponentInChildren<FrontSight>();
		Engine.Frame();
		// With no enemy under it, the reticle shows its normal sprite only.
		Assert.True(sight.frontSightNormal.enabled);
		Assert.False(sight.frontSightGet.enabled);

		Vector3 before = GSModuleScore.instance.frontSightParent.transform.localPosition;
		Input.SetTouch(0, TouchPhase.Began, new Vector2(200, 150));
		Engine.Frame();
		// Five moves of 10 px on each axis drag the touch 50 px diagonally. The position is read
		// before the touch ends.
		for (int i = 1; i <= 5; i++) { Input.SetTouch(0, TouchPhase.Moved, new Vector2(200 + 10 * i, 150 + 10 * i)); Engine.Frame(); }
		Vector3 moved = GSModuleScore.instance.frontSightParent.GetComponentInChildren<FrontSight>().transform.parent.localPosition;
		Input.SetTouch(0, TouchPhase.Ended, new Vector2(250, 200));
		Engine.Frame();
		Assert.NotEqual(before, moved);

		Barrier soldier = SpawnBarrier("BR_Soldier", Ahead(30));
		Engine.Frames(2);
		Transform fs = GSModuleScore.instance.frontSightParent.transform;
		// Converts the reticle's UI-camera world position to a screen point, then casts a
		// main-camera ray through it.
		Ray r = Camera.main.ScreenPointToRay(UICamera.mainCamera.WorldToScreenPoint(fs.position));
		// Shifts the soldier so its BodyBox lands 10 units along that ray, right under the
		// reticle.
		soldier.transform.position += r.origin + r.direction * 10f - GenericHelper.FindChildByName(soldier.gameObject, "BodyBox", true).transform.position;
		Engine.Frame();
		Assert.True(sight.frontSightGet.enabled);
		Assert.False(sight.frontSightNormal.enabled);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ChainedKillsCountCombosAndTheRunsMission()
	{
		StartBattle();
		ClearSpawns();
		GameDataMng.BattleInfo.AddMission(101); // 消灭5个士兵: condition Soldier
		Engine.Seconds(5f); // past the first 5 s, where any kill counts as chained
		for (int k = 1; k <= 3; k++)
		{
			Barrier soldier = SpawnBarrier("BR_Soldier", Ahead(30));
			NGUIHost.Press(MenuGame.Ui("ButtonFire"));
			// Up to 60 frames per kill. The assert after the loop ensures each soldier died before
			// the next one is spawned.
			for (int i = 0; i < 60 && GameScore.kills < k; i++) { PutOnAim(soldier, "BodyBox", 4f); Engine.Frame(); }
			NGUIHost.Release(MenuGame.Ui("ButtonFire"));
			Assert.Equal(k, GameScore.kills);
			Engine.Frame();
			ClearSpawns();
		}
		// Three chained kills must show "2X" and enable the Good sprite.
		Assert.Equal("2X", MenuGame.Label("ModuleScore/LabelCombo"));
		Assert.True(MenuGame.Ui("ModuleScore/Good").GetComponent<UISprite>().enabled);
		// Each of the three soldiers counts toward mission 101.
		Assert.Equal(3, GameDataMng.BattleInfo.CurrentMission.Completion);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void PickUpsHealAndAMagnetShowsItsTimer()
	{
		StartBattle();
		ClearSpawns();
		// From 50 hp, one ration must bring hp to at least 80.
		GameScore.hp = 50f;
		SpawnDrop("DP_HpRation", Ahead(5));
		Until(() => GameScore.hp >= 80f, 60);

		ClearSpawns();
		SpawnDrop("DP_SK_Magnet", Ahead(5));
		Until(() => MenuGame.Shown("ButtonMagnet"), 60);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void PauseFreezesTheRunAndResumeCountsDownBeforeItGoesOn()
	{
		StartBattle();
		NGUIHost.Click(MenuGame.Ui("ButtonPause"));
		Engine.Frame();
		// A time scale of 0 freezes the run. Mileage read here must still match after a second.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(MenuGame.Shown("PanelPause"));
		float mileage = GameScore.mileage;
		float x = MenuGame.Ui("PanelPause/Sensitivity/SliderX").GetComponent<UISlider>().value;
		NGUIHost.Click(MenuGame.Ui("PanelPause/Sensitivity/ButtonMinus"));
		Engine.Seconds(1f);
		Assert.Equal(mileage, GameScore.mileage);

		NGUIHost.Click(MenuGame.Ui("PanelPause/ButtonResume"));
		Assert.False(MenuGame.Shown("PanelPause"));
		// The minus click pressed during the pause lowered the X sensitivity by exactly 0.01.
		Assert.Equal(x - 0.01f, MenuGame.Ui("PanelPause/Sensitivity/SliderX").GetComponent<UISlider>().value, 3);
		// After resume, the countdown keeps the time scale at 0 for at least a second before play
		// goes on.
		Engine.Seconds(1f);
		Assert.Equal(0f, Time.timeScale);
		Until(() => Time.timeScale == 1f, 600);
		Engine.Seconds(1f);
		Assert.True(GameScore.mileage > mileage);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void BackToTheMenuFromPauseLoadsTheMainMenu()
	{
		StartBattle();
		NGUIHost.Click(MenuGame.Ui("ButtonPause"));
		NGUIHost.Click(MenuGame.Ui("PanelPause/ButtonMainMenu"));
		Until(() => Application.loadedLevelName == "MainMenu", 600);
		// Leaving from the pause must put the time scale back to 1 on the way to the menu.
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ADashRunsFasterUnhurtForItsDurationThenClearsTheEnemiesAround()
	{
		StartBattle();
		ClearSpawns();
		SpawnDrop("DP_SK_Charge", Ahead(5));
		Until(() => MapLoop.instance.speedMultiple == 2f, 60); // Skill table: buff 2, duration 5 s
		Assert.True(MenuGame.Shown("ButtonFastforward"));
		// While dashing, a 50 damage hit leaves hp at its full 100.
		player.SendMessage("OnDamage", 50f);
		Assert.Equal(100f, GameScore.hp);
		for (int i = 0; i < 9; i++) { ClearSpawns(); Engine.Seconds(0.5f); } // no map motor to mount on the way (its speed would stay)
		// After 4.5 s of the 5 s dash, a soldier is placed 40 ahead. Once the dash ends it must be
		// gone or at 0 hp.
		Barrier soldier = SpawnBarrier("BR_Soldier", Ahead(40));
		Until(() => MapLoop.instance.speedMultiple == 1f, 60);
		Engine.Frame();
		Assert.True(soldier == null || soldier.GetComponent<Health>().HealthValue <= 0f);
		Assert.False(player.Invulnerable);
		Assert.False(MenuGame.Shown("ButtonFastforward"));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheDashOfferShowsAHeldDashForFourSecondsAndATapDashesAndUsesOne()
	{
		int dash = (int)SkillDB.SkillEnum.Skill_ChargeShort;
		// Two dash items are given, so the offer can be checked for using exactly one of them.
		StartBattle(prepare: u => { u.AddItem(dash); u.AddItem(dash); });
		ClearSpawns();
		Until(() => MenuGame.Shown("ButtonChargeShort"), 60);
		Assert.False(MenuGame.Shown("ButtonChargeLong"));
		NGUIHost.Click(MenuGame.Ui("ButtonChargeShort"));
		Engine.Frame();
		// The tap starts the short dash at once and leaves one item in stock.
		Assert.Equal(1.5f, MapLoop.instance.speedMultiple); // Skill table: buff 1.5
		Assert.Equal(1, GameDataMng.UserInfo.GetItemNum(dash));
		Assert.False(MenuGame.Shown("ButtonChargeShort"));

		// A second run with one item leaves the offer untouched. At 3.5 s it still shows; by 4.1 s
		// it is gone and no dash has started.
		StartBattle(prepare: u => u.AddItem(dash));
		ClearSpawns();
		Until(() => MenuGame.Shown("ButtonChargeShort"), 60);
		Engine.Seconds(3.5f);
		Assert.True(MenuGame.Shown("ButtonChargeShort"));
		Engine.Seconds(0.6f);
		Assert.Null(Engine.Find("FirstCharge"));
		Assert.Equal(1f, MapLoop.instance.speedMultiple);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ShieldsTurnHitsAwayTheSuperShieldForItsTimeThePlasmaShieldOnce()
	{
		StartBattle();
		ClearSpawns();
		SpawnDrop("DP_SK_SuperShield", Ahead(5));
		Until(() => MenuGame.Shown("ButtonGuard"), 60);
		// Under the super shield, 50 damage is absorbed and hp stays at 100.
		player.SendMessage("OnDamage", 50f);
		Assert.Equal(100f, GameScore.hp);
		SpawnDrop("DP_SK_Charge", Ahead(5)); // a dash of 5 s, ending while the shield holds
		Until(() => MapLoop.instance.speedMultiple == 2f, 60);
		// Up to 12 half-second steps (6 s) wait out the 5 s dash. The shield must outlast it and
		// keep the player invulnerable.
		for (int i = 0; i < 12 && MapLoop.instance.speedMultiple != 1f; i++) { ClearSpawns(); Engine.Seconds(0.5f); }
		Assert.Equal(1f, MapLoop.instance.speedMultiple);
		Assert.True(MenuGame.Shown("ButtonGuard"));
		Assert.True(player.Invulnerable);
		SpawnDrop("DP_SK_Charge", Ahead(5)); // and a shield ending during a dash
		Until(() => MapLoop.instance.speedMultiple == 2f, 60);
		// The shield now ends inside a dash. The dash alone must keep the player charging and
		// invulnerable.
		for (int i = 0; i < 12 && MenuGame.Shown("ButtonGuard"); i++) { ClearSpawns(); Engine.Seconds(0.5f); }
		Assert.False(MenuGame.Shown("ButtonGuard"));
		Assert.True(player.d_isCharging);
		Assert.True(player.Invulnerable);
		// Eight more seconds run past both effects, so invulnerability must be off.
		for (int i = 0; i < 16; i++) { ClearSpawns(); Engine.Seconds(0.5f); } // Skill table: duration 8 s
		Assert.False(MenuGame.Shown("ButtonGuard"));
		Assert.False(player.Invulnerable);

		ClearSpawns();
		SpawnDrop("DP_SK_PlasmaShield", Ahead(5));
		Until(() => MenuGame.Shown("ButtonCustomShield"), 60);
		Assert.Equal("1", MenuGame.Label("ButtonCustomShield/Label"));
		// The plasma shield absorbs one hit and then goes. The following 10 damage costs 9, so hp
		// goes from 100 to 91.
		player.SendMessage("OnDamage", 50f);
		Assert.Equal(100f, GameScore.hp);
		Assert.False(MenuGame.Shown("ButtonCustomShield"));
		player.SendMessage("OnDamage", 10f);
		Assert.Equal(91f, GameScore.hp, 3);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void TheBombButtonCallsAnAirStrikeOnWhatIsAheadAndUsesUpABomb()
	{
		int bomb = (int)SkillDB.SkillEnum.Skill_PinpointBomb;
		// With two bombs the label starts at "2". The click must drop both the label and the
		// stored item count to 1.
		StartBattle(prepare: u => { u.AddItem(bomb); u.AddItem(bomb); });
		ClearSpawns();
		Assert.Equal("2", MenuGame.Label("ButtonBomb/Label"));
		// The soldier sits 20 straight ahead of the player, under the strike.
		Barrier soldier = SpawnBarrier("BR_Soldier", player.transform.position + Vector3.forward * 20f); // under the first bomb
		NGUIHost.Click(MenuGame.Ui("ButtonBomb"));
		Assert.Equal("1", MenuGame.Label("ButtonBomb/Label"));
		Assert.Equal(1, GameDataMng.UserInfo.GetItemNum(bomb));
		Until(() => soldier == null || soldier.GetComponent<Health>().HealthValue <= 0f, 60);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void RestartFromPauseCostsOneEnergyAndRunsTheStageAgain()
	{
		StartBattle();
		int energy = GameDataMng.UserInfo.Energy;
		ShootManager before = ShootManager.instance;
		NGUIHost.Click(MenuGame.Ui("ButtonPause"));
		NGUIHost.Click(MenuGame.Ui("PanelPause/ButtonRestart"));
		// The energy is charged as soon as Restart is clicked, before the reload.
		Assert.Equal(energy - 1, GameDataMng.UserInfo.Energy);
		// Waits for a new ShootManager instance to be running, proving the stage reloaded.
		Until(() => ShootManager.instance != before && Running, 600);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ThePauseSettingsTurnMusicAndSoundOffAndKeepThem()
	{
		StartBattle();
		NGUIHost.Click(MenuGame.Ui("ButtonPause"));
		NGUIHost.Click(MenuGame.Ui("PanelPause/ButtonSetting"));
		Assert.True(MenuGame.Shown("PanelSetting"));
		Assert.False(MenuGame.Shown("PanelPause"));
		// Pressing Off hides that button. Music stopping shows on the manager's AudioSource, and
		// sound off shows as the weapon's volume at 0.
		NGUIHost.Click(MenuGame.Ui("PanelSetting/ButtonMusicOff"));
		NGUIHost.Click(MenuGame.Ui("PanelSetting/ButtonVoiceOff"));
		Assert.False(ShootManager.instance.audio.isPlaying);
		Assert.False(MenuGame.Shown("PanelSetting/ButtonMusicOff"));
		NGUIHost.Click(MenuGame.Ui("PanelSetting/ButtonReturn"));
		Assert.True(MenuGame.Shown("PanelPause"));
		Assert.Equal(0f, player.GetComponentInChildren<Weapon>().GetComponent<AudioSource>().volume);
		// Setting.Load reads the saved settings, so both switches must have been stored off.
		Setting saved = Setting.Load();
		Assert.False(saved.IsMusicEnable() || saved.IsAudioEnable());
		Assert.Empty(Debug.Exceptions);
	}

	// ---- the rules ----

	[Fact]
	public void AHitCostsNineTenthsOfItsDamageAndTheNextWithinTheInvulnerableWindowIsIgnored()
	{
		StartBattle();
		ClearSpawns();
		// From full hp a hit of 10 costs 9, leaving 91. A second hit of 10 right after falls
		// inside the invulnerable window and changes nothing.
		player.SendMessage("OnDamage", 10f);
		Assert.Equal(91f, GameScore.hp, 3);
		player.SendMessage("OnDamage", 10f);
		Assert.Equal(91f, GameScore.hp, 3);
		Engine.Seconds(Database.instance.systemData.hitInvulTime + 0.1f);
		// Once the window (systemData.hitInvulTime) has passed, 200 damage, 180 after the tenth is
		// taken off, drops 91 hp below 1. Player or manager must then reach Dead within 60.
		player.SendMessage("OnDamage", 200f);
		Assert.True(GameScore.hp < 1f);
		Until(() => player.status == PlayerShoot.PlayerStatus.Dead || ShootManager.instance.gameStatus == ShootStatus.Dead, 60);
	}

	[Fact]
	public void AmmoRefillsOneUnitPerDurationOverVolumeWhileTheTriggerIsUp()
	{
		StartBattle();
		ClearSpawns();
		float full = GameDataMng.BattleInfo.VolumeLeft;
		Fire(120);
		Assert.True(GameDataMng.BattleInfo.VolumeLeft < full);
		// Refilling one unit per duration/volume seconds, even a drained magazine is full after
		// weapon 0's duration. The extra 0.2 s leaves room for frame steps.
		Engine.Seconds(Database.instance.weaponDB.weaponData[0].duration + 0.2f);
		Assert.Equal(full, GameDataMng.BattleInfo.VolumeLeft);
		// the pistol's flashes (both hands) time out with the trigger up
		Assert.Equal(2, player.GetComponentsInChildren<VirtualBulletGun>().Length);
		Assert.All(player.GetComponentsInChildren<VirtualBulletGun>(), g => Assert.False(g.muzzleFlash.activeSelf));
	}

	[Fact]
	public void NamingTheGunInHandKeepsItShownAndAnUnknownNameChangesNothing()
	{
		StartBattle();
		Weapon gun = Arsenal.instance.equipedWeapon;
		// Asking for the weapon already in hand by its "DP_" name must not hide it.
		Arsenal.instance.GetWeapon("DP_" + gun.name);
		Assert.True(gun.gameObject.activeSelf);
		Arsenal.instance.GetWeapon("DP_Unknown"); // slot 1 is empty
		Assert.True(gun.gameObject.activeSelf);
		Assert.Same(gun, Arsenal.instance.equipedWeapon);
	}

	[Fact]
	public void TheStickAimsAlikeWhateverTheDevicesDecimalMark()
	{
		System.Globalization.CultureInfo shipped = System.Globalization.CultureInfo.CurrentCulture;
		Vector3[] moved = new Vector3[2];
		try
		{
			for (int run = 0; run < 2; run++)
			{
				// The first run uses the invariant culture and the second German, whose decimal
				// mark is a comma. The same vertical drag must move the reticle to the same height
				// in both.
				System.Globalization.CultureInfo.CurrentCulture = run == 0 ? System.Globalization.CultureInfo.InvariantCulture : new System.Globalization.CultureInfo("de-DE");
				StartBattle();
				ClearSpawns();
				Input.SetTouch(0, TouchPhase.Began, new Vector2(200, 150));
				Engine.Frame();
				for (int i = 1; i <= 5; i++) { Input.SetTouch(0, TouchPhase.Moved, new Vector2(200, 150 + 10 * i)); Engine.Frame(); }
				moved[run] = GSModuleScore.instance.frontSightParent.transform.localPosition;
				Input.SetTouch(0, TouchPhase.Ended, new Vector2(200, 200));
				Engine.Frame();
			}
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = shipped; }
		Assert.Equal(moved[0].y, moved[1].y, 3);
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>A bomb soldier (ExplodeEnemy) beside the track heads straight at the player and blows up within its
	/// attack range.</summary>
	[Fact]
	public void ABombSoldierRunsStraightAtThePlayerAndBlowsUpWithinItsAttackRange()
	{
		StartBattle();
		ClearSpawns();
		// The soldier starts 30 ahead and 5 to the side. It is given the current segment and its
		// length along it, the way map placement sets a barrier.
		Barrier soldier = SpawnBarrier("BR_BombSoldier", Ahead(30) + player.transform.right * 5f);
		soldier.bezierScript = MapLoop.instance.GetCurrentMapScript();
		soldier.bezierLength = MapLoop.instance.curMapLength + 30;
		QuietFrames(30);
		for (int i = 0; i < 20; i++)
		{
			// Each frame compares the soldier's step with the direction to the player, both
			// flattened to the ground plane. The two must stay within 1°.
			Vector3 from = soldier.transform.position, to = player.transform.position - from;
			QuietFrame();
			Vector3 step = soldier.transform.position - from;
			Assert.True(Vector3.Angle(new Vector3(step.x, 0, step.z), new Vector3(to.x, 0, to.z)) < 1f, step + " toward " + to);
		}
		// The soldier must be gone within 120 frames and leave a SpawnerExplode behind.
		QuietUntil(() => soldier == null, 120, "the soldier blows up ");
		Assert.NotEmpty(Object.FindObjectsOfType<SpawnerExplode>());
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>An explosion effect that runs out lets go of each of its particle emitters so they fade out, and
	/// removes itself.</summary>
	[Fact]
	public void AnExpiringExplosionLetsEachOfItsEmittersFadeOut()
	{
		GameObject boom = new GameObject("Boom");
		// A 0.1 s life means the 0.2 s wait below outlasts it.
		boom.AddComponent<Explosion>().m_liveTime = 0.1f;
		var emitters = new GameObject[2];
		for (int i = 0; i < emitters.Length; i++)
		{
			emitters[i] = new GameObject("Emitter" + i);
			emitters[i].AddComponent<ParticleEmitter>().emit = true;
			emitters[i].AddComponent<ParticleAnimator>();
			emitters[i].transform.parent = boom.transform;
		}
		Engine.Seconds(0.2f);
		// Unity's equality makes the destroyed explosion compare null. Its emitters must survive
		// it, detached, no longer emitting and set to autodestruct.
		Assert.True(boom == null);
		Assert.All(emitters, e => Assert.True(e != null && e.transform.parent == null && !e.GetComponent<ParticleEmitter>().emit && e.GetComponent<ParticleAnimator>().autodestruct));
	}

	/// <summary>A parabola mover keeps its tilt while the game is paused (time scale 0).</summary>
	[Fact]
	public void AParabolaMoverKeepsItsTiltWhilePaused()
	{
		GameObject shell = new GameObject("Shell");
		// The type is reached by name through the Barrier assembly, and its properties set by
		// reflection.
		Component move = shell.AddComponent(typeof(Barrier).Assembly.GetType("MoveAloneParabola")); // an internal class
		move.GetType().GetProperty("TotalTime").SetValue(move, 2f);
		move.GetType().GetProperty("EndPos").SetValue(move, new Vector3(0, 4, 20));
		// Ten frames of flight give the shell a tilt. It must be exactly unchanged after three
		// paused frames.
		Engine.Frames(10);
		Quaternion tilt = shell.transform.rotation;
		Time.timeScale = 0f;
		Engine.Frames(3);
		Time.timeScale = 1f;
		Assert.Equal(tilt, shell.transform.rotation);
	}

	/// <summary>The editor's preview of a segment's spawn layout (MapScript.ConcreteEntry, which reads the cached tables)
	/// skips each spawn whose barrier or drop the tables lack and places the others.</summary>
	[Fact]
	public void TheMapPreviewSkipsSpawnsWhoseBarrierOrDropTheTablesLackAndPlacesTheOthers()
	{
		Random.seed = 1; // the preview draws each spawn point's event at random
		StartBattle();
		ClearSpawns();
		QuietFrame();
		foreach (string table in new[] { "Barrier", "Drop" })
		{
			string file = Database.cachePath + table + ".bytes";
			// Keeps only the even-indexed rows of each cached table and writes them back. Some
			// spawn points of the segment then name a barrier or drop the tables no longer hold.
			var rows = GenericHelper.ReadGc(file).Where((row, i) => i % 2 == 0).ToList();
			using (Stream s = File.Create(file)) ProtoBuf.Serializer.Serialize(s, rows);
		}
		MapScript map = MapLoop.instance.GetCurrentMapScript();
		map.ConcreteEntry();
		// At least one barrier must still be placed, and every placed barrier and drop must carry
		// its data.
		Assert.NotEmpty(map.GetComponentsInChildren<Barrier>(true));
		Assert.All(map.GetComponentsInChildren<Barrier>(true), b => Assert.NotNull(b.barrierData));
		Assert.All(map.GetComponentsInChildren<Drop>(true), d => Assert.NotNull(d.dropData));
	}

	[Fact]
	public void AStarIsCollectedOnlyWhenThePlayerRunsThroughItAndCountsForTheStarMission()
	{
		StartBattle();
		ClearSpawns();
		int score = GameScore.score, stars = GameDataMng.UserInfo.userMissions[3].Completion; // MissionConfig 3: Star
		// Only the star in the player's lane is collected: score rises by 5 and stars by 1. The
		// one 4 to the side stays in place.
		Drop aside = SpawnDrop("DP_Star", Ahead(5) + player.transform.right * 4f);
		SpawnDrop("DP_Star", Ahead(5));
		Engine.Seconds(1.5f);
		Assert.Equal(score + 5, GameScore.score);
		Assert.Equal(1, GameScore.stars);
		Assert.True(aside != null);

		ClearSpawns();
		// Killing the player with hp at 1 ends the run. At the results, the star mission's saved
		// completion has grown by one.
		GameScore.hp = 1f;
		player.SendMessage("OnDamage", 50f);
		Until(() => MenuGame.Shown("PanelFinal"), 600);
		Assert.Equal(stars + 1, GameDataMng.UserInfo.userMissions[3].Completion);
		Assert.Empty(Debug.Exceptions);
	}
}
