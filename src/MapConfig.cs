/*
 * Reads one map entry from a list of rows: a header row with the map id and location, then every
 * following row whose first column contains "Map", each giving a solution name, a weight and a
 * loop count. The shared start index is advanced past all consumed rows, so the caller can
 * continue with the next map.
 */
using System;
using System.Collections.Generic;

public class MapConfig
{
    public int mapLoopId;//地图id
    public string mapLocation;//地图片段位置
    public List<MapSolution> mapSolution; //Map轮次的解决方案数据库  
    public MapConfig(List<DataConfig> gcList, ref int start)
    {
        //Map配置
        DataConfig gc = gcList[start++];
        int index = 0;
        mapLoopId = int.Parse(gc.data[index++]);
        mapLocation = gc.data[index];


        mapSolution = new List<MapSolution>();
        // Stops at the first row whose first column lacks "Map", or at the end of the list; that
        // row is left for the next MapConfig.
        while (start < gcList.Count && gcList[start].data[0].Contains("Map"))
        {
            //MapSt轮次配置
            MapSolution mapInfo = new MapSolution();
            index = 0;
            mapInfo.mapSolutionName = gcList[start].data[index++];//名字
            mapInfo.mapSolutionWeight = int.Parse(gcList[start].data[index++]);//权重
            mapInfo.mapLoopNumber = int.Parse(gcList[start].data[index]);//轮次
            mapSolution.Add(mapInfo);
            start++;
        }
    }

    public override string ToString()
    {
        // Starts as null; C# string concatenation treats null as empty, so the first append still
        // works.
        string str = null;
        str += mapLoopId + " ,";
        str += mapLocation + " ,";
        foreach (MapSolution item in mapSolution)
        {
            str += item.mapSolutionName + " ," + item.mapSolutionWeight + " ," + item.mapLoopNumber + " .";

        }
        return str;
    }
}
