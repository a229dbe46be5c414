/*
 * RoleUpgradeConfig reads one role's upgrade block from a shared list of rows: a header row whose
 * first column is non-negative, then stage rows whose first column is negative. Each constructor
 * call advances the caller's start index and stops on the next header once stages exist, so
 * repeated calls walk the list block by block. GetUpgradeStage picks the stage in force at a
 * level, and RoleUpgradeStage chooses between its fixed and added cost pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 配置
/// </summary>
public class RoleUpgradeConfig
{
    public int RoleID;

    public int MaxLevel;    //该武器最大等级
    public int BaseHP;      //基础属性 生命值
    public int GrowthHP;    //每级生命成长值
    public int BaseArmor;      //基础属性 护甲值
    public int GrowthArmor;    //每级护甲成长值

    public float BaseScoreAdd;    //基础属性成长 得分加成
    public float GrowthScoreAdd;  //每级成长的 得分加成 成长值

    public float BaseExpAdd;      //基础属性成长 经验加成
    public float GrowthExpAdd;    //每级成长的 经验加成 成长值

    public float BaseSkillAdd;      //基础属性成长 技能能量加成
    public float GrowthSkillAdd;    //每级成长的 技能能量加成 成长值

    public float BaseGoldAdd;     //基础属性成长 金币掉落加成
    public float GrowthGoldAdd;   //每级成长的 金币掉落加成 成长值

    public int BaseItem;    //升级基础道具ID
    public int BasePrice;   //升级基础道具数量
    public int CostMax;     //升级基础道具上限

    //升级阶段的成长配置
    public Dictionary<int, RoleUpgradeStage> StageConfigs = new Dictionary<int, RoleUpgradeStage>();

    public RoleUpgradeConfig()
    { }

    /// <summary>
    /// Example: the rows 3,…; -1,1,…; -1,10,…; 4,… consume the first three and leave start on the
    /// role 4 header. Header rows that follow each other with no stage between them overwrite one
    /// another, and the last one wins.
    /// </summary>
    public RoleUpgradeConfig(List<DataConfig> gcList, ref int start)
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
                    // Returns without start++ so the header just read stays in place for the next
                    // config.
                    return;
                }

                RoleID = id;

                MaxLevel = int.Parse(gc.data[index++]);
                BaseHP = int.Parse(gc.data[index++]);
                GrowthHP = int.Parse(gc.data[index++]);
                BaseArmor = int.Parse(gc.data[index++]);
                GrowthArmor = int.Parse(gc.data[index++]);

                BaseScoreAdd = float.Parse(gc.data[index++]);
                GrowthScoreAdd = float.Parse(gc.data[index++]);

                BaseExpAdd = float.Parse(gc.data[index++]);
                GrowthExpAdd = float.Parse(gc.data[index++]);

                BaseSkillAdd = float.Parse(gc.data[index++]);
                GrowthSkillAdd = float.Parse(gc.data[index++]);

                BaseGoldAdd = float.Parse(gc.data[index++]);
                GrowthGoldAdd = float.Parse(gc.data[index++]);

                BaseItem = int.Parse(gc.data[index++]);
                BasePrice = int.Parse(gc.data[index++]);
                CostMax = int.Parse(gc.data[index++]);
            }
            else
            {
                // In a stage row the negative first column is only a marker; the stage fields
                // start at column 1.
                RoleUpgradeStage stageConfig = new RoleUpgradeStage()
                {
                    Level = int.Parse(gc.data[index++]),
                    AddedID = int.Parse(gc.data[index++]),
                    AddedNum = int.Parse(gc.data[index++]),
                    FixedID = int.Parse(gc.data[index++]),
                    FixedNum = int.Parse(gc.data[index++]),
                };

                // Two stage rows with the same Level in one block make Add throw.
                StageConfigs.Add(stageConfig.Level, stageConfig);
            }
            start++;
        }
    }

    /// <summary>
    /// Returns the last stage whose Level is at most level, assuming the stages were added in
    /// ascending Level; with stages at 1, 10 and 20, level 15 gives stage 10 and level 0 gives
    /// null.
    /// </summary>
    public RoleUpgradeStage GetUpgradeStage(int level)
    {
        RoleUpgradeStage stage = null;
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

public class RoleUpgradeStage
{
    public int Level;
    public int AddedID;
    public int AddedNum;
    public int FixedID;
    public int FixedNum;

    public RoleUpgradeStage()
    { }

    public int GetID() { return IsFixed() ? FixedID : AddedID; }
    public int GetNum() { return IsFixed() ? FixedNum : AddedNum; }
    /// <summary>
    /// A positive FixedNum switches GetID and GetNum to the fixed pair; zero or a negative value
    /// falls back to the added pair.
    /// </summary>
    public bool IsFixed() { return FixedNum > 0; }
}

public class RoleUpgradeDB
{
    public Dictionary<int, RoleUpgradeConfig> roleUpgradeConfig;

    public RoleUpgradeDB(List<DataConfig> list_gc)
    {

    }

    public RoleUpgradeConfig GetRoleUpgradeConfig(int roleId)
    {
        return roleUpgradeConfig[roleId];
    }
}
