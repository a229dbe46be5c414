/*
 * Turns config rows into MissionConfig objects and indexes them twice, by numeric id and by name,
 * so a mission type string resolves first to an id and then to its config. Looking up a name that
 * is not present returns null instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionConfigDB
{
    public Dictionary<int, MissionConfig> MissionConfigData;
    public Dictionary<string, int> MissionConfigName;

    public MissionConfigDB(List<DataConfig> list_gc)
    {
        MissionConfigData = new Dictionary<int, MissionConfig>(list_gc.Count);
        MissionConfigName = new Dictionary<string, int>(list_gc.Count);

        foreach (DataConfig gc in list_gc)
        {
            MissionConfig config = new MissionConfig(gc);
            // Both Add calls throw on a repeated id or name, so every row needs a unique id and a
            // unique name.
            MissionConfigData.Add(config.id, config);
            MissionConfigName.Add(config.name, config.id);
        }
    }

    public MissionConfig getMissionConfigData(string  missionType)
    {
        if (MissionConfigName.ContainsKey(missionType))
        {
            return MissionConfigData[MissionConfigName[missionType]];
        }
        return null;
    }
    public override string ToString()
    {
        string result = string.Empty;
        foreach (KeyValuePair<int, MissionConfig> pair in MissionConfigData)
        {
            result += pair.Value + "\n";
        }
        return result;
    }
}
