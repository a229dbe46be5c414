/*
 * Reads global game values from the first config row only: id, hit and respawn invulnerability
 * times, and star2score.
 */
using System.Collections.Generic;
using UnityEngine;

public class SystemData
{
    public int id;
    public float hitInvulTime;
    public float resInvulTime;
    public int star2score;

    public SystemData(List<DataConfig> list_gc)
    {
        // Extra rows are ignored; an empty list throws ArgumentOutOfRangeException.
        DataConfig gc = list_gc[0];
        int index = 0;
        id = int.Parse(gc.data[index++]);
        hitInvulTime = float.Parse(gc.data[index++]);
        resInvulTime = float.Parse(gc.data[index++]);
        star2score = int.Parse(gc.data[index++]);
    }

    public override string ToString()
    {
        string result = string.Empty;
        result += id + ", ";
        result += hitInvulTime + ", ";
        result += resInvulTime + ", ";
        result += star2score + ";";
        return result;
    }
}
