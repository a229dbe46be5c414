/*
 * Holds game-wide runtime state in static fields (current selections, session, map id, map paths
 * and a boss-encounter flag) and offers static lookups that read the player's server data in
 * GameDataMng or the config tables in Database.instance. Writes to the boss flag drive the main
 * panel, calling IntoBoss only when the flag actually changes. Mission progress flows through
 * SetMission into the player's missions and, during a battle, into the battle counter and the
 * mission panel. Clear resets the selections and the boss flag, while Session and the map paths
 * keep their values.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏运行时缓冲数据
/// 主要用来保存游戏过程中的临时数据，比如角色现在装备的武器绑定等
/// 
/// 运行时数据改为服务器下发。
/// 
/// 2014/10/16
/// 
/// </summary>
public class GameRuntimeData
{
    static public int currentselectEquipment = 0;
    static public bool currentHaveMessage = false;
    static public int currentSelectPeople = 0;
    static public int Session = 0;
    static public int currentMapId = 0;  //Mapid

    static bool m_currentEncounterBoss = false;
    static public bool currentEncounterBoss
    {
        // Only transitions do anything: true to false calls IntoBoss(0, false), false to true
        // calls IntoBoss(1, true), and writing the value already held calls nothing.
        // GSPanelMain.instance must exist whenever the value changes.
        set
        {
            //boss遭遇战中   ture->false
            if (m_currentEncounterBoss && !value)
            {
                GSPanelMain.instance.IntoBoss(0, false);
            }
            //正常遭遇战       false-> ture
            if (!m_currentEncounterBoss && value)
            {
                GSPanelMain.instance.IntoBoss(1, true);
            }

            // The field is updated after the panel calls, so both checks above compare against the
            // old value.
            m_currentEncounterBoss = value;
        }
        get { return m_currentEncounterBoss; }
    }

    static public Transform[] currentMapPath;
    static public Transform[] nextMapPath;

    static public float CalculateHpMinus(float hp)
    {
        // Keeps 90 percent of the input, e.g. 200 becomes 180.
        return hp * 0.9f;
    }

    static public PlayerData GetPlayerInfo(int playerId)
    {
        return GameDataMng.UserInfo.GetRoleInfo(playerId);
    }

    static public bool isPlayerLocked(string UIPreName)
    {
        // The first role whose UI name matches decides, and IsLock equal to 1 means locked. A name
        // that matches no role counts as unlocked.
        foreach (var i in GameDataMng.UserInfo.userRoles)
        {
            if (UIPreName == i.Value.GetUIName())
                return i.Value.IsLock == 1;
        }
        return false;
    }

    //玩家拥有的道具数目
    static public int GetPlayerSkill(SkillDB.SkillEnum skillId)
    {
        return GameDataMng.UserInfo.GetItemNum(skillId);
    }

    static List<MissionConfig> missionCommon = new List<MissionConfig>();
    static public List<MissionConfig> GetMission(int missionType)
    {
        // Every call empties and refills the same list, so a list returned earlier changes too.
        // Fetch type 1, then type 2, and the first reference now holds the type 2 missions; copy
        // the result to keep it.
        missionCommon.Clear();

        foreach (var i in Database.instance.missionConfigDB.MissionConfigData)
        {
            if (i.Value.type == missionType)
                missionCommon.Add(i.Value);
        }
        return missionCommon;
    }

    /// <summary>
    /// 任务触发
    /// </summary>
    /// <param name="condition"></param>
    static public void SetMission(string condition, int number)
    {
        // Adds number to every player mission whose condition equals condition, so one event can
        // advance several missions.
        foreach (var i in GameDataMng.UserInfo.userMissions)
        {
            MissionInfo missionTemp = i.Value;
            if (i.Value.GetCondition() == condition)
            {
                missionTemp.AddCount(number);
            }
        }

        // Outside a battle BattleInfo is null and only the player's missions are counted. Inside a
        // battle the battle counter also advances, and the mission panel, when it exists, shows
        // CurrentMission.
        if (GameDataMng.BattleInfo != null)
        {
            GameDataMng.BattleInfo.AddMissionCnt(condition, number);
            if (GSPanelMission.instance != null)
            {
                GSPanelMission.instance.SetMissionNumber(GameDataMng.BattleInfo.CurrentMission);
            }
        }
    }

    #region 武器相关
    //玩家拥有的武器
    static public List<WeaponData> GetPlayerWeapons()
    {
        return new List<WeaponData>();
    }

    static public List<WeaponData> GetPlayerMainWeapons()
    {
        return new List<WeaponData>();
    }

    static public List<WeaponData> GetPlayerSubWeapons()
    {
        return new List<WeaponData>();
    }

    static public WeaponData GetWeapon(int weaponId)
    {
        // Returns the first catalog entry with this id, or null when none matches. GetWeaponData
        // gives the same result with an explicit loop.
        return Database.instance.weaponDB.weaponData.Find((weapon) =>
        {
            return weapon.id == weaponId;
        });
    }

    //拥有的id
    static public WeaponData GetWeaponData(int weaponId)
    {
        WeaponData w = null;
        for (int i = 0; i < Database.instance.weaponDB.weaponData.Count; i++)
        {
            if (Database.instance.weaponDB.weaponData[i].id == weaponId)
            {
                w = Database.instance.weaponDB.weaponData[i];
                break;
            }
        }
        return w;
    }

    static public bool IsPlayerWeapon(int weaponId)
    {
        return GameDataMng.UserInfo.userWeapons.ContainsKey(weaponId);
    }

    static public WeaponData GetPlayerWeapon(int weaponId)
    {
        return GetPlayerWeapons().Find((weapon) =>
        {
            return weapon.id == weaponId;
        });
    }

    static public WeaponData GetPlayerWeaponSelected()
    {
        // Resolves the stored main weapon id against the full catalog, and an id with no catalog
        // entry yields null.
        return Database.instance.weaponDB.weaponData.Find((weapon) =>
        {
            return weapon.id == GameDataMng.UserInfo.MainWeapon;
        });
    }

    static public WeaponData GetPlayerSubWeaponSelected()
    {
        return Database.instance.weaponDB.weaponData.Find((weapon) =>
        {
            return weapon.id == GameDataMng.UserInfo.SubWeapon;
        });
    }

    static public List<WeaponData> GetAllWeapons()
    {
        // Returns the catalog list itself, so changes a caller makes to it alter the database's
        // list.
        return Database.instance.weaponDB.weaponData;
    }

	//获取所有可以购买的武器
	 static public List<WeaponData> GetGeneralWeapons() {
		List<WeaponData> tempList = new List<WeaponData>();
		foreach(var i in GetAllWeapons()) {
            if (!i.isComponent && !i.specialWeapon)
            {
                tempList.Add(i);
            }
		}
		
		return tempList;
	}

    //商店出售武器
    static public List<WeaponData> GetWeaponsInShop()
    {
        List<WeaponData> tempList = new List<WeaponData>();
        foreach (var i in GetAllWeapons())
        {
            // This filter is GetGeneralWeapons' filter plus isSell, so the shop list is always a
            // subset of the purchasable list.
            if (!i.isComponent && !i.specialWeapon && i.isSell)
            {
                tempList.Add(i);
            }
        }

        return tempList;
    }

    static public void SetPlayerWeaponMainSelected(int weaponId)
    {
        GameDataMng.UserInfo.MainWeapon = weaponId;
    }

    static public void SetPlayerWeaponSubSelected(int weaponId)
    {
        GameDataMng.UserInfo.SubWeapon = weaponId;
    }

    static public void AddPlayerWeapon(int weaponId)
    {
    }
    #endregion


    static public List<SkillDB.SkillData> GetAllItems()
    {
        List<SkillDB.SkillData> temp = new List<SkillDB.SkillData>();
        foreach (var i in Database.instance.skillDB.skillData)
        {
            if (i.Value.buyable)
            {
                temp.Add(i.Value);
            }
        }

        return temp;
    }

    /// <summary>
    /// 获取地图信息
    /// </summary>
    /// <param name="mapId"></param>
    /// <returns></returns>
    static public MapConfig GetMapConfigById(int mapId)
    {
        return Database.instance.mapConfigDB.GetMapConfig(mapId);
    }

    /// <summary>
    /// 武器基础数据
    /// </summary>
    /// <param name="weaponId"></param>
    /// <returns></returns>
    static public WeaponUpgradeConfig GetWeaponConfigById(int weaponId)
    {
        WeaponUpgradeConfig weaponUpgradeConfig;
        //暂时以weaponId作为key
        GameDataMng.GameInfo.WeaponUpgradeConfigs.TryGetValue(weaponId, out weaponUpgradeConfig);
        return weaponUpgradeConfig;
    }

    /// <summary>
    /// 武器等级详细信息
    /// </summary>
    /// <param name="weaponId"></param>
    /// <param name="weaponLevel"></param>
    /// <returns></returns>
    static public WeaponUpgradeStage GetWeaponLevelConfigById(int weaponId, int weaponLevel)
    {
        return null;
    }

    static public RoleUpgradeConfig GetRoleUpgradeConfigById(int roleId)
    {
        RoleUpgradeConfig roleUpgradeConfig;
        GameDataMng.GameInfo.RoleUpgradeConfigs.TryGetValue(roleId, out roleUpgradeConfig);
        return roleUpgradeConfig;
    }


    /// <summary>
    /// 将数字转换为等级
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    static public string GetLevelByNumber(int number)
    {
        // Integer division groups numbers by tens: 25 gives 2 and "B", and 65 gives 6 and "SSS".
        // 9, 70 and -15 give 0, 7 and -1, which fall to the default "C".
        int type = number / 10;
        switch (type)
        {
            case 1:
                return "C";
            case 2:
                return "B";
            case 3:
                return "A";
            case 4:
                return "S";
            case 5:
                return "SS";
            case 6:
                return "SSS";
            default:
                return "C";
        }
    }

    /// <summary>
    /// 清空数据 不清空 已经玩的游戏数据
    /// </summary>
    static public void Clear()
    {
        // Writes the backing field directly, so clearing never calls IntoBoss on the main panel,
        // even during a boss fight.
        m_currentEncounterBoss = false;

        currentHaveMessage = false;

        currentselectEquipment = 0;
        currentSelectPeople = 0;
        currentMapId = 0;

        // A new list replaces the buffer, so lists handed out before Clear keep their old missions
        // and GetMission no longer refills them.
        missionCommon = null;
        missionCommon = new List<MissionConfig>();
    }

    public MilestoneConfig GetMilestoneConfig(int id)
    {
        return Database.instance.milestoneConfigDB.GetMilestoneConfig(id);
    }
}
