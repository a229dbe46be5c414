/*
 * Indexes MapEventData blocks by id and groups their ids by name, so a caller can ask for a map
 * type and get one block at random. Each block consumes its own header and event rows from the
 * shared list.
 */
using System;
using System.Collections.Generic;
public class MapEventDB
{
    private Dictionary<int, MapEventData> eventData;
    private Dictionary<string, List<int>> nameDic;

    public MapEventDB(List<DataConfig> list_gc)
    {
        eventData = new Dictionary<int, MapEventData>();
        nameDic = new Dictionary<string, List<int>>();
        int start = 0;
        while (start < list_gc.Count)
        {
            MapEventData data = new MapEventData(list_gc, ref start);
            eventData.Add(data.id, data);
            // Several blocks may share a name; each id is appended to that name's list.
            if (nameDic.ContainsKey(data.name))
            {
                nameDic[data.name].Add(data.id);
            }
            else
            {
                nameDic[data.name] =new List<int>();
                nameDic[data.name].Add(data.id);
            }
        }
    }

    /// <summary>
    /// Picks uniformly among the blocks with this name; returns null for an unknown name.
    /// </summary>
    public MapEventData getMapEventData(string map_type)
    {
        if (nameDic.ContainsKey(map_type))
        {
            int index = UnityEngine.Random.Range(0, nameDic[map_type].Count);
            int id = nameDic[map_type][index];
            return eventData[id];
            
        }
        return null;
    }

    public override string ToString()
    {
        string str = string.Empty;
        foreach (KeyValuePair<int, MapEventData> item in eventData)
        {
            str += item.Value;
            str += "\n";
        }
        return str;
    }

}
