/*
 * One weighted event row: a formula such as "A:3|B|C:2" is parsed into parallel name and weight
 * lists, where a name without ':' gets weight 1. GetOneEvent then draws an index with probability
 * proportional to its weight, and the name and type accessors read that index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MapEvent
{
    public int id;
    public string formula;
    public List<string> pointNames;
    public List<int> pointWeights;
    public int totalWeight;
    public MapEvent(DataConfig gc)
    {
        // Column 0 holds the owning MapEventData id, which is why reading starts at column 1.
        int index = 1;
        id = int.Parse(gc.data[index++]);
        formula = gc.data[index++];
        AnalyseFormula();
    }
    /// <summary>
    /// 根据事件Id获取事件名称
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetEventName(int id)
    {
        // The id here is a list index, as returned by GetOneEvent, not the row id.
        return pointNames[id];
    }
    /// <summary>
    /// 根据事件Id获取事件类型BattleMap为true，通用Map为fAlse
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool GetEventType(int id)
    {
        if (pointNames[id].StartsWith("BR_"))
            return true;
        else return false;
    }

    public int GetOneEvent()
    {
        // Weighted pick: with weights 3, 1, 2 the total is 6; n = 4 skips index 0 (n becomes 1),
        // skips index 1 (n becomes 0), and returns 2.
        int n = UnityEngine.Random.Range(0, totalWeight);
        for (int i = 0; i < pointWeights.Count; i++)
        {
            if (pointWeights[i] > n)
            {
                return i;
            }

            else n -= pointWeights[i];
        }
        // Reached only when totalWeight is 0, for example an empty formula, since Random.Range(0,
        // 0) returns 0.
        return -1;

    }

    /// <summary>
    /// Characters are collected into builder; ':' ends a name and marks the next token as its
    /// weight, and '|' ends either a weight or a bare name.
    /// </summary>
    private void AnalyseFormula()
    {
        pointNames = new List<string>();
        pointWeights = new List<int>();
        totalWeight = 0;
        StringBuilder builder = null;
        string str;
        bool isWeight = false;
        foreach (char c in formula)
        {
            if (c == ':')
            {
                if (builder != null)
                {
                    str = builder.ToString();
                    pointNames.Add(str);
                    builder = null;
                }
                isWeight = true;
            }
            else if (c == '|')
            {
                if (builder != null)
                {
                    str = builder.ToString();
                    if (isWeight)
                    {
                        isWeight = false;
                        pointWeights.Add(int.Parse(str));
                    }
                    else
                    {
                        // A name ended by '|' without a ':' gets the default weight 1.
                        pointNames.Add(str);
                        pointWeights.Add(1);
                    }
                    builder = null;
                }
            }
            else
            {
                if (builder == null) builder = new StringBuilder();
                builder.Append(c);
            }
        }
        // Flushes the last token, since the formula does not need a trailing '|'.
        if (builder != null)
        {
            str = builder.ToString();
            if (isWeight)
            {
                isWeight = false;
                pointWeights.Add(int.Parse(str));
            }
            else
            {
                pointNames.Add(str);
                pointWeights.Add(1);
            }
            builder = null;
        }

        foreach (int weight in pointWeights)
        {
            totalWeight += weight;
        }
    }


    public override string ToString()
    {
        string str = string.Empty;
        str += id + " ";
        str += formula + " ";

        str += totalWeight + ";";
        return str;
    }

}
