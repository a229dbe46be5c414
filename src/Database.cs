/*
 * Loads the game's configuration tables at startup into a lazily created shared instance. myInit
 * first copies the bundled tables from Resources into the temporary cache folder. Each init method
 * then reads its copied .bytes file with GenericHelper.ReadGc and turns the rows into either a
 * property on this object or a dictionary on GameDataMng.GameInfo. The copy step must come before
 * the reads, because every reader takes its file from cachePath. When a reader returns null, that
 * table is skipped and whatever value was there before stays in place.
 */
using Assets.Scripts.Common.GameInfo.InfoGame;
using Assets.Scripts.InfoGame;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Databases/Database")]
public class Database
{
	private static Database m_instance;
    static public Database instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Database();
            }
            return m_instance;
        }
    }

	/// <summary>
	/// These are static and set by myInit. Both end with a separator string, and file names are
	/// appended to them directly.
	/// </summary>
	public static string cachePath { get; set; }
	public static string docPath { get; set; }

    public SystemData systemData { get; set; }
    public PlayerDB playerDB { get; set; }
    public WeaponDB weaponDB { get; set; }
    public SkillDB skillDB { get; set; }
    public MapEventDB mapEventDB { get; set; }
    public BarrierDB barrierDB { get; set; }
    public DropDB dropDB { get; set; }
    public MissionConfigDB missionConfigDB { get; set; }
    public MapConfigDB mapConfigDB { get; set; }
    public MilestoneConfigDB milestoneConfigDB { get; set; }

	public void myInit()
	{
		cachePath = Application.temporaryCachePath;
		docPath = Application.persistentDataPath;
		// The check looks for the two-character suffix, so a path ending in a single slash still
		// gets "//" appended.
		if (!docPath.EndsWith("//"))
			docPath += "//";
		if (!cachePath.EndsWith("//"))
			cachePath += "//";
		Debug.Log("cachePath = " + cachePath);
		Debug.Log("docPath = " + docPath);
		// The calls below fill the tables in order. Several write into GameDataMng.GameInfo
		// dictionaries keyed by id, so a repeated id within one table makes Dictionary.Add throw,
		// and the remaining loads do not run.
		CopyGCS();
		// 0
		initSystem();
		// 1
		initPlayer();
		// 2
		initRoleUpdateConfig();
		// 3
		initWeapon();
		// 4
		initWeaponUpgradeConfig();
		// 5
		initSkill();
		// 6
		initMapEvent();
		// 7
		initBarrier();
		// 8 
		initDrop();
        // 9
        initBullet();
        // 10
        initShortPort();
        // 11
        initBoss();
		// 12
		initMissionConfig();
		// 13
		initMapConfig();
		// 14
		initMilestoneConfig();
		// 15
		initItemConfig();
		//16
		initLoginRewordConfig();
		//17
		initChargeConfig();
		//18
		initNoticeConfig();
		//19
		initDrawConfig();
		//20
		initTrackConfig();
		//stg1
		initStageMissionConfig();
		//stg2
		initStageFiniteConfig();
	}

	/// <summary>
	/// 拷贝gcs文件到手机
	/// </summary>
	private void CopyGCS()
	{
		// This is the bundled version of the tables. Its text must parse as an integer, or
		// int.Parse throws.
		string filename = cachePath + "index.bytes";
		TextAsset serverVersion = Resources.Load<TextAsset>("gcs/index");
		int newVersion = int.Parse(serverVersion.text);
		int localVersion = 0;

		// When a cached index exists it is overwritten with 0, so localVersion is 0 in both
		// branches. The copy below therefore runs whenever the bundled version is above 0; for
		// example, bundled 3 > 0 copies every listed table.
		if (File.Exists(filename))
		{
			// 调试代码留着，可以强制重新拷贝配置表
			string versinon = "0";
			File.WriteAllText(filename, versinon);
			localVersion = int.Parse(versinon);
		}

		if (newVersion > localVersion)
		{
			// Every file that an init method reads from cachePath has to be listed here, or its
			// cached copy is never refreshed.
			CopyGC("index");
			CopyGC("System");
			CopyGC("Player"); 
			CopyGC("RoleUpgrade");
			CopyGC("Weapon");
			CopyGC("WeaponUpgrade");
			CopyGC("Skill");
			CopyGC("MapEvent");
			CopyGC("Barrier");
			CopyGC("Drop");
            CopyGC("Bullet");
            CopyGC("ShootPort");
            CopyGC("Enemy");
			CopyGC("MissionConfig");
			CopyGC("MapConfig");
			CopyGC("MilestoneConfig");
			CopyGC("LoginConfig");
			CopyGC("ItemConfig");
			CopyGC("ChargeConfig");
			CopyGC("NoticeConfig");
			CopyGC("DrawConfig");
			CopyGC("TrackConfig");
			CopyGC("StageMission");
			CopyGC("StageFinite");
		}
	}

	private void CopyGC(string filename)
	{
		// The file keeps the same name plus .bytes: "Weapon" is read from Resources gcs/Weapon and
		// written to cachePath + Weapon.bytes.
		string copyPath = cachePath + filename + ".bytes";
		string readPath = "gcs/" + filename;
		if (File.Exists(copyPath))
		{
			File.Delete(copyPath);
		}

		// If no resource matches the name, Resources.Load returns null and reading bytes throws.
		byte[] bytes = Resources.Load<TextAsset>(readPath).bytes;
		File.WriteAllBytes(copyPath, bytes);
	}

	
	private void initSystem()
	{
		// Each simple loader follows this shape: read the rows, and only on a non-null result
		// replace the property with a new DB built from them.
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "System.bytes");
		if (dataconfigs != null)
		{
			systemData = new SystemData(dataconfigs);
		}
	}

	private void initPlayer()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "Player.bytes");
		if (dataconfigs != null)
		{
			playerDB = new PlayerDB(dataconfigs);
		}
	}

	private void initWeapon()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "Weapon.bytes");
		if (dataconfigs != null)
		{
			weaponDB = new WeaponDB(dataconfigs);
		}
	}

	public void initWeaponUpgradeConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "WeaponUpgrade.bytes");
		if (dataconfigs != null)
		{
			// The dictionary is replaced only when the file was read, so a failed read keeps the
			// previous map.
			GameDataMng.GameInfo.WeaponUpgradeConfigs = new Dictionary<int, WeaponUpgradeConfig>();
			for (int i = 0; i < dataconfigs.Count; )
			{
				DataConfig dataconfig = dataconfigs[i];
				int WeaponId = int.Parse(dataconfig.data[0]);
				// A negative id in column 0 here is a level row with no weapon row before it: it
				// is skipped.
				if (WeaponId >= 0)
				{			
					// The constructor receives i by reference, and this loop advances i only
					// through it. The constructor must therefore move i past the rows it consumed:
					// a weapon row plus the level rows after it.
					WeaponUpgradeConfig rdconfig = new WeaponUpgradeConfig(dataconfigs, ref i);
					GameDataMng.GameInfo.WeaponUpgradeConfigs.Add(rdconfig.WeaponID, rdconfig);
				}
				else
				{
					i++;
				}
			}
		}
	}

	private void initSkill()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "Skill.bytes");
		if (dataconfigs != null)
		{
			skillDB = new SkillDB(dataconfigs);
		}
	}

	private void initMapEvent()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "MapEvent.bytes");
		if (dataconfigs != null)
		{
			mapEventDB = new MapEventDB(dataconfigs);
		}
	}

	private void initBarrier()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "Barrier.bytes");
		if (dataconfigs != null)
		{
			barrierDB = new BarrierDB(dataconfigs);
		}
	}

	private void initDrop()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "Drop.bytes");
		if (dataconfigs != null)
		{
			dropDB = new DropDB(dataconfigs);
		}
	}

    private void initBullet()
    {
        // Unlike the table loaders above, this dictionary is reset before the read, so a missing
        // or unreadable file leaves it empty rather than stale.
        GameDataMng.GameInfo.BulletsConfig = new Dictionary<int, BulletGameInfo>();
        List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "Bullet.bytes");
        if (dataconfigs != null)
        {
            foreach (DataConfig dataconfig in dataconfigs)
            {
                BulletGameInfo gameInfo = new BulletGameInfo();
                int pointer = 0;
                // Columns are taken strictly by position: 0 id, 1 type, 2 aim type, 3 damage, 4-6
                // speed x/y/z, 7 explode range, 8 model, 9 fx_target, 10 fx_explode. A row shorter
                // than 11 columns throws.
                gameInfo.ID = int.Parse(dataconfig.data[pointer++]);
                gameInfo.type = int.Parse(dataconfig.data[pointer++]);
                gameInfo.aimType = int.Parse(dataconfig.data[pointer++]);
                gameInfo.damage = int.Parse(dataconfig.data[pointer++]);
                gameInfo.SpeedX = float.Parse(dataconfig.data[pointer++]);
                gameInfo.SpeedY = float.Parse(dataconfig.data[pointer++]);
                gameInfo.SpeedZ = float.Parse(dataconfig.data[pointer++]);
                gameInfo.explode_range = float.Parse(dataconfig.data[pointer++]);
                gameInfo.model = dataconfig.data[pointer++];
                gameInfo.fx_target = dataconfig.data[pointer++];
                // The last column is read without advancing pointer, since nothing follows it.
                gameInfo.fx_explode = dataconfig.data[pointer];
                GameDataMng.GameInfo.BulletsConfig.Add(gameInfo.ID, gameInfo);
            }
        }
    }

    private void initShortPort()
    {
        GameDataMng.GameInfo.PortsConfig = new Dictionary<int, PortGameInfo>();
        List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "ShootPort.bytes");
        if (dataconfigs != null)
        {
            foreach (DataConfig dataconfig in dataconfigs)
            {
                PortGameInfo gameInfo = new PortGameInfo();
                int pointer = 0;
                // Rows have eight positional columns, with the id first and the angle speed last.
                // The id keys the map.
                gameInfo.ID = int.Parse(dataconfig.data[pointer++]);
                gameInfo.type = int.Parse(dataconfig.data[pointer++]);
                gameInfo.interval = float.Parse(dataconfig.data[pointer++]);
                gameInfo.duration = float.Parse(dataconfig.data[pointer++]);
                gameInfo.bID = int.Parse(dataconfig.data[pointer++]);
                gameInfo.range = float.Parse(dataconfig.data[pointer++]);
                gameInfo.arryCnt = int.Parse(dataconfig.data[pointer++]);
                gameInfo.angleSpeed = float.Parse(dataconfig.data[pointer]);
                GameDataMng.GameInfo.PortsConfig.Add(gameInfo.ID, gameInfo);
            }
        }
    }

    private void initBoss()
    {
        GameDataMng.GameInfo.BossesConfig = new Dictionary<int, BossGameInfo>();
        List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "Enemy.bytes");
        if (dataconfigs != null)
        {
            foreach (DataConfig dataconfig in dataconfigs)
            {
                // The BossGameInfo constructor parses each row entirely, and its ID keys the map.
                BossGameInfo bossinfo = new BossGameInfo(dataconfig);
                GameDataMng.GameInfo.BossesConfig.Add(bossinfo.ID, bossinfo);
            }
        }
    }

	private void initMissionConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "MissionConfig.bytes");
		if (dataconfigs != null)
		{
			missionConfigDB = new MissionConfigDB(dataconfigs);
		}
	}

	public void initMapConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "MapConfig.bytes");
		if (dataconfigs != null)
		{
			mapConfigDB = new MapConfigDB(dataconfigs);
		}
	}

	public void initMilestoneConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "MilestoneConfig.bytes");
		if (dataconfigs != null)
		{
			milestoneConfigDB = new MilestoneConfigDB(dataconfigs);
		}
	}

	public void initLoginRewordConfig()
	{
		// This loader and the similar ones below add into dictionaries already held by
		// GameDataMng.GameInfo without clearing them. Those dictionaries must start empty: running
		// a loader again repeats the keys, and Add throws.
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "LoginConfig.bytes");
		if (dataconfigs != null)
		{
			foreach (var dataconfig in dataconfigs)
			{
				LoginRewordConfig rdconfig = new LoginRewordConfig(dataconfig);
				// Rows are keyed by day, so each day may appear only once.
				GameDataMng.GameInfo.LoginRewardConfig.Add(rdconfig.Day, rdconfig);
			}
		}
	}
	public void initItemConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "ItemConfig.bytes");
		if (dataconfigs != null)
		{
			foreach (var dataconfig in dataconfigs)
			{
				ItemConfig itemconfig = new ItemConfig(dataconfig);
				GameDataMng.GameInfo.ItemConfig.Add(itemconfig.ID, itemconfig);
			}
		}
	}
	public void initChargeConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "ChargeConfig.bytes");
		if (dataconfigs != null)
		{
			foreach (DataConfig dataconfig in dataconfigs)
			{
				ChargeConfig chconfig = new ChargeConfig(dataconfig);
				GameDataMng.GameInfo.ChargeConfig.Add(chconfig.ID, chconfig);
			}
		}
	}
	public void initNoticeConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "NoticeConfig.bytes");
		if (dataconfigs != null)
		{
			foreach (DataConfig dataconfig in dataconfigs)
			{
				NoticeConfig noconfig = new NoticeConfig(dataconfig);
				GameDataMng.GameInfo.NoticeConfig.Add(noconfig.ID, noconfig);
			}
		}
	}
	public void initRoleUpdateConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "RoleUpgrade.bytes");
		if (dataconfigs != null)
		{
			GameDataMng.GameInfo.RoleUpgradeConfigs = new Dictionary<int, RoleUpgradeConfig>();
			// This uses the same grouped layout as the weapon upgrades. A non-negative id in
			// column 0 starts a group that the RoleUpgradeConfig constructor consumes through ref
			// i, and a row with a negative id on its own is skipped.
			for (int i = 0; i < dataconfigs.Count; )
			{
				DataConfig dataconfig = dataconfigs[i];
				int RolrId = int.Parse(dataconfig.data[0]);
				if (RolrId >= 0)
				{
					RoleUpgradeConfig rdconfig = new RoleUpgradeConfig(dataconfigs, ref i);
					GameDataMng.GameInfo.RoleUpgradeConfigs.Add(rdconfig.RoleID, rdconfig);
				}
				else
				{
					i++;
				}
			}
		}
	}

	public void initDrawConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "DrawConfig.bytes");
		if (dataconfigs != null)
		{
			foreach (DataConfig dataconfig in dataconfigs)
			{
				DrawConfig drconfig = new DrawConfig(dataconfig);
				GameDataMng.GameInfo.DrawConfig.Add(drconfig.ID, drconfig);
			}
		}
	}

	private void initTrackConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "TrackConfig.bytes");
		if (dataconfigs != null)
		{
			foreach (DataConfig dataconfig in dataconfigs)
			{
				TrackConfig drconfig = new TrackConfig(dataconfig);
				GameDataMng.GameInfo.TrackConfig.Add(drconfig.ID, drconfig);
			}
		}
	}
	private void initStageMissionConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "StageMission.bytes");
		if (dataconfigs != null)
		{
			// There is no id check here. Every row is handed to the StageMissionDB constructor,
			// and the loop ends only once the constructor has moved i to the end of the list.
			for (int i = 0; i < dataconfigs.Count; )
			{
				StageMissionDB dbconfig = new StageMissionDB(dataconfigs, ref i);
				GameDataMng.GameInfo.StageMissionConfigs.Add(dbconfig.id, dbconfig);
			}
		}
	}
	/// <summary>
	/// 限时“活动关”
	/// </summary>
	private void initStageFiniteConfig()
	{
		List<DataConfig> dataconfigs = GenericHelper.ReadGc(cachePath + "StageFinite.bytes");
		if (dataconfigs != null)
		{
			// This follows the same contract as the stage missions: StageConfig consumes a group
			// of rows through ref i and is keyed by its stageId.
			for (int i = 0; i < dataconfigs.Count; )
			{
				StageConfig dbconfig = new StageConfig(dataconfigs, ref i);
				GameDataMng.GameInfo.StageFiniteConfigs.Add(dbconfig.stageId, dbconfig);
			}
		}
	}
}
