/*
 * Steps through m_maps as the player runs forward: once the player's z passes the current map's z
 * by 20, the map shown before (the spawn map at first) is hidden and the next map is refreshed.
 */
using UnityEngine;

[AddComponentMenu("Map/Map Level")]
public class MapLevel : MonoBehaviour
{
	public static MapLevel instance;
	public GameObject[] m_maps;
	public GameObject m_spawnMap;
	public float levelLength;
	
	int d_curMap;
	Vector3 d_curPos;
	GameObject d_lastmap;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		d_curMap = 0;
		MapScript ms = m_maps[d_curMap].GetComponent<MapScript>();
		ms.RefreshMap();
		d_curPos = m_maps[d_curMap].transform.position;
		d_lastmap = m_spawnMap;
	}

	// Update is called once per frame
	void Update ()
	{
		Vector3 playerPos = ShootManager.instance.playerTransform.position;
		// Stops at the last entry; with three maps the index goes 0, 1, 2 and then stays.
		if(d_curMap < m_maps.Length - 1 && playerPos.z > d_curPos.z + 20f)
		{
			d_lastmap.SetActive(false);
			d_lastmap = m_maps[d_curMap];

			d_curMap = (d_curMap + 1) % m_maps.Length;
			MapScript ms = m_maps[d_curMap].GetComponent<MapScript>();
			if(ms != null)
			{
				ms.RefreshMap();
			}
			d_curPos = m_maps[d_curMap].transform.position;
		}
	}
}
