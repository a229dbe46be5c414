/*
 * Reads a header row (id, name, prefab, scene prefab) and then every directly following row whose
 * first column equals that id, turning each into a MapEvent. The shared start index ends just past
 * the last consumed row.
 */
using System;
using System.Collections.Generic;

public class MapEventData
{
    public int id;
    public string name;
    public string prefab;
    public string scenePrefab;
    public List<MapEvent> mapEvents;
   
    public MapEventData(List<DataConfig> list_gc, ref int start)
    {
        DataConfig gc = list_gc[start];
        int index = 0;
        id = int.Parse(gc.data[index++]);
        name = gc.data[index++];
        prefab = gc.data[index++];
        scenePrefab = gc.data[index++];
        mapEvents = new List<MapEvent>();
        // From here, index counts rows after the header, not columns.
        index = 1;
        //获取event
        DataConfig tmp_gc = list_gc[start + index];
        int tmp_id = int.Parse(tmp_gc.data[0]);
        // Collection stops at the first row with a different id; -1 marks the end of the list.
        while (tmp_id == id)
        {
            MapEvent mapevent = new MapEvent(tmp_gc);
            mapEvents.Add(mapevent);
            index++;
            if (start + index < list_gc.Count)
            {
                tmp_gc = list_gc[start + index];
                tmp_id = int.Parse(tmp_gc.data[0]);
            }
            else tmp_id = -1;
        }
        // For example, a header plus two event rows moves start forward by 3.
        start = start + index;
    }

    public override string ToString()
    {
        string str = string.Empty;
        str += id + ", ";
        str += name + ", ";
        str += prefab + ", ";
        str += mapEvents.Count + ", ";
        foreach (MapEvent mapEvent in mapEvents)
        {
            str += mapEvent + ", ";
        }

        return str;
    }
}
