/*
 * Holds one track entry parsed from four columns: integer id and type, then float speed and range.
 */
using UnityEngine;

public class TrackConfig
{
    public int ID;
    public int Type;
    public float Speed;
    public float Range;

    public TrackConfig()
    {
    }

    public TrackConfig(DataConfig gc)
    {
        int index = 0;
        ID = int.Parse(gc.data[index++]);
        Type = int.Parse(gc.data[index++]);
        Speed = float.Parse(gc.data[index++]);
        Range = float.Parse(gc.data[index++]);
    }
}
