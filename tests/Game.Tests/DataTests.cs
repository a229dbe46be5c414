/*
 * Checks that the start fills every data table, that an account survives a save and load, and the
 * energy, upgrade, draw and sign-in rules built on that data. Each test gets a new class instance,
 * so the constructor runs before each one. It clears the game's statics and every table on the
 * Database singleton, then calls MainManager.getInstance and runs one frame, so the tests check
 * tables that this start filled. Rows reads a table back from the cache folder the start copied it
 * to. Snapshot turns an account into ordered text lines, so a saved and a loaded account can be
 * compared line by line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>The start's data path (MainManager.getInstance), the account save and the rules the game rests on.</summary>
public class DataTests
{
	// EnergyHelper's rule: one point back every 360 s below the cap of 10.
	const int RefillSeconds = 360, EnergyCap = 10, Day = 24 * 60 * 60;

	public DataTests()
	{
		MenuGame.Fresh();
		// Database is a singleton that outlives Engine.Reset: empty it so this start has to fill it.
		Database db = Database.instance;
		// Every table is set to null, so the NotNull and count checks below fail if the start
		// skipped any table.
		db.systemData = null; db.playerDB = null; db.weaponDB = null; db.skillDB = null; db.mapEventDB = null;
		db.barrierDB = null; db.dropDB = null; db.missionConfigDB = null; db.mapConfigDB = null; db.milestoneConfigDB = null;
		MainManager.getInstance();
		Engine.Frame();
		// This runs in the constructor, so any exception logged during the start fails every test
		// in the class.
		Assert.Empty(Debug.Exceptions);
	}

	/// <summary>
	/// Reads the cached copy rather than the shipped file, so a test that rewrites the cache (as
	/// the upgrade test does) reads its own rows back.
	/// </summary>
	static List<DataConfig> Rows(string table) { return GenericHelper.ReadGc(Database.cachePath + table + ".bytes"); }

	[Fact]
	public void StartCopiesAndLoadsAll24TablesIntoEveryDatabase()
	{
		string[] tables = Directory.GetFiles(Path.Combine(Engine.ResourcesFolder, "gcs"), "*.bytes");
		// Exactly 24 shipped tables are expected, and each cached copy must match its source byte
		// for byte.
		Assert.Equal(24, tables.Length);
		foreach (string t in tables)
			Assert.Equal(File.ReadAllBytes(t), File.ReadAllBytes(Database.cachePath + Path.GetFileName(t)));

		Database db = Database.instance;
		GameInfo gi = GameDataMng.GameInfo;
		Assert.NotNull(db.systemData);
		// The key is the second cell of the first MapEvent row.
		Assert.NotNull(db.mapEventDB.getMapEventData(Rows("MapEvent")[0].data[1]));
		// One record a row.
		var oneRowEach = new Dictionary<string, int>
		{
			{ "Player", db.playerDB.shootData.Count }, { "Weapon", db.weaponDB.weaponData.Count },
			{ "Skill", db.skillDB.skillData.Count }, { "Barrier", db.barrierDB.barrierData.Count },
			{ "Drop", db.dropDB.dropData.Count }, { "MissionConfig", db.missionConfigDB.MissionConfigData.Count },
			{ "MilestoneConfig", db.milestoneConfigDB.MilestoneConfigData.Count },
			{ "Bullet", gi.BulletsConfig.Count }, { "ShootPort", gi.PortsConfig.Count }, { "Enemy", gi.BossesConfig.Count },
			{ "ItemConfig", gi.ItemConfig.Count }, { "LoginConfig", gi.LoginRewardConfig.Count },
			{ "ChargeConfig", gi.ChargeConfig.Count }, { "NoticeConfig", gi.NoticeConfig.Count },
			{ "DrawConfig", gi.DrawConfig.Count }, { "TrackConfig", gi.TrackConfig.Count },
		};
		// Each record count must be positive and equal its table's row count; for example, a
		// Weapon table of 12 rows loaded as 11 records fails with "Weapon: 11".
		foreach (var kv in oneRowEach)
			Assert.True(kv.Value > 0 && kv.Value == Rows(kv.Key).Count, kv.Key + ": " + kv.Value);
		// A header row (id >= 0) and its stage rows.
		Assert.Equal(Rows("RoleUpgrade").Count(r => int.Parse(r.data[0]) >= 0), gi.RoleUpgradeConfigs.Count);
		// Rows whose first cell is negative are stage rows, so only rows with an id of 0 or more
		// become configs.
		Assert.Equal(Rows("WeaponUpgrade").Count(r => int.Parse(r.data[0]) >= 0), gi.WeaponUpgradeConfigs.Count);
		Assert.NotEmpty(db.mapConfigDB.mapConfig);
		Assert.NotEmpty(gi.StageMissionConfigs);
		Assert.NotEmpty(gi.StageFiniteConfigs);
	}

	[Fact]
	public void AnUpgradeTableStartingWithALevelRowSkipsItAndLoadsTheRest()
	{
		GameInfo gi = GameDataMng.GameInfo;
		int weapons = gi.WeaponUpgradeConfigs.Count, roles = gi.RoleUpgradeConfigs.Count;
		foreach (string table in new[] { "WeaponUpgrade", "RoleUpgrade" })
		{
			List<DataConfig> rows = Rows(table);
			// Puts a copy of the first stage row (id < 0) in front, so the table opens with a
			// stage row that has no header before it. The rows are then written back with ProtoBuf
			// over the cached file.
			rows.Insert(0, rows.First(r => int.Parse(r.data[0]) < 0));
			using (Stream file = File.Create(Database.cachePath + table + ".bytes"))
				ProtoBuf.Serializer.Serialize(file, rows);
		}
		// Aside, so that a load that never ends fails here.
		Assert.True(Task.Run(() => { Database.instance.initWeaponUpgradeConfig(); Database.instance.initRoleUpdateConfig(); }).Wait(10000));
		// The counts stay the same, so the leading stage row was skipped and the rest loaded as
		// before.
		Assert.Equal(weapons, gi.WeaponUpgradeConfigs.Count);
		Assert.Equal(roles, gi.RoleUpgradeConfigs.Count);
	}

	[Fact]
	public void ACsvLineSplitsQuotedCellsEmptyOrUnclosedLikePlainOnes()
	{
		string folder = Engine.ResourcesFolder;
		// Points the resources folder at an empty new folder so ReadCSV reads only the file
		// written below; the finally block restores it for later tests.
		Engine.ResourcesFolder = MenuGame.NewFolder();
		try
		{
			Directory.CreateDirectory(Path.Combine(Engine.ResourcesFolder, "documents"));
			File.WriteAllText(Path.Combine(Engine.ResourcesFolder, "documents", "cells.txt"),
				"\"王,李\",张,\"说\"\"好\"\"\"\n\"\",赵\n孙,\"钱,周\n");
			List<List<string>> lines = null;
			// Aside, so that a line that never ends fails here.
			Assert.True(Task.Run(() => lines = GenericHelper.ReadCSV("documents/cells")).Wait(10000));
			Assert.Equal(new[] { "王,李", "张", "说\"好\"" }, lines[0]);
			Assert.Equal(new[] { "", "赵" }, lines[1]);
			// The unclosed quote keeps its comma and stops at the line end instead of taking in
			// the lines after it.
			Assert.Equal(new[] { "孙", "钱,周" }, lines[2]);
		}
		finally
		{
			Engine.ResourcesFolder = folder;
		}
	}

	/// <summary>
	/// Assert.Equal compares these lines in order, so the loaded dictionaries must enumerate in the
	/// same order as the saved ones.
	/// </summary>
	static IEnumerable<string> Snapshot(UserInfo u)
	{
		foreach (RoleInfo r in u.userRoles.Values) yield return $"role {r.ID} {r.Level} {r.IsLock} {r.UpgradeItem} {r.UpgradePrice}";
		foreach (MissionInfo m in u.userMissions.Values) yield return $"mission {m.ID} {m.Completion} {m.LastTime}";
		foreach (StageMissionInfo s in u.StageMission.Values) yield return $"stage {s.stageId} {s.locked} {s.star} {s.Times} {s.Flag}";
		foreach (LoginInfo l in u.loginInfos.Values) yield return $"login {l.Day} {l.Flag}";
		yield return $"user {u.Account} {u.RoleSelected} {u.Energy} {u.LastEnergyTime} {u.SignInDays} {u.LastLoginTime} {u.Diamond} {u.DiamondDelay}";
	}

	[Fact]
	public void NewAccountSavedAndLoadedKeepsItsRolesMissionsAndStages()
	{
		UserInfo user = GameDataMng.UserInfo = new UserInfo("tester");
		Assert.Equal(Database.instance.playerDB.shootData.Keys, user.userRoles.Keys);
		Assert.Equal(Database.instance.missionConfigDB.MissionConfigData.Values.Where(m => m.type == 0).Select(m => m.id), user.userMissions.Keys);
		Assert.Equal(GameDataMng.GameInfo.StageFiniteConfigs.Keys, user.StageMission.Keys);

		// Change each part, so that a load falling back to a new account shows.
		user.GetCurrentRole().AddOneLevel();
		// First throws if every role is already unlocked, so a new account needs at least one
		// locked role.
		user.userRoles.Values.First(r => !r.IsUnLock()).UnLock();
		user.userMissions.Values.First().Completion = 3;
		user.SetStageStar(1, 2);
		user.SetStageMissionLock(1);
		user.StageMissionTimes(1);
		user.SignIn(1);
		user.UseEnergy(2);
		user.DiamondDelay = 30; // a ride bought in battle, held back till the server settles it: 20 shown
		user.Save();

		UserInfo loaded = UserInfo.Load("tester");
		Assert.Equal(Snapshot(user), Snapshot(loaded));
		Assert.Empty(Debug.Exceptions);
	}

	[Fact]
	public void ASaveCutShortBeforeItReplacedTheOldFileLoadsTheNewerData()
	{
		UserInfo user = new UserInfo("tester");
		user.Gold = 1;
		user.Save();
		// The next save wrote its temp file and stopped before the old save was replaced.
		user.Gold = 2;
		string temp = GameSaveLoadMng.getTempPath(Utility.GetAccountPath("tester"));
		File.WriteAllText(temp, user.ToString());

		// The temp file holds Gold 2 and the save holds 1, so the load reads the temp file.
		Assert.Equal(2, UserInfo.Load("tester").Gold);
		Assert.False(File.Exists(temp));
		Assert.Equal(2, UserInfo.Load("tester").Gold);   // now from the save itself
	}

	[Fact]
	public void EnergyComesBackOnePointPerRefillTimeUpToTheCap()
	{
		UserInfo user = GameDataMng.UserInfo = new UserInfo("tester");
		user.UseEnergy(3);
		Assert.Equal(EnergyCap - 3, user.Energy);
		// The 2 s range covers the clock moving between UseEnergy and GetLastCD.
		Assert.InRange(user.GetLastCD(), RefillSeconds - 2, RefillSeconds);

		// Two refills and 80 s of the third have passed.
		int start = user.LastEnergyTime - 2 * RefillSeconds - 80;
		user.LastEnergyTime = start;
		Assert.Equal(EnergyCap - 1, user.Energy);
		Assert.Equal(start + 2 * RefillSeconds, user.LastEnergyTime);
		Assert.InRange(user.GetLastCD(), RefillSeconds - 82, RefillSeconds - 80);

		// A whole day is far more than the refills still missing, so energy stops at 10 and the
		// cooldown at the cap is 0.
		user.LastEnergyTime -= Day;
		Assert.Equal(EnergyCap, user.Energy);
		Assert.Equal(0, user.GetLastCD());

		// Bought energy above the cap neither refills nor drains.
		user.AddEnergy(5);
		user.LastEnergyTime -= Day;
		Assert.Equal(EnergyCap + 5, user.Energy);
	}

	[Fact]
	public void RoleStatsAndUpgradePriceFollowTheLevel()
	{
		UserInfo user = GameDataMng.UserInfo = new UserInfo("tester");
		foreach (RoleInfo role in user.userRoles.Values)
		{
			RoleUpgradeConfig c = role.GetUpgradeConfig();
			// New accounts have unlocked roles at level 1 and locked ones at level 0.
			Assert.Equal(role.IsUnLock() ? 1 : 0, role.Level);
			Assert.Equal((c.BaseItem, c.BasePrice), (role.UpgradeItem, role.UpgradePrice));
			// Locked (level 0) and level 1 show the base stats; buying a role gives it level 1 (StateCharacterUp).
			Assert.Equal((c.BaseHP, c.BaseArmor), (role.GetHp(), role.GetArmor()));
			// Mirrors a purchase: the character is added and set to level 1 before upgrading.
			if (!role.IsUnLock()) { user.AddCharacter(role); role.Level = 1; }
			while (!role.IsMaxLevel())
			{
				int item = role.UpgradeItem, price = role.UpgradePrice;
				role.AddOneLevel();
				RoleUpgradeStage stage = c.GetUpgradeStage(role.Level);
				// Stage rules, for item 1 at price 100: no stage at this level keeps (1, 100). A
				// fixed stage replaces both values. A stage with AddedID 1 and AddedNum 50 gives
				// (1, 150); with AddedID 2 it gives (2, 50).
				var expected = stage == null ? (item, price)
					: stage.IsFixed() ? (stage.FixedID, stage.FixedNum)
					: item == stage.AddedID ? (item, price + stage.AddedNum) : (stage.AddedID, stage.AddedNum);
				Assert.Equal(expected, (role.UpgradeItem, role.UpgradePrice));
				// Growth counts from level 1, so level 3 is the base plus twice the growth; score
				// and exp are compared to 3 decimals.
				int grown = role.Level - 1;
				Assert.Equal(c.BaseHP + c.GrowthHP * grown, role.GetHp());
				Assert.Equal(c.BaseArmor + c.GrowthArmor * grown, role.GetArmor());
				Assert.Equal(c.BaseScoreAdd + c.GrowthScoreAdd * grown, role.GetScoreAdd(), 3);
				Assert.Equal(c.BaseExpAdd + c.GrowthExpAdd * grown, role.GetExpAdd(), 3);
			}
			Assert.Equal(c.MaxLevel, role.Level);
			// At max level, HP and armor equal their max getters.
			Assert.Equal((role.GetHpMax(), role.GetArmorMax()), (role.GetHp(), role.GetArmor()));
		}
	}

	[Fact]
	public void ADrawGivesAPoolEntryWithAChanceOfItsWeight()
	{
		// A fixed seed makes the 200000 draws repeatable.
		Random.seed = 7;
		foreach (DrawConfig pool in GameDataMng.GameInfo.DrawConfig.Values)
		{
			// ItemIDs and ItemNums are read as parallel lists, paired by index.
			var entries = Enumerable.Range(0, pool.ItemIDs.Count).Select(i => (pool.ItemIDs[i], pool.ItemNums[i])).ToList();
			var counts = new int[entries.Count];
			const int draws = 200000;
			for (int n = 0; n < draws; n++)
			{
				int itemId = 0;
				// Draw returns the count and sets the item id through the ref argument.
				int count = Utility.Draw(pool.ID, ref itemId);
				int at = entries.IndexOf((itemId, count));
				Assert.True(at >= 0, $"pool {pool.ID} gave {itemId} x{count}");
				Assert.Contains(itemId, new[] { 1, 2, 3, 14, 15, 16, 17 }); // gold, diamonds, energy and the items the battle uses
				counts[at]++;
			}
			for (int i = 0; i < entries.Count; i++)
			{
				// Within four standard deviations of weight / TotalWeight.
				double p = pool.Weights[i] / (double)pool.TotalWeight, spread = 4 * System.Math.Sqrt(p * (1 - p) / draws);
				Assert.InRange(counts[i] / (double)draws, p - spread, p + spread);
			}
		}
		// The bag form: one entry of the pool; an unknown pool gives nothing.
		DrawConfig first = GameDataMng.GameInfo.DrawConfig.Values.First();
		// Single throws unless the bag holds exactly one entry.
		var bag = Utility.Draw(first.ID).Items.Single();
		Assert.Contains(bag.Key, first.ItemIDs);
		Assert.Empty(Utility.Draw(-1).Items);
	}

	[Fact]
	public void SignInRecordsTheDayInASevenDayCycleAndTheDayItWasTaken()
	{
		UserInfo user = GameDataMng.UserInfo = new UserInfo("tester");
		for (int day = 1; day <= 7; day++)
		{
			Assert.True(user.loginInfos[day].CanGet());
			user.SignIn(day);
			// Day 7 gives 7 % 7 = 0, so the count starts the cycle again.
			Assert.Equal(day % 7, user.SignInDays);
			Assert.False(user.loginInfos[day].CanGet());
			// StateLoading's test for "not taken today": now is past the end of the sign-in's day.
			Assert.False(Utility.GetCurrent() > Utility.TodayEndTime(user.LastLoginTime));
			// Moving the sign-in back one day puts now past the end of that day, which is how the
			// next day's sign-in shows as not taken.
			user.LastLoginTime -= Day;
			Assert.True(Utility.GetCurrent() > Utility.TodayEndTime(user.LastLoginTime));
		}
	}
}
