using System.Collections.Generic;

public class BarrierDB
{
    public Dictionary<string, BarrierData> barrierData;

    /// <summary>
    /// One row per barrier, keyed by name (the BR_* names of the MapEvent formulas). A duplicate
    /// name throws from Dictionary.Add.
    /// </summary>
    public BarrierDB(List<DataConfig> list_gc)
    {
        barrierData = new Dictionary<string, BarrierData>(list_gc.Count);
        foreach (DataConfig gc in list_gc)
        {
            BarrierData data = new BarrierData(gc);
            barrierData.Add(data.name, data);
        }
    }

    /// <summary>
    /// Returns null for an unknown name.
    /// </summary>
    public BarrierData getBarrierData(string id)
    {
        BarrierData data;
        if (id != null && barrierData.TryGetValue(id, out data))
        {
            return data;
        }
        return null;
    }

    /// <summary>
    /// Scales every barrier by the endless-mode loop level (1 restores the table values).
    /// </summary>
    public void UpdateDataByMapLevel(float level)
    {
        foreach (KeyValuePair<string, BarrierData> pair in barrierData)
        {
            pair.Value.UpdateDataByMapLevel(level);
        }
    }

    public override string ToString()
    {
        string str = string.Empty;
        foreach (KeyValuePair<string, BarrierData> pair in barrierData)
        {
            str += pair.Value + "\n";
        }
        return str;
    }
}
