/*
 * Splits a flat row list into consecutive MapConfig blocks, each of which advances start itself,
 * and indexes them by map id.
 */
using System;
using System.Collections.Generic;

public class MapConfigDB
{
    public Dictionary<int, MapConfig> mapConfig;//MapSt的解决方案数据库

    public MapConfigDB(List<DataConfig> list_gc)
    {
        mapConfig = new Dictionary<int, MapConfig>();
        int start = 0;

        while (start < list_gc.Count)
        {
            MapConfig data = new MapConfig(list_gc, ref start);
            // Duplicate map ids throw ArgumentException.
            mapConfig.Add(data.mapLoopId, data);
        }
    }
    public MapConfig GetMapConfig(int mapId)
    {
        // Throws KeyNotFoundException for an unknown id.
        return mapConfig[mapId];

    }

}
