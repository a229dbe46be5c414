using UnityEngine;

/// <summary>
/// Creates and removes spawned objects (bullets, explosions, enemy shots). Called where a pool
/// would be; objects are simply instantiated and destroyed.
/// </summary>
public static class Spawner
{
	public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		if(prefab == null)
		{
			Debug.LogError("Spawner.Spawn: prefab is null");
			return null;
		}
		return (GameObject)Object.Instantiate(prefab, pos, rot);
	}

	public static void Kill(GameObject go)
	{
		if(go != null)
		{
			Object.Destroy(go);
		}
	}
}
