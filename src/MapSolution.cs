using System;

/// <summary>
/// One map segment choice of a MapConfig row group: the prefab name under mapLocation, its weight
/// among the choices of the same loop, and the loop it is used in (1, or 2 for every later loop).
/// </summary>
public class MapSolution
{
    public string mapSolutionName;//名字
    public int mapSolutionWeight;//权重
    public int mapLoopNumber;//轮次
}
