using System.Collections.Generic;

public class DropDB
{
    public Dictionary<string, DropData> dropData;

    /// <summary>
    /// One row per drop, keyed by name (the non-BR_ names of the MapEvent formulas and the
    /// barrier drop lists). A duplicate name throws from Dictionary.Add.
    /// </summary>
    public DropDB(List<DataConfig> list_gc)
    {
        dropData = new Dictionary<string, DropData>(list_gc.Count);
        foreach (DataConfig gc in list_gc)
        {
            DropData data = new DropData(gc);
            dropData.Add(data.name, data);
        }
    }

    /// <summary>
    /// Returns null for an unknown or null name.
    /// </summary>
    public DropData getDropData(string id)
    {
        DropData data;
        if (id != null && dropData.TryGetValue(id, out data))
        {
            return data;
        }
        return null;
    }

    public override string ToString()
    {
        string str = string.Empty;
        foreach (KeyValuePair<string, DropData> pair in dropData)
        {
            str += pair.Value + "\n";
        }
        return str;
    }
}
