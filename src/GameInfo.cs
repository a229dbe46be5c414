/*
 * Central registry of config tables, each a dictionary keyed by integer id. Private builders fill
 * the bullet, port and boss tables and some item and login-reward rows from literal values,
 * through Add helpers that throw if an id is repeated. Port entries refer to bullets by bID, and
 * the port side resolves that id against BulletsConfig on demand. FindItem reads the item table,
 * and Save writes the whole object out as JSON.
 */
using System.Collections.Generic;
using LitJson;

//游戏系统需要在此类进行录入初始信息
public class GameInfo
{
    /// <summary>
    /// Left null until SetMissiles creates it.
    /// </summary>
    public Dictionary<int, Assets.Scripts.InfoGame.BulletGameInfo> BulletsConfig;       //子弹
    /// <summary>
    /// Left null until SetPorts creates it.
    /// </summary>
    public Dictionary<int, Assets.Scripts.Common.GameInfo.InfoGame.PortGameInfo> PortsConfig;      //床位数据
    /// <summary>
    /// Left null until SetBossed creates it.
    /// </summary>
    public Dictionary<int, Assets.Scripts.InfoGame.BossGameInfo> BossesConfig;      //boss数据
    public Dictionary<int, ItemConfig> ItemConfig = new Dictionary<int, ItemConfig>();  //物品
    public Dictionary<int, LoginRewordConfig> LoginRewardConfig = new Dictionary<int, LoginRewordConfig>();//登入奖励
    public Dictionary<int, ChargeConfig> ChargeConfig = new Dictionary<int, ChargeConfig>();
    public Dictionary<int, NoticeConfig> NoticeConfig = new Dictionary<int, NoticeConfig>();
    public Dictionary<int, DrawConfig> DrawConfig = new Dictionary<int, DrawConfig>();//抽卡
    /// <summary>
    /// BossGameInfo resolves its track ids against this table through GameDataMng.GameInfo.
    /// </summary>
    public Dictionary<int, TrackConfig> TrackConfig = new Dictionary<int, TrackConfig>();
    public Dictionary<int, WeaponUpgradeConfig> WeaponUpgradeConfigs = new Dictionary<int, WeaponUpgradeConfig>();
    public Dictionary<int, RoleUpgradeConfig> RoleUpgradeConfigs = new Dictionary<int, RoleUpgradeConfig>();
    public Dictionary<int, StageMissionDB> StageMissionConfigs = new Dictionary<int, StageMissionDB>();
    public Dictionary<int, StageConfig> StageFiniteConfigs = new Dictionary<int, StageConfig>();
      
    public GameInfo()
    {

    }
		
	/// <summary>
	/// Builds a new bullet table; calling it again replaces any earlier one. Each row's columns
	/// follow AddBullet's parameter order, not the header comment's order.
	/// </summary>
	private void SetMissiles()
    {		
		BulletsConfig = new Dictionary<int, Assets.Scripts.InfoGame.BulletGameInfo>();
        //							        ID TYPE  AIM SPEEDX SPEEDY SPEEDZ   MODEL                                FX_EXPLODE  FX_TARGET                   range   DAMAGE
		AddBullet(1, 1, 0, 0,     0,      70f, "FX/Bullet/Helicopter_zidan", string.Empty, string.Empty,                0.6f,   100);
        AddBullet(2, 3, 0, 70,    70,     -70, "Model/HelicopterMissile/HelicopterMissile", "FX/Explode/HelicopterMissle", string.Empty,       3f,   800);

        AddBullet(3, 2, 0, 0,     70,     -17.5f, "Model/HelicopterMissile/HelicopterMissile", "FX/Explode/HelicopterMissle", "Fx/Fx_boom_tishi", 1.5f, 800);
        AddBullet(4, 3, 1, 70,    70,     -70, "Model/HelicopterMissile/HelicopterMissile", "FX/Explode/HelicopterMissle", "Fx/Fx_boom_tishi", 1.5f, 800);

        AddBullet(5, 4, 0, 0,     0,      70f, "FX/Bullet/Helicopter_zidan", string.Empty, string.Empty, 0.6f, 100);
        AddBullet(6, 5, 0, 70,    70,     70, "FX/Bullet/Helicopter_zidan", string.Empty, string.Empty, 0.6f, 100);
	}
	
	/// <summary>
	/// Each port's bID points at a BulletsConfig id; ports 1 to 6 use bullets 1 to 6 one-to-one.
	/// </summary>
	private void SetPorts()
    {
		PortsConfig = new Dictionary<int, Assets.Scripts.Common.GameInfo.InfoGame.PortGameInfo>();
        //							        ID  offset  interval     duration    model          fx_fire      bID
		AddOnePort(             		1,  0f,     0.2f,        2f,         string.Empty,   string.Empty,   1);
		AddOnePort(             		2,  0f,     0.2f,        1f,         string.Empty,   string.Empty,   2);
		// A duration of 0 with interval 1 gives PortGameInfo.repeat = 0, while port 1 (2 / 0.2)
		// gives 10.
		AddOnePort(             		3,  0f,     1f,          0f,         string.Empty,   string.Empty,   3);
        AddOnePort(                     4,  0f,     0.2f,        0.4f,       string.Empty,   string.Empty,   4);
        AddOnePort(                     5,  0f,     0.2f,        2f,         string.Empty,   string.Empty,   5);
        AddOnePort(                     6,  0f,     0.2f,        8f,         string.Empty,   string.Empty,   6);
		
	}
	
	private void SetBossed()
    {
		BossesConfig = new Dictionary<int, Assets.Scripts.InfoGame.BossGameInfo>();
		// Arguments after the model are groups: a string name followed by the ints that belong to
		// it; the trailing "end" string closes the last group, "virtical5".
		AddBoss(1, string.Empty,
            "biped_bone02", 1, 5, 6,
            "Helicopter",
            "Bone002", 2, 4,
            "Bone002(mirrored)", 2, 4,
            "virtical1", 3,
            "virtical2", 3,
            "virtical3", 3,
            "virtical4", 3,
            "virtical5", 3, "end"
        );
	}
		
    private void AddBullet(int ID, int type, int aimType, float SpeedX, float SpeedY, float SpeedZ, string model, string fx_explode, string fx_target, float explode_range, int damage)
    {
		// Type 3 bullets always get aimType 0, whatever is passed; for example bullet 4 is
		// declared with aimType 1 but stored with 0.
		if(type == 3)
		{
			//可跟踪的子弹类型
			aimType = 0;
		}
		// Dictionary.Add throws ArgumentException on a duplicate ID.
		BulletsConfig.Add(
			ID, 
            new Assets.Scripts.InfoGame.BulletGameInfo()		            
			{
                ID = ID,
                type = type,
                aimType = aimType,
                SpeedX = SpeedX,
                SpeedY = SpeedY,
                SpeedZ = SpeedZ,
                model = model,
                fx_explode = fx_explode,
                fx_target = fx_target,
                explode_range = explode_range,
                damage = damage
			});
            
			
	}
	
	private void AddOnePort(int ID, float offset, float interval, float duration, string model, string fx_fire, int bId)
    {
        PortsConfig.Add(
            ID, 
            new Assets.Scripts.Common.GameInfo.InfoGame.PortGameInfo()
            {
                ID = ID,
                Offset = offset, 
                interval = interval,
                duration = duration,
                model = model,
                fx_fire = fx_fire,
                bID = bId
            });
	}
	
	/// <summary>
	/// Walks the params: each string starts a new group and flushes the previous one into dic, and
	/// each int after a name is added as a key of the current group. Ints before the first string
	/// are ignored, and a repeated int within a group throws.
	/// </summary>
	private void AddBoss(int ID, string model, params object[] param)
    {
        var dic = new Dictionary<string, Dictionary<int, int>>();
        
        var pName = string.Empty;
        
        Dictionary<int, int> posTmp = null;
        for (int i = 0; i < param.Length; i++)
        {
            var entry = param[i];

            if (entry is int && posTmp != null)
            {
                posTmp.Add((int)entry, 0);
            }
            else if (entry is string)
            {
                if (posTmp != null)
                {
                    dic.Add(pName, posTmp);
                }
                pName = (string)entry;
                posTmp = new Dictionary<int, int>();
            }
        }
	}
    /// <summary>
    /// Creates ItemConfig rows with only ID set; name, image and description stay null.
    /// </summary>
    private void AddItem()
    {
        AddOneItem(1);
        AddOneItem(2);
        AddOneItem(14);
        AddOneItem(16);
        AddOneItem(15);
        AddOneItem(3);
    }

    private void AddOneItem(int id)
    {
        ItemConfig.Add(id, new ItemConfig() { ID = id });
    }

    private void AddLoginReword()
    {
        // Rows are day, item id, amount; for example day 3 grants 3 of item 14.
        AddOneLoginReword(1, 1, 100);
        AddOneLoginReword(2, 1, 150);
        AddOneLoginReword(3, 14, 3);
        AddOneLoginReword(4, 3, 1);
        AddOneLoginReword(5, 15, 3);
        AddOneLoginReword(6, 16, 1);
        AddOneLoginReword(7, 2, 30);
    }
    private void AddOneLoginReword(int day,int itemId,int number)
    {
        LoginRewardConfig.Add(day, new LoginRewordConfig() { Day = day, ItemID = itemId, Num = number });
    }
    /// <summary>
    /// Returns null when the id is not present, rather than throwing.
    /// </summary>
    public  ItemConfig FindItem(int id)
    {
        ItemConfig item;
        ItemConfig.TryGetValue(id, out item);
        
        return item;
    }
    public void Save()
    {
        // LitJson serializes the public fields, including every dictionary, into one string
        // written to GameInfo.bytes.
        string str = JsonMapper.ToJson(this);
        GameSaveLoadMng.saveStringToFile(str, "GameInfo.bytes");
    }
}
