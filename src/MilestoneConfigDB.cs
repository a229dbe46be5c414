/*
 * Builds every MilestoneConfig row into a dictionary keyed by id and exposes lookup and a
 * newline-joined dump.
 */
using System;
using System.Collections.Generic;

public class MilestoneConfigDB
{
    public Dictionary<int, MilestoneConfig> MilestoneConfigData;

    public MilestoneConfigDB(List<DataConfig> list_gc)
    {
        // The capacity is preset to the row count, one entry per row.
        MilestoneConfigData = new Dictionary<int, MilestoneConfig>(list_gc.Count);
        foreach (DataConfig item in list_gc)
        {
            MilestoneConfig data = new MilestoneConfig(item);
            // Duplicate ids throw ArgumentException.
            MilestoneConfigData.Add(data.id, data);
        }
    }
    public MilestoneConfig GetMilestoneConfig(int id)
    {
        // Throws KeyNotFoundException when the id is absent.
        return MilestoneConfigData[id];
    }

    public override string ToString()
    {
        string str = string.Empty;
        foreach (KeyValuePair<int, MilestoneConfig> item in MilestoneConfigData)
        {
            str += item.Value;
            str += "\n";
        }
        return str;
    }
}
