/*
 * Protobuf-serializable list of WeaponData in config row order; because it is a list, it keeps
 * repeated ids.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class WeaponDB
{
	[ProtoMember (1)]
	public List<WeaponData> weaponData;
	
	public WeaponDB (List<DataConfig> list) {
		weaponData = new List<WeaponData> (list.Count);

		foreach (DataConfig gc in list) {
			WeaponData wd = new WeaponData (gc);
			weaponData.Add (wd);
		}
	}

    public WeaponDB()
    {
        weaponData = new List<WeaponData>();
    }
	
	public override string ToString () {
		// Because result starts as null, an empty list makes ToString return null rather than an
		// empty string.
		string result = null;
		foreach (WeaponData weapon in weaponData) {
			result += weapon.ToString () + "\n";
		}
		return result;
	}
}
