/*
 * WeaponData parses one weapon from a 36-column config row, and IsHold checks its id against
 * GameDataMng.UserInfo.userWeapons. Only id and locked are protobuf members. WeaponUpgradeConfig
 * reads one weapon's upgrade block from a shared row list: a non-negative header row, then stage
 * rows marked by a negative first column, leaving the caller's start index on the next header.
 * GetCurStage finds the stage in force at a level, and GetPrice turns the stages into the item id
 * and count for that level.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class WeaponData
{
    /// <summary>
    /// Tags 1 and 2 on id and locked mark the only serialized members; every other field comes from
    /// config.
    /// </summary>
    [ProtoMember(1)]
    public int id;
    public string name;
    public bool offHand;            //是否能副手发射
	public bool isBothShoot;		//是否炸弹类
    public bool specialWeapon;      //黑洞类武器发射一个就产生一个黑洞
    public bool isComponent;        //是否可切割
    public int hasComponent;        //可切割武器  0表示不可分割  1第一段武器    2第二段武器       主武器都为0
    public bool isMainWeapon;       //是否为主武器
    public bool isSell;             //是否为出售武器

    public float duration;          //持续时间
    public int bulletPerShell;      //每次发射子弹数
    public float damage;            //杀伤力
    public float damageMax;         //杀伤力应用 当升级时用, 最大杀伤力
    public float ammo;              //弹药量
    public float ammoMax;           //弹药上限  当弹药量等于十时，只改变上限
    public float range;             //范围
    public float coneAngle;         //扇面角度
    public float radius;            //子弹扩散范围
    public float frequency;         //射频
    public float frequencyMax;      //射频应用 当升级时用, 最小子弹射频(最大射速-最小射速)/(次数) 即应用射速
    public float gravity;           //受到重力影响倍速 (1-重力影响倍数)
    public float speed;             //子弹飞行速度
    public float speedY;            //子弹上升速度
    [ProtoMember(2)]
    public bool locked;             //是否锁定
    public int itemId;              //需要道具类型
    public int price;               //商店价格
    public string picture;
    public string prefab;           //子弹Prefab路径
	public int typeId;				//武器分类型号
	public string type;				//武器类型名称
	public string prefabUI;			//武器图标
	public string UIName;           //武器名字（文字）
    public int discount1;
    public int discount2;           //节日发生变化的武器55元价格
    public int discount3;
    public int discount4;
            
    /// <summary>
    /// Columns are read in declaration order, 36 in all; a cell that fails int, float or bool
    /// parsing throws.
    /// </summary>
    public WeaponData(DataConfig gc)
    {
        int index = 0;
        id = int.Parse(gc.data[index++]);
        name = gc.data[index++];
        offHand = bool.Parse(gc.data[index++]);
		isBothShoot = bool.Parse(gc.data[index++]);
        specialWeapon = bool.Parse(gc.data[index++]);
        isComponent = bool.Parse(gc.data[index++]);
        hasComponent = int.Parse(gc.data[index++]);
        isMainWeapon = bool.Parse(gc.data[index++]);
        isSell = bool.Parse(gc.data[index++]);

        duration = float.Parse(gc.data[index++]);
        bulletPerShell = int.Parse(gc.data[index++]);
        damage = float.Parse(gc.data[index++]);
        damageMax = float.Parse(gc.data[index++]);
        ammo = float.Parse(gc.data[index++]);
        ammoMax = float.Parse(gc.data[index++]);
        range = float.Parse(gc.data[index++]);
        coneAngle = float.Parse(gc.data[index++]);
        radius = float.Parse(gc.data[index++]);
        frequency = float.Parse(gc.data[index++]);
        frequencyMax = float.Parse(gc.data[index++]);
        gravity = float.Parse(gc.data[index++]);
        speed = float.Parse(gc.data[index++]);
        speedY = float.Parse(gc.data[index++]);
        locked = bool.Parse(gc.data[index++]);
        itemId = int.Parse(gc.data[index++]);
        price = int.Parse(gc.data[index++]);
        picture = gc.data[index++];
        prefab = gc.data[index++];
		typeId = int.Parse (gc.data[index++]);
		type = gc.data[index++];
		prefabUI = gc.data[index++];
		UIName = gc.data[index++];
        discount1 = int.Parse(gc.data[index++]);
        discount2 = int.Parse(gc.data[index++]);
        discount3 = int.Parse(gc.data[index++]);
        discount4 = int.Parse(gc.data[index]);
    }

    public WeaponData()
    {

    }

    /// <summary>
    /// True when this weapon's id is a key in GameDataMng.UserInfo.userWeapons; it reads that
    /// shared state, not the locked field.
    /// </summary>
    public bool IsHold()
    {
        return GameDataMng.UserInfo.userWeapons.ContainsKey(id);
    }
	
	/// <summary>
	/// Lists only a subset of the fields, each followed by a comma.
	/// </summary>
	public override string ToString () {
		string result = string.Empty;
		result += id + ", ";
		result += name + ", ";
		result += offHand + ", ";
		result += isBothShoot + ", ";
		result += hasComponent + ", ";
		result += isSell + ",";
		result += bulletPerShell + ", ";
		result += damage + ", ";
		result += ammoMax + ", ";
		result += range + ", ";
		result += coneAngle + ", ";
		result += radius + ", ";
		result += frequency + ", ";
		result += gravity + ", ";
		result += speed + ", ";
		result += locked + ", ";
		result += itemId + ", ";
		result += price + ", ";
		result += picture + ", ";
		result += prefab + ", ";
		result += typeId + ", ";
		result += type + ", ";
		result += prefabUI + ", ";
        result += discount1 + ", ";
        result += discount2 + ", ";
        result += discount3 + ", ";
        result += discount4 + ", ";
		return result;
	}
}


//=======================================================//
//武器升级数据定义
//==
/// <summary>
/// 配置
/// </summary>
public class WeaponUpgradeConfig
{
    public int WeaponID;    //武器ID

    public int BaseLevel;   //超过default_mount 以后开始升级 
    public int MaxLevel;    //该武器最大等级

    public int OrigID;      //初始升级基础道具ID
    public int OrigNum;     //初始升级基础道具数量

    public int MaxCost;     //升级基础道具上限

    //升级阶段的成长配置
    public Dictionary<int, WeaponUpgradeStage> StageConfigs = new Dictionary<int, WeaponUpgradeStage>();

    public WeaponUpgradeConfig()
    {
    }

    /// <summary>
    /// Rows with a non-negative first column are headers; after the id, a header's columns are
    /// OrigID, OrigNum, BaseLevel, MaxLevel and MaxCost, an order that differs from the field
    /// declarations. Rows with a negative first column are stages, and that column is only a
    /// marker. Reading stops, without consuming the row, at the first header after any stage, which
    /// leaves the caller's start index on the next weapon.
    /// </summary>
    public WeaponUpgradeConfig(List<DataConfig> gcList, ref int start)
    {
        while (start < gcList.Count)
        {
            DataConfig gc = gcList[start];
            int index = 0;
            int id = int.Parse(gc.data[index++]);

            if (id >= 0)
            {
                if (StageConfigs.Count > 0)
                {
                    return;
                }

                WeaponID = id;

                OrigID = int.Parse(gc.data[index++]);
                OrigNum = int.Parse(gc.data[index++]);
                BaseLevel = int.Parse(gc.data[index++]);
                MaxLevel = int.Parse(gc.data[index++]);
                MaxCost = int.Parse(gc.data[index++]);
            }
            else
            {
                // Stage columns after the marker: Level, added item id and count, fixed item id
                // and count, then the three growth values.
                WeaponUpgradeStage stageConfig = new WeaponUpgradeStage()
                {
                    Level = int.Parse(gc.data[index++]),
                    AddedID = int.Parse(gc.data[index++]),
                    AddedNum = int.Parse(gc.data[index++]),
                    FixedID = int.Parse(gc.data[index++]),
                    FixedNum = int.Parse(gc.data[index++]),
                    GrouthDamage = float.Parse(gc.data[index++]),
                    GrouthVolume = float.Parse(gc.data[index++]),
                    GrouthRate = float.Parse(gc.data[index++]),
                };

                // A repeated Level within one block makes Add throw.
                StageConfigs.Add(stageConfig.Level, stageConfig);
            }
            start++;
        }
    }

    //计算给定等级所需道具价格
    public bool GetPrice(int level, out int id, out int price)
    {
        // Returns false, with id and price 0, when level is below the first stage. If the current
        // stage is fixed, its fixed pair is the answer. Otherwise the stages up to the current one
        // are walked in order. A stage whose item id differs from the running id restarts the
        // price at 0, and a fixed stage sets the price. An added stage adds AddedNum per level up
        // to level, or up to the next stage, whose own count is then added or, if that stage is
        // fixed, replaces the total.
        WeaponUpgradeStage stage = GetCurStage(level);
        if (stage == null)
        {
            id = 0;
            price = 0;
            return false;
        }

        id = OrigID;
        price = 0;

        if (stage.FixedNum > 0)
        {
            id = stage.FixedID;
            price = stage.FixedNum;
        }
        else
        {
            // Key order is taken as ascending Level, matching the order in which the stage rows
            // were added.
            var levels = new List<int>(StageConfigs.Keys);
            for (var i = 0; i < levels.Count; i++)
            {
                if (levels[i] > stage.Level)
                {
                    break;
                }

                var st = StageConfigs[levels[i]];
                if (id != st.GetID())
                {
                    price = 0;
                    id = st.GetID();
                }

                if (st.IsFixed())
                {
                    price = st.FixedNum;
                }
                else
                {
                    int tmp = i + 1;
                    if (tmp < levels.Count)
                    {
                        WeaponUpgradeStage nextSt = StageConfigs[levels[tmp]];
                        if (level < nextSt.Level)
                        {
                            price += (level - st.Level) * st.AddedNum;
                        }
                        else
                        {
                            if (nextSt.IsFixed())
                            {
                                price = nextSt.GetNum();
                            }
                            else
                            {
                                // Example with stages at level 1 (AddedNum 2) and level 5
                                // (AddedNum 3), both using the same item id. Level 4 gives (4-1)*2
                                // = 6. Level 5 gives (5-1-1)*2 + 3 = 9, plus 0 from stage 5. Level
                                // 7 gives 9 + (7-5)*3 = 15.
                                price += (nextSt.Level - st.Level - 1) * st.AddedNum + nextSt.GetNum();
                            }
                        }
                    }
                    else
                    {
                        // The last stage has no upper bound, so the count keeps growing with
                        // level.
                        price += (level - st.Level) * st.AddedNum;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the last stage with Level at most level, stopping at the first larger Level, or null
    /// below the first stage; with stages at 1 and 5, level 3 gives stage 1.
    /// </summary>
    public WeaponUpgradeStage GetCurStage(int level)
    {
        WeaponUpgradeStage stage = null;
        foreach (var cfg in StageConfigs)
        {
            if (level >= cfg.Value.Level)
            {
                stage = cfg.Value;
            }
            else
            {
                break;
            }
        }
        return stage;
    }
}

//每段阶段配置
public class WeaponUpgradeStage
{
    public int Level;
    public int AddedID;
    public int AddedNum;
    public int FixedID;
    public int FixedNum;
    public float GrouthDamage;
    public float GrouthVolume;
    /// <summary>
    /// The growth values are stored per stage but are not read by GetPrice.
    /// </summary>
    public float GrouthRate;

    public WeaponUpgradeStage()
    { }

    public int GetID() { return IsFixed() ? FixedID : AddedID; }
    public int GetNum() { return IsFixed() ? FixedNum : AddedNum; }
    /// <summary>
    /// A positive FixedNum makes GetID and GetNum return the fixed pair instead of the added pair.
    /// </summary>
    public bool IsFixed() { return FixedNum > 0; }
}

//武器升级DB
public class WeaponUpgradeDB
{
    public Dictionary<int, WeaponUpgradeConfig> weaponUpgradeConfig;

    public WeaponUpgradeDB(List<DataConfig> list_gc)
    {
    }

    public WeaponUpgradeConfig GetWeaponUpgradeConfig(int weaponId)
    {
        return weaponUpgradeConfig[weaponId];
    }
}
