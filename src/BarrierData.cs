using System;
using System.Collections.Generic;

/// <summary>
/// One enemy or obstacle of the Barrier table. Columns (19): name, prefab, hp, isInvincible,
/// displayDistance, attackAnimate, distance, speed, speedY, g_time, weaponCD, weaponDamage,
/// weaponInfo, weaponDistance, weaponExDamage, weaponExInfo, hasDrop, drops, config_id.
/// </summary>
public class BarrierData
{
    public string name;
    public string prefab;
    public int hp;
    public bool isInvincible;
    public float displayDistance;//出现距离
    public float attackAnimate;//攻击动画距离
    public float distance;//横向移动距离
    public float speed;//前进速度，负数朝向玩家
    public float speedY;//抛射竖直速度
    public float g_time;//到达最高点时间
    public float weaponCD;
    public float weaponDamage;
    public float weaponInfo;//子弹速度或爆炸半径
    public float weaponDistance;
    public float weaponExDamage;//导弹伤害
    public float weaponExInfo;//导弹爆炸范围
    public bool hasDrop;
    public int config_id;//boss的Enemy表Id

    private List<string> dropNames;
    private List<int> dropWeights;
    private int dropTotalWeight;
    private int baseHp;
    private float baseWeaponDamage;
    private float baseWeaponExDamage;

    /// <summary>
    /// Reads the columns in the order above. drops is "dropName:weight|dropName" like a MapEvent
    /// formula (a missing weight counts as 1, an empty cell means none); config_id is the Enemy
    /// table ID of a boss and 0 for anything else.
    /// </summary>
    public BarrierData(DataConfig gc)
    {
        int index = 0;
        name = gc.data[index++];
        prefab = gc.data[index++];
        hp = int.Parse(gc.data[index++]);
        isInvincible = bool.Parse(gc.data[index++]);
        displayDistance = float.Parse(gc.data[index++]);
        attackAnimate = float.Parse(gc.data[index++]);
        distance = float.Parse(gc.data[index++]);
        speed = float.Parse(gc.data[index++]);
        speedY = float.Parse(gc.data[index++]);
        g_time = float.Parse(gc.data[index++]);
        weaponCD = float.Parse(gc.data[index++]);
        weaponDamage = float.Parse(gc.data[index++]);
        weaponInfo = float.Parse(gc.data[index++]);
        weaponDistance = float.Parse(gc.data[index++]);
        weaponExDamage = float.Parse(gc.data[index++]);
        weaponExInfo = float.Parse(gc.data[index++]);
        hasDrop = bool.Parse(gc.data[index++]);
        AnalyseDrops(gc.data[index++]);
        config_id = int.Parse(gc.data[index]);

        baseHp = hp;
        baseWeaponDamage = weaponDamage;
        baseWeaponExDamage = weaponExDamage;
    }

    /// <summary>
    /// A weighted pick from the drop list, e.g. "DP_Star:3|DP_Emerald" gives DP_Star 3 times in 4.
    /// Returns null when the list is empty.
    /// </summary>
    public string GetOneDrop()
    {
        if (dropTotalWeight <= 0)
        {
            return null;
        }
        int n = UnityEngine.Random.Range(0, dropTotalWeight);
        for (int i = 0; i < dropWeights.Count; i++)
        {
            if (dropWeights[i] > n)
            {
                return dropNames[i];
            }
            n -= dropWeights[i];
        }
        return null;
    }

    /// <summary>
    /// 按地图轮次调整难度: hp and damage are the table values times level (1 keeps them).
    /// </summary>
    public void UpdateDataByMapLevel(float level)
    {
        hp = (int)(baseHp * level);
        weaponDamage = baseWeaponDamage * level;
        weaponExDamage = baseWeaponExDamage * level;
    }

    private void AnalyseDrops(string drops)
    {
        dropNames = new List<string>();
        dropWeights = new List<int>();
        dropTotalWeight = 0;
        foreach (string item in drops.Split('|'))
        {
            if (item.Trim().Length == 0)
                continue;
            string[] cells = item.Split(':');
            int weight = cells.Length > 1 ? int.Parse(cells[1]) : 1;
            dropNames.Add(cells[0].Trim());
            dropWeights.Add(weight);
            dropTotalWeight += weight;
        }
    }

    public override string ToString()
    {
        string str = string.Empty;
        str += name + ", ";
        str += prefab + ", ";
        str += hp + ", ";
        str += config_id + ";";
        return str;
    }
}
