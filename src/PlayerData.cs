/*
 * Describes one playable character, either filled from a 13-column config row or left at defaults
 * by the empty constructor. Only id and locked are protobuf members, so serialized data carries
 * just those two values.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class PlayerData
{
    [ProtoMember(1)]
    public int id;
    public string name;
    public float hp;
    public float armor;
    public float speed;
    public float jump;
    public int weaponId;
    [ProtoMember(2)]
    public bool locked;
    public int priceDiamond;
    public int priceCoin;

    public string prefab;
    public string prefabUI;
    public string nameUI;

    /// <summary>
    /// Columns are read strictly in this order; a non-numeric cell makes the matching Parse throw,
    /// and bool.Parse accepts only true or false text, case-insensitive.
    /// </summary>
    public PlayerData(DataConfig gc)
    {
        int index = 0;
        id = int.Parse(gc.data[index++]);
        name = gc.data[index++];
        hp = float.Parse(gc.data[index++]);
        armor = float.Parse(gc.data[index++]);
        speed = float.Parse(gc.data[index++]);
        jump = float.Parse(gc.data[index++]);
        weaponId = int.Parse(gc.data[index++]);
        locked = bool.Parse(gc.data[index++]);
        priceDiamond = int.Parse(gc.data[index++]);
        priceCoin = int.Parse(gc.data[index++]);

        prefab = gc.data[index++];
        prefabUI = gc.data[index++];
        nameUI = gc.data[index++];
    }

    public PlayerData()
    {
    }

    /// <summary>
    /// Every field, including the last, is followed by a comma and a space.
    /// </summary>
    public override string ToString()
    {
        string result = string.Empty;
        result += id + ", ";
        result += name + ", ";
        result += hp + ", ";
        result += armor + ", ";
        result += speed + ", ";
        result += jump + ", ";
        result += weaponId + ", ";
        result += locked + ", ";
        result += priceDiamond + ", ";
        result += priceCoin + ", ";
        result += prefab + ", ";
        result += prefabUI + ", ";
        result += nameUI + ", ";
        return result;
    }
}
