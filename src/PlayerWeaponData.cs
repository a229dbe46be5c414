/*
 * Plain holder for one weapon's grade, stats and owned flag; it has no parsing and no protobuf
 * attributes.
 */
using UnityEngine;
using ProtoBuf;

public class PlayerWeaponData
{
    public int weaponId;
    public int weaponGrade;
    public int weaponSubGrade;
    public float weaponDamage;
    public float weaponAmmo;
    public float weaponRate;
    public float weaponSingleAmmo;
    public int weaponIsGet;

    public PlayerWeaponData(){
    }
}
