/*
 * Holds one player's saved profile: currencies, energy, weapons, items, roles, missions, stage
 * progress, sign-in and guide state. Save writes the whole object as JSON through LitJson's
 * JsonMapper. Load reads it back or, when no save exists, builds a new profile from the config
 * tables. Diamonds are split into a raw count and a delay that the Diamond getter subtracts, so
 * the two must change together. Several stage and weapon lookups read the global
 * GameDataMng.UserInfo instead of this instance.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UserInfo
{
	public int ID = 0;

	public string Account;

	public string sid = string.Empty;

	public string NickName = string.Empty;

	public int Level = 1;

	public int Exp = 0;

	public int Score = 0;

	public int Gold = 1500;

	/// <summary>
	/// Raw diamond count; readers see it through Diamond, less diamondDelay.
	/// </summary>
	private int diamond = 50;

	public int Rank = 10000;

	public int LastLoginTime = 0;

	public int SignInDays = 0;

	public int LastDrawTime = 0;

	// The password's hash (Account/Loading); empty for an account made without one.
	public string PasswordHash = string.Empty;

	public int MainWeapon = 0;

	public int SubWeapon = 0;

	public int RoleSelected = 0;

	public Dictionary<int, WeaponInfo> userWeapons = new Dictionary<int, WeaponInfo>();

	public Dictionary<int, int> userItems = new Dictionary<int, int>();

	public Dictionary<int, RoleInfo> userRoles = new Dictionary<int, RoleInfo>();

	public Dictionary<int, MissionInfo> userMissions = new Dictionary<int, MissionInfo>();

	public Dictionary<int, LoginInfo> loginInfos = new Dictionary<int, LoginInfo>();

	public Dictionary<int, Guide> guideInfo = new Dictionary<int, Guide>();

	private EnergyHelper energyHelper = new EnergyHelper();

	public Dictionary<int, string> MileageList = new Dictionary<int, string>();

	public int Mileages = 0;

	public StageModeType StageMode;

	public int StageIdSelected = 1;

	public Dictionary<int, StageMissionInfo> StageMission = new Dictionary<int, StageMissionInfo>();

	/// <summary>
	/// Amount hidden from Diamond; DiamondDelay and UseDiamond keep it at 0 or above.
	/// </summary>
	private int diamondDelay = 0;

	public int freeMotorFlag;

	public int freeFlyingFlag;

	public int firstPayFlag;

	public int actionTypeNum;

	public int actionEndTime;

	private Dictionary<int, RankInfo> rankList = new Dictionary<int, RankInfo>();

	public UserInfo()
	{
	}

	/// <summary>
	/// Builds a fresh profile: weapon 0, one role per shoot-data entry, the type-0 missions and one
	/// entry per finite stage. The last unlocked role in enumeration order ends up selected, at
	/// level 1.
	/// </summary>
	public UserInfo(string account)
	{
		Account = account;
		AddWeapon(WeaponInfo.Create(0));
		foreach (KeyValuePair<int, PlayerData> shoot in Database.instance.playerDB.shootData)
		{
			PlayerData playerData = shoot.Value;
			RoleInfo roleInfo = new RoleInfo
			{
				ID = playerData.id,
				Level = 0,
				IsLock = (playerData.locked ? 1 : 0)
			};
			roleInfo.UpgradeItem = roleInfo.GetUpgradeConfig().BaseItem;
			roleInfo.UpgradePrice = roleInfo.GetUpgradeConfig().BasePrice;
			if (roleInfo.IsUnLock())
			{
				RoleSelected = playerData.id;
				roleInfo.Level++;
			}
			userRoles.Add(roleInfo.ID, roleInfo);
		}
		foreach (KeyValuePair<int, MissionConfig> mission in Database.instance.missionConfigDB.MissionConfigData)
		{
			MissionConfig missionConfig = mission.Value;
			if (missionConfig.type == 0)
			{
				userMissions.Add(missionConfig.id, new MissionInfo
				{
					ID = missionConfig.id
				});
			}
		}
		foreach (KeyValuePair<int, StageConfig> stage in GameDataMng.GameInfo.StageFiniteConfigs)
		{
			// Stage 1 starts with locked at 1, the same value SetStageMissionLock gives the stage
			// after a given one.
			if (stage.Key == 1)
			{
				StageMission.Add(stage.Key, new StageMissionInfo
				{
					stageId = stage.Key,
					locked = 1
				});
			}
			else
			{
				StageMission.Add(stage.Key, new StageMissionInfo
				{
					stageId = stage.Key
				});
			}
		}
		// Seeds the seven day entries that sign-in uses.
		ClearLoginInfos();
	}

	public int Diamond
	{
		get
		{
			// For example, raw 80 with delay 30 reads 50; with delay 100 it reads 0, not -70.
			return Mathf.Max(0, diamond - diamondDelay);
		}
		set
		{
			diamond = value;
		}
	}

	public int Energy
	{
		get
		{
			return energyHelper.Energy;
		}
		set
		{
			energyHelper.Energy = value;
		}
	}

	public int LastEnergyTime
	{
		get
		{
			return energyHelper.LastTime;
		}
		set
		{
			energyHelper.LastTime = value;
		}
	}

	/// <summary>
	/// Both accessors clamp to 0, so a negative value never reaches the Diamond subtraction.
	/// </summary>
	public int DiamondDelay
	{
		get
		{
			if (diamondDelay < 0)
			{
				diamondDelay = 0;
			}
			return diamondDelay;
		}
		set
		{
			diamondDelay = ((value >= 0) ? value : 0);
		}
	}

	public void SetRankList(Dictionary<int, RankInfo> rankList)
	{
		this.rankList = rankList;
	}

	public Dictionary<int, RankInfo> GetRankList()
	{
		return rankList;
	}

	public void AddReward(BagReward reward)
	{
		if (reward == null)
		{
			return;
		}
		foreach (KeyValuePair<int, int> item in reward.Items)
		{
			AddItem(item.Key, item.Value);
		}
	}

	public void AddGold(int gold)
	{
		Gold += gold;
	}

	/// <summary>
	/// Clamps at 0, so spending more gold than is held leaves 0.
	/// </summary>
	public void UseGold(int gold)
	{
		Gold -= gold;
		if (Gold < 0)
		{
			Gold = 0;
		}
	}

	/// <summary>
	/// Raises only the raw count; diamondDelay is untouched.
	/// </summary>
	public void AddDiamond(int diamond)
	{
		this.diamond += diamond;
	}

	/// <summary>
	/// For example, raw 100 with delay 30 shows 70. Spending 80 leaves raw 20, which is under the
	/// delay, so both become 0.
	/// </summary>
	public void UseDiamond(int diamond)
	{
		this.diamond -= diamond;
		// Checks the delayed view before its floor at 0: spending more than is shown empties the
		// balance and clears the delay.
		if (this.diamond - diamondDelay < 0)
		{
			this.diamond = 0;
			diamondDelay = 0;
		}
	}

	public void AddExp(int exp)
	{
		Exp += exp;
	}

	/// <summary>
	/// Has no lower bound, unlike UseGold.
	/// </summary>
	public void UseExp(int exp)
	{
		Exp -= exp;
	}

	/// <summary>
	/// EnergyHelper returns the new total, which is written back through the Energy setter.
	/// </summary>
	public void AddEnergy(int cnt)
	{
		Energy = energyHelper.AddEnergy(cnt);
	}

	public void UseEnergy()
	{
		UseEnergy(1);
	}

	public void UseEnergy(int cnt)
	{
		Energy = energyHelper.UseEnergy(cnt);
	}

	public int GetLastCD()
	{
		return energyHelper.GetLastCD();
	}

	/// <summary>
	/// A duplicate ID is ignored and the first WeaponInfo stays.
	/// </summary>
	public void AddWeapon(WeaponInfo weaponInfo)
	{
		if (!userWeapons.ContainsKey(weaponInfo.ID))
		{
			userWeapons.Add(weaponInfo.ID, weaponInfo);
		}
	}

	public void RemoveWeapon(WeaponInfo weaponInfo)
	{
		if (userWeapons.ContainsKey(weaponInfo.ID))
		{
			userWeapons.Remove(weaponInfo.ID);
		}
	}

	/// <summary>
	/// Reads the global profile, not this instance; returns null for an unknown ID.
	/// </summary>
	public WeaponInfo GetWeapon(int weaponID)
	{
		WeaponInfo value;
		GameDataMng.UserInfo.userWeapons.TryGetValue(weaponID, out value);
		return value;
	}

	public WeaponInfo GetCurrentWeapon()
	{
		return GetWeapon(MainWeapon);
	}

	/// <summary>
	/// Returns null for an unknown stage. The methods below dereference the result, so they throw
	/// NullReferenceException for such IDs.
	/// </summary>
	public StageMissionInfo GetStageMissionInfo(int ID)
	{
		StageMissionInfo value = null;
		GameDataMng.UserInfo.StageMission.TryGetValue(ID, out value);
		return value;
	}

	public void SetStageMissionLock(int ID)
	{
		// Acts on the next stage, so it throws when ID + 1 has no entry.
		StageMissionInfo stageMissionInfo = GetStageMissionInfo(ID + 1);
		stageMissionInfo.locked = 1;
	}

	/// <summary>
	/// Keeps the best star count; a lower result is ignored.
	/// </summary>
	public void SetStageStar(int ID, int StarNum)
	{
		StageMissionInfo stageMissionInfo = GetStageMissionInfo(ID);
		if (StarNum > stageMissionInfo.star)
		{
			stageMissionInfo.star = StarNum;
		}
	}

	public int StageMissionTimes(int ID)
	{
		StageMissionInfo stageMissionInfo = GetStageMissionInfo(ID);
		// The first check on a day other than the stored one refills the count to 5 and stamps the
		// time.
		if (!Utility.IsToday(stageMissionInfo.LastTime))
		{
			stageMissionInfo.Times = 5;
			stageMissionInfo.LastTime = Utility.GetCurrent();
		}
		return stageMissionInfo.Times;
	}

	/// <summary>
	/// Decrements with no floor and no day check.
	/// </summary>
	public void SetStageMissionTimes(int ID)
	{
		StageMissionInfo stageMissionInfo = GetStageMissionInfo(ID);
		stageMissionInfo.Times--;
	}

	public bool IsStageFirstRewarded(int id)
	{
		StageMissionInfo stageMissionInfo = GetStageMissionInfo(id);
		return stageMissionInfo.Flag == 1;
	}

	public void SetStageFirstReward(int id)
	{
		StageMissionInfo stageMissionInfo = GetStageMissionInfo(id);
		stageMissionInfo.Flag = 1;
	}

	public WeaponInfo GetMainWeapon()
	{
		return GetWeapon(MainWeapon);
	}

	/// <summary>
	/// Only unlocks the role object; userRoles is not changed.
	/// </summary>
	public void AddCharacter(RoleInfo roleInfo)
	{
		roleInfo.UnLock();
	}

	/// <summary>
	/// ID 0 is ignored; any other ID counts up by one, starting from 0.
	/// </summary>
	public void AddItem(int id)
	{
		if (id != 0)
		{
			if (userItems.ContainsKey(id))
			{
				userItems[id]++;
			}
			else
			{
				userItems[id] = 1;
			}
		}
	}

	public void AddItem(string name)
	{
		SkillDB.SkillEnum id = Database.instance.skillDB.getSkillID(name);
		AddItem((int)id);
	}

	/// <summary>
	/// Returns false and changes nothing when the item is absent or its count is 0.
	/// </summary>
	public bool UseItem(int id)
	{
		int value;
		if (userItems.TryGetValue(id, out value) && value > 0)
		{
			userItems[id]--;
			return true;
		}
		return false;
	}

	/// <summary>
	/// For example, when holding 3: num 5 fails and leaves 3, while num 3 succeeds and leaves 0.
	/// </summary>
	public bool UseItem(int id, int num)
	{
		int value;
		if (userItems.TryGetValue(id, out value) && value >= num)
		{
			userItems[id] -= num;
			return true;
		}
		return false;
	}

	public bool UseItem(SkillDB.SkillEnum id)
	{
		return UseItem((int)id);
	}

	public bool UseItem(string name)
	{
		SkillDB.SkillEnum id = Database.instance.skillDB.getSkillID(name);
		return UseItem(id);
	}

	public int GetItemNum(int id)
	{
		int result = 0;
		if (userItems.ContainsKey(id))
		{
			result = userItems[id];
		}
		return result;
	}

	public int GetItemNum(SkillDB.SkillEnum id)
	{
		return GetItemNum((int)id);
	}

	public int GetItemNum(string name)
	{
		SkillDB.SkillEnum id = Database.instance.skillDB.getSkillID(name);
		return GetItemNum(id);
	}

	public void SelectRole(int id)
	{
		RoleSelected = id;
	}

	public PlayerData GetRoleInfo(int id)
	{
		RoleInfo value;
		if (userRoles.TryGetValue(id, out value))
		{
			return value.baseData();
		}
		return null;
	}

	public RoleInfo GetOneRoleInfo(int id)
	{
		RoleInfo value;
		if (userRoles.TryGetValue(id, out value))
		{
			return value;
		}
		return null;
	}

	public RoleInfo GetCurrentRole()
	{
		return GetOneRoleInfo(RoleSelected);
	}

	/// <summary>
	/// Adds the role under its own ID, or replaces the one already there.
	/// </summary>
	public void SetOneRoleInfo(RoleInfo ri)
	{
		userRoles[ri.ID] = ri;
	}

	/// <summary>
	/// Scans linearly and returns the first role whose UI name matches, or null.
	/// </summary>
	public RoleInfo GetOneRoleInfoByName(string name)
	{
		foreach (KeyValuePair<int, RoleInfo> userRole in userRoles)
		{
			if (name == userRole.Value.GetUIName())
			{
				return userRole.Value;
			}
		}
		return null;
	}

	public PlayerData GetRoleSelected()
	{
		return GetRoleInfo(RoleSelected);
	}

	public MissionInfo GetMissionInfo(int id)
	{
		MissionInfo value;
		userMissions.TryGetValue(id, out value);
		return value;
	}

	public void ClearLoginInfos()
	{
		loginInfos.Clear();
		// Keys run from 1 to 7, one per day of the sign-in cycle.
		for (int i = 1; i < 8; i++)
		{
			loginInfos.Add(i, new LoginInfo
			{
				Day = i
			});
		}
	}

	/// <summary>
	/// Currency IDs update their own counters. Any other ID is stored under id - 9, so id 12 adds
	/// to key 3, and id 9 is dropped.
	/// </summary>
	public void AddItem(int id, int cnt)
	{
		switch (id)
		{
		case (int)ItemConfig.ItemID.Money:
			AddGold(cnt);
			break;
		case (int)ItemConfig.ItemID.Diamond:
			AddDiamond(cnt);
			break;
		case (int)ItemConfig.ItemID.PowerAdd:
			AddEnergy(cnt);
			break;
		default:
			id -= 9;
			if (id != 0)
			{
				if (userItems.ContainsKey(id))
				{
					userItems[id] += cnt;
				}
				else
				{
					userItems[id] = cnt;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Records the claimed day: SignInDays counts the days claimed in the 7-day cycle (day 7 brings
	/// it back to 0) and LastLoginTime is the claim time, which StateLoading compares with the end
	/// of today.
	/// </summary>
	public void SignIn(int day)
	{
		SignInDays = day % 7;
		LastLoginTime = Utility.GetCurrent();
		// Days outside 1 to 7 have no entry, so for them only the counters change.
		LoginInfo info;
		if (loginInfos.TryGetValue(day, out info))
		{
			info.Flag = 1;
		}
	}

	/// <summary>
	/// Returns the seconds left of a 120-second cooldown: a draw at 1000 with the time now at 1050
	/// gives 70. The value goes negative once the wait is over.
	/// </summary>
	public int GetDrawCD()
	{
		return 120 + LastDrawTime - Utility.GetCurrent();
	}

	public void Draw()
	{
		LastDrawTime = Utility.GetCurrent();
	}

	public List<Guide> GetGuideInfo()
	{
		List<Guide> list = new List<Guide>();
		foreach (KeyValuePair<int, Guide> item in guideInfo)
		{
			list.Add(item.Value);
		}
		return list;
	}

	/// <summary>
	/// The check is on values (ContainsValue), not on the id key.
	/// </summary>
	public void AddGuideInfo(Guide guideValue)
	{
		if (!guideInfo.ContainsValue(guideValue))
		{
			guideInfo.Add(guideValue.id, guideValue);
		}
	}

	public void UpdateGuideInfo(Guide guideValue)
	{
		if (guideInfo.ContainsKey(guideValue.id))
		{
			guideInfo[guideValue.id] = guideValue;
		}
	}

	/// <summary>
	/// Also returns true for an empty dictionary.
	/// </summary>
	public bool CheckGuideFinish()
	{
		foreach (KeyValuePair<int, Guide> item in guideInfo)
		{
			if (item.Value.success == 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Counts recorded guides, finished or not.
	/// </summary>
	public int GetGuideProcess()
	{
		return guideInfo.Count;
	}

	public bool CheckGuideSuccess(int guideId)
	{
		if (!guideInfo.ContainsKey(guideId))
		{
			return false;
		}
		return guideInfo[guideId].success != 0;
	}

	/// <summary>
	/// Returns the first unfinished guide in dictionary enumeration order, or null when all are
	/// done.
	/// </summary>
	public Guide GetNextGuide()
	{
		foreach (KeyValuePair<int, Guide> item in guideInfo)
		{
			if (item.Value.success == 0)
			{
				return item.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps only the best distance.
	/// </summary>
	public void SetMileages(int miles)
	{
		if (miles > Mileages)
		{
			Mileages = miles;
		}
	}

	public StageMissionDB GetStageMissionConfig(int stageId)
	{
		return GameDataMng.GameInfo.StageMissionConfigs[stageId];
	}

	public override string ToString()
	{
		// Serializes the whole object with JsonMapper; Save writes this string to the account's
		// file.
		return JsonMapper.ToJson(this);
	}

	public void Save()
	{
		GameSaveLoadMng.saveStringToFile(ToString(), Utility.GetAccountPath(Account));
	}

	public static UserInfo Load(string account)
	{
		// When the loader returns null, a new profile is built for the account from the config
		// tables.
		UserInfo userInfo = GameSaveLoadMng.loadStringFromFile<UserInfo>(Utility.GetAccountPath(account), false) ?? new UserInfo(account);
		// The save holds Diamond as shown (less the delay) and the delay itself: the raw count gets the delay back.
		userInfo.AddDiamond(userInfo.DiamondDelay);
		return userInfo;
	}

	/// <summary>
	/// Clears only Account and ID; the rest of the profile stays.
	/// </summary>
	public void Reset()
	{
		Account = string.Empty;
		ID = 0;
	}
}
