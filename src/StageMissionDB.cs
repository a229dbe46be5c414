/*
 * Reads one stage's mission list from a shared row list. The title row holds the stage id in
 * column 0 and the first mission from column 1 on. Each directly following row whose first cell
 * contains "Mission" is read from column 0. The caller's start index ends on the first row past
 * the block, and the list always starts with the title row's entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageMissionConfig {
    public string flag;
    public string description;
    public string conditionType;
    public int conditionShow;
    public int conditionDefault;
    public int time;
    public int starOne;
    public int starTwo;
    public int starThree;
    public bool isRequirement;
    public bool isGreater;

    /// <summary>
    /// index is the first column to read; eleven consecutive columns are read from there.
    /// </summary>
    public StageMissionConfig(DataConfig gc, int index) {
        int nextIndex = index;
        flag = gc.data[nextIndex++];
        description = gc.data[nextIndex++];
        conditionType = gc.data[nextIndex++];
        conditionShow = int.Parse(gc.data[nextIndex++]);
        conditionDefault = int.Parse(gc.data[nextIndex++]);
        time = int.Parse(gc.data[nextIndex++]);
        starOne = int.Parse(gc.data[nextIndex++]);
        starTwo = int.Parse(gc.data[nextIndex++]);
        starThree = int.Parse(gc.data[nextIndex++]);
        isRequirement = bool.Parse(gc.data[nextIndex++]);
        isGreater = bool.Parse(gc.data[nextIndex++]);
    }

    public override string ToString() {
        string result = string.Empty;
        result += flag + ", ";
        result += description + ", ";
        result += conditionType + ", ";
        result += conditionShow + ", ";
        result += conditionDefault + ", ";
        result += time + ", ";
        result += starOne + ", ";
        result += starTwo + ", ";
        result += starThree + ", ";
        result += isRequirement + ", ";
        result += isGreater + "";
        return result;
    }
}

public class StageMissionDB
{
    public int id;
    public List<StageMissionConfig> stageMission;

    public StageMissionDB(List<DataConfig> list_gc, ref int start)
    {
        stageMission = new List<StageMissionConfig>();
        DataConfig gTitle = list_gc[start++];
        id = int.Parse(gTitle.data[0]);
        // Offset 1 skips the stage id in column 0.
        StageMissionConfig stageMissionTitle = new StageMissionConfig(gTitle, 1);
        stageMission.Add(stageMissionTitle);
        // For these rows column 0 is both the text being matched and the flag field.
        while (start < list_gc.Count && list_gc[start].data[0].Contains("Mission"))
        {
            DataConfig gMission = list_gc[start++];
            StageMissionConfig stageMissionResult = new StageMissionConfig(gMission, 0);
            stageMission.Add(stageMissionResult);
        }
    }

    public override string ToString()
    {
        string result = string.Empty;
        result += id + ", ";
        foreach (StageMissionConfig sm in stageMission) {
            result += sm.ToString() + "\n";
        }
        return result;
    }
}
