/*
 * Indexes PlayerData by id: the list constructor parses each config row, the parameterless one
 * starts empty, and ToString puts each entry on its own line.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerDB
{
    public Dictionary<int, PlayerData> shootData;

    public PlayerDB(List<DataConfig> list)
    {
        shootData = new Dictionary<int, PlayerData>(list.Count);
        foreach (DataConfig gc in list)
        {
            PlayerData pd = new PlayerData(gc);
            // Dictionary.Add throws on a repeated player id.
            shootData.Add(pd.id, pd);
        }
    }

    public PlayerDB()
    {
        shootData = new Dictionary<int, PlayerData>();
    }

    public override string ToString()
    {
        string result = string.Empty;
        foreach (KeyValuePair<int, PlayerData> pair in shootData)
        {
            result += pair.Value + "\n";
        }
        return result;
    }
}
