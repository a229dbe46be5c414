//This script only for Loop map game model. Cache Map game object to speed animation.


using UnityEngine;

/// <summary>
/// Folder under Resources that holds both the map scene prefabs and the plant prefabs placed by
/// LoadPlant.
/// </summary>
[System.Serializable]
public class MapCache :MonoBehaviour 
{
	public GameObject prefab {get;set;}
	public GameObject m_gameObject { get; set; } //map game object
	public Transform m_transform { get; set; }//map position
	public MapScript m_mapScript { get; set; }	//map script
	private const string mapScenePath = "Prefabs/MapScenes/";
	private ResourceRequest mapRequest;
	
	/// <summary>
	/// Builds the loop-1 map object and leaves it inactive, since LoadMapConfig runs with didUpdate
	/// false; the load methods below read the m_mapScript it sets.
	/// </summary>
	public void Initialize (int mapId)
	{
		LoadMapConfig(mapId);
	}
	
	void LoadMapConfig (int mapId, bool didUpdate = false, int mapLoopNumber = 1)
	{
		string mapName = MapManager.Share.GetMapSolutionName(mapId, mapLoopNumber);
		string mapPrefabPath = MapManager.Share.GetMapSolutionPath(mapId);

		// Reading futuremap.asset on the next line before the request is done makes Unity finish
		// the load first, so this acts as a blocking load.
		ResourceRequest futuremap = Resources.LoadAsync<GameObject>(mapPrefabPath + mapName);
		
		m_gameObject = Instantiate (futuremap.asset) as GameObject;
		//keep map object dont destroyed when switch scene
		DontDestroyOnLoad(m_gameObject);
		if (m_gameObject != null)
		{
			m_transform = m_gameObject.transform;
			m_mapScript = m_gameObject.GetComponent<MapScript>();

			if(didUpdate)
			{
				m_gameObject.SetActive(true);
			}else
			{
				m_gameObject.SetActive(false);
			}
		}
	}
		
	/// <summary>
	/// Swaps in the map object for a later loop and shows it at once. Loop 1 leaves the current
	/// object as it is, and any loop above 2 is clamped, so loop 5 loads the same variant as loop
	/// 2.
	/// </summary>
	public void UpdateMap(int mapId, int mapLoopNumber)
	{
		if(mapLoopNumber == 1)
			return;
		if(mapLoopNumber > 2)
			mapLoopNumber = 2;
		string mapName = MapManager.Share.GetMapSolutionName(mapId, mapLoopNumber);
		string mapPrefabPath = MapManager.Share.GetMapSolutionPath(mapId);
		
		ResourceRequest futuremap = Resources.LoadAsync<GameObject>(mapPrefabPath + mapName);
		
		if(m_gameObject != null)
		{
			// Unity defers Destroy to the end of the frame; the field is overwritten right away,
			// so later calls only see the new object.
			Destroy(m_gameObject);
		}
		m_gameObject = Instantiate (futuremap.asset) as GameObject;

		if (m_gameObject != null)
		{
			m_transform = m_gameObject.transform;
			m_mapScript =m_gameObject.GetComponent<MapScript>();
			m_gameObject.SetActive(true);
		}
	}

	public ResourceRequest LoadMapResourceAsync()
	{
		// Needs m_mapScript from Initialize or UpdateMap; the map type picks the scene prefab
		// name.
		string mapType = m_mapScript.m_mapType;
		string mapName = MapManager.Share.GetMapName(mapType);
		mapRequest = Resources.LoadAsync<GameObject>(mapScenePath + mapName);

		return mapRequest;
	}

	public GameObject LoadMapResource(GameObject m_mapsRoot)
	{
		string mapType = m_mapScript.m_mapType;
		string mapName = MapManager.Share.GetMapName(mapType);
		GameObject load = Resources.Load<GameObject>(mapScenePath + mapName);
		
		LoadMapScene (load,m_mapsRoot);
		return load;
	}

	public void SetMapConfig (Object mMapScene, GameObject m_mapsRoot)
	{
		LoadMapScene(mMapScene,m_mapsRoot);

	}

	/// <summary>
	/// Instantiates the scene under m_mapsRoot, records it in the map script as m_mapPerfab, fills
	/// its plant markers and shows both the scene and the map object. A null load or failed cast
	/// only logs.
	/// </summary>
	void LoadMapScene(Object load, GameObject m_mapsRoot)
	{
		if (load != null)
		{
			GameObject obj = Instantiate(load) as GameObject;
			if(obj != null)
			{
				obj.transform.parent =m_mapsRoot.transform;
				
				// Re-reads the transform and script from m_gameObject, so a map object must
				// already exist here.
				m_transform = m_gameObject.transform;
				m_mapScript = m_gameObject.GetComponent<MapScript>();

				m_mapScript.m_mapPerfab = obj;

				LoadPlant(obj, "BG_M_Town_Tree", "Tree");
				LoadPlant(obj, "Cactus_01", "Cactus01");
				LoadPlant(obj, "Cactus_02", "Cactus02");

				m_mapScript.m_mapPerfab.SetActive(true);
				m_gameObject.SetActive(true);
			}else
			{
				Debug.Log(load.name + "is null !");
			}
		}
		else
		{		
			Debug.Log("load is null !");
		}
	}
	
	void LoadPlant(GameObject map, string prefabName, string plantName)
	{
		// For every child of map named plantName, one copy of prefabName is placed there; with no
		// such children nothing is created.
		GameObject plantObject = Resources.Load<GameObject> (mapScenePath + prefabName);
		GameObject[] trees = GenericHelper.FindChildrenByName (map, plantName);
		
		for(int i = 0; i<trees.Length; i++)
		{
			GameObject tree = Instantiate(plantObject) as GameObject;
			tree.transform.parent = trees[i].transform;
			// Zero local offset and rotation with unit scale make each copy sit exactly on its
			// marker and take the marker's pose.
			tree.transform.localPosition = Vector3.zero;
			tree.transform.localRotation = Quaternion.identity;
			tree.transform.localScale = Vector3.one;
		}
	}
}
