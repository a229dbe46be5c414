/*
 * Loads skill rows into two lookups kept in step: SkillEnum to SkillData, and name to SkillEnum.
 * Name lookups return Skill_Invalid for unknown names, and getSkillData maps Skill_Invalid to
 * null, so getSkillData(getSkillID(name)) yields null for an unknown name. Any other id missing
 * from the table makes getSkillData throw.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SkillDB
{
    /// <summary>
    /// Members take the values 0 to 9 in declaration order, and config ids are cast straight onto
    /// them, so inserting a member shifts which id means which skill.
    /// </summary>
    public enum SkillEnum : int
    {
        Skill_Invalid,
        Skill_Charge,
        Skill_PlasmaShield,
        Skill_SuperShield,
        Skill_Magnet,
        Skill_PinpointBomb,
        Skill_ChargeShort,
        Skill_ChargeLong,
        Skill_ConsumeShield,
        Skill_Random,
    };

    public Dictionary<SkillEnum, SkillData> skillData;
    private Dictionary<string, SkillEnum> nameDic;

    public class SkillData
    {
        public SkillEnum id;
        public string name;
        public int hold;
        public int use;
        public float buff;
        public float info;
        public float duration;
        public bool buyable;
        public bool collectable;
        public bool locked;
        public float unlockDiamond;
        public float unlockCoin;
        public float buyDiamond;
        public float buyCoin;
        public string showName;
        public string showIntroduction;

        /// <summary>
        /// Reads sixteen columns in this fixed order.
        /// </summary>
        public SkillData(DataConfig gc)
        {
            int index = 0;
            // The cast does not check the range: an id of 42 becomes (SkillEnum)42, which matches
            // no named member.
            id = (SkillEnum)int.Parse(gc.data[index++]);
            name = gc.data[index++];
            hold = int.Parse(gc.data[index++]);
            use = int.Parse(gc.data[index++]);
            buff = float.Parse(gc.data[index++]);
            info = float.Parse(gc.data[index++]);
            duration = float.Parse(gc.data[index++]);
            buyable = bool.Parse(gc.data[index++]);
            collectable = bool.Parse(gc.data[index++]);
            locked = bool.Parse(gc.data[index++]);
            unlockDiamond = float.Parse(gc.data[index++]);
            unlockCoin = float.Parse(gc.data[index++]);
            buyDiamond = float.Parse(gc.data[index++]);
            buyCoin = float.Parse(gc.data[index++]);
            showName = gc.data[index++];
            showIntroduction = gc.data[index++];
        }

        /// <summary>
        /// Shows only id, name, buyable and collectable, and ends with a semicolon.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            result += id + ", ";
            result += name + ", ";
            result += buyable + ", ";
            result += collectable + ";";
            return result;
        }
    }

    public SkillDB(List<DataConfig> list_gc)
    {
        skillData = new Dictionary<SkillEnum, SkillData>(list_gc.Count);

        nameDic = new Dictionary<string, SkillEnum>(list_gc.Count);
        foreach (DataConfig gc in list_gc)
        {
            SkillData skill = new SkillData(gc);
            skillData.Add(skill.id, skill);
            // Add throws on a repeated id or a repeated name.
            nameDic.Add(skill.name, skill.id);
        }
    }

    public bool hasSkill(SkillEnum id)
    {
        return skillData.ContainsKey(id);
    }

    public bool hasSkill(string name)
    {
        return nameDic.ContainsKey(name);
    }

    public SkillEnum getSkillID(string name)
    {
        SkillEnum id = SkillEnum.Skill_Invalid;

        if (nameDic.ContainsKey(name))
        {
            id = nameDic[name];
        }

        return id;
    }

    public SkillData getSkillData(SkillEnum id)
    {
        // Skill_Invalid gives null; any other id that was not loaded throws KeyNotFoundException.
        return id != SkillEnum.Skill_Invalid ? skillData[id] : null;
    }

    public override string ToString()
    {
        string result = string.Empty;
        foreach (KeyValuePair<SkillEnum, SkillData> pair in skillData)
        {
            result += pair.Value + "\n";
        }
        return result;
    }
}
