/*
 * Builds a track from a ring of MapCache segments placed end to end. LoadMap creates one MapCache
 * per map, moves the chosen first map to slot 0, and synchronously loads the current segment and
 * the next two, placing each at the previous segment's merge point. As play advances, callers step
 * the next and next-next indices around the ring, reload the next-next segment asynchronously at
 * the new merge point, and count loops to rescale barrier data. Finite stages take map paths and
 * solutions from a stage config; endless ones use the map config database with weighted random
 * solutions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapManager : MonoBehaviour {
	public int mapNumber = 0;//总地图数量
	public int mapFirstNumber = 1;//基础地图数量
	public int mapLoopTimes = 0;//地图已循环次数

	/// <summary>
	/// Indices into m_maps, not map ids. LoadMap uses slots 0, 1 and 2, so mapNumber must be at
	/// least 3.
	/// </summary>
	private int d_nextMap = 1;//下一张地图的编号
	private int d_nextNextMap = 2;//下下一张地图的编号

    private int stageId;

    public void SetStageId(int id)
    {
        this.stageId = id;
    }

	private MapCache mCurrentMap;
	private MapCache mNextMap;
	private MapCache mNextNextMap;

	private MapCache[] m_maps;

	private GameObject spawnMap;

	private bool mIsFinite;
	private GameObject mGameObject;
	
	void Start(){
		this.mGameObject = this.gameObject;
	}
	//初始化地图
	public void LoadMap(){
		// mapNumber must be set (see SetMapNumber) before this runs. Map ids passed to Initialize
		// are 1-based, so slot i holds map i+1 before SetFirstMap reorders the slots.
		m_maps = new MapCache[mapNumber];
		for (int i =0; i < m_maps.Length; i++) {
			m_maps[i] = this.gameObject.AddComponent<MapCache>();
			m_maps[i].Initialize(i+1);
		}
		SetFirstMap ();
		//设置当前第一张地图
		SetCurrentMap(m_maps[0]);

		spawnMap = m_maps [0].m_gameObject;
		LoadMapResource (m_maps[0],this.gameObject,true);
		// Each later segment is positioned and rotated at the merge point of the one before it, so
		// the segments join seamlessly.
		m_maps [d_nextMap].m_transform.position = spawnMap.GetComponent<MapScript> ().mergePoint.position ;
		m_maps [d_nextMap].m_transform.rotation = spawnMap.GetComponent<MapScript> ().mergePoint.rotation ;
		LoadMapResource (m_maps[d_nextMap],this.gameObject,true);
		m_maps [d_nextNextMap].m_transform.position = m_maps [d_nextMap].m_mapScript.mergePoint.position ;
		m_maps [d_nextNextMap].m_transform.rotation = m_maps [d_nextMap].m_mapScript.mergePoint.rotation ;
		LoadMapResource (m_maps[d_nextNextMap],this.gameObject);
	}
	//更新下一张地图的编号
	public void UpdateNextMapId(){
		// Call this before UpdateNextNextMapId. With 5 maps, moving from next 2 and next-next 3
		// gives next 3 and next-next 4, and from next 4 the next-next wraps to 0.
		d_nextMap = d_nextNextMap;
	}
	//更新下下一张地图的编号
	public void UpdateNextNextMapId(){
		d_nextNextMap = (d_nextMap + 1) % m_maps.Length;
	}

	//更新下下一张地图
	public void UpdateNextNextMap(){
        // Reinitialises the slot as map id slot+1 for the next loop, then places it at the next
        // segment's merge point before loading it over several frames.
        m_maps[d_nextNextMap].UpdateMap(d_nextNextMap + 1, mapLoopTimes + 1);
        m_maps[d_nextNextMap].m_transform.position = m_maps[d_nextMap].m_mapScript.mergePoint.position;
        m_maps[d_nextNextMap].m_transform.rotation = m_maps[d_nextMap].m_mapScript.mergePoint.rotation;
		StartCoroutine(LoadMapResourceAsync(m_maps[d_nextNextMap]));
	}
	//更新地图循环次数，有限关卡不更新
	public void UpdateMapLoopTimes(){
        // A loop is counted when the next segment sits in the last slot. The first loop scales
        // barrier data by 1.0, and later loops by loops - 1 + 0.7, so loop 2 gives 1.7 and loop 3
        // gives 2.7.
        if (mIsFinite==false)
        {
            if ((d_nextMap + 1) % m_maps.Length == 0)
            {
                mapLoopTimes++;
                if(mapLoopTimes<2)
                {
                    Database.instance.barrierDB.UpdateDataByMapLevel(1f);
                }
                else 
                Database.instance.barrierDB.UpdateDataByMapLevel(mapLoopTimes-1 + 0.7f);
            }
        }
	}

	public MapCache GetCurrentMap(){
		return this.mCurrentMap;
	}
	public MapCache GetNextMap(){
		return m_maps[d_nextMap];
	}
	public MapCache GetNextNextMap(){
		return m_maps[d_nextNextMap];
	}
	public int GetNextMapId(){
		return this.d_nextMap;
	}
	public void SetStageFinite(bool isFinite){
		this.mIsFinite = isFinite;
	}

	public bool GetStageFinite(){
		return this.mIsFinite;
	}

	public void SetMapNumber(int number){
		this.mapNumber = number;
	}

	public void SetCurrentMap(MapCache mc){
		this.mCurrentMap = mc;
	}
	
	/// <summary>
	/// Attaches a new MapCache to the given object; these fields are separate from the m_maps ring.
	/// </summary>
	public void SetNextMap(GameObject nMap){
		this.SetMap(ref mNextMap, nMap);
	}
	
	public void SetNextNextMap(GameObject nnMap){
		this.SetMap(ref mNextNextMap, nnMap);
	}

	/// <summary>
	/// Destroys each cache's object, script, prefab and component, then the manager's own object.
	/// That object is captured in Start, so a call before Start skips it.
	/// </summary>
	public void DestroyAllMapCache(){
		foreach (MapCache mp in m_maps) {
			if(mp.m_gameObject != null){
				Object.Destroy(mp.m_gameObject);
			}
			if(mp.m_mapScript != null){
				Object.Destroy(mp.m_mapScript);
			}
			if(mp.prefab != null){
				Destroy(mp.prefab);
			}
			Object.Destroy(mp);
		}
		if(this.mGameObject != null){
			Object.Destroy(this.mGameObject);
		}
	}

	/// <summary>
	/// Clears every cache, resets the indices to 1 and 2 and the loop count to 0, then rebuilds
	/// with the current mapNumber.
	/// </summary>
	public void Revert(){
		foreach (MapCache mp in m_maps) {
			if(mp.m_gameObject != null){
				Object.Destroy(mp.m_gameObject);
			}
			if(mp.m_mapScript != null){
				Object.Destroy(mp.m_mapScript);
			}
			if(mp.prefab != null){
				Destroy(mp.prefab);
			}
			if(mp.m_mapScript != null && mp.m_mapScript.m_mapPerfab!= null)
			{
				Destroy(mp.m_mapScript.m_mapPerfab);
            }
            Object.Destroy(mp);
		}
		d_nextMap = 1;
		d_nextNextMap = d_nextMap + 1;
		this.mapLoopTimes = 0;
		LoadMap ();
	}

	/// <summary>
	/// 获取地图的路径
	/// </summary>
	/// <param name="mapId">地图Id</param>
	/// <returns></returns>
	public string GetMapSolutionPath (int mapId)
	{
		// In finite mode mapId is ignored and the path depends only on the stage. The endless
		// branch returns null when no config exists for the id.
		if (mIsFinite) 
		{
			StageConfig stageConfig = GameDataMng.GameInfo.StageFiniteConfigs[stageId];
            return stageConfig.mapLocation;
		}
		
		else
		{
			MapConfig mc = GetMapConfigById(mapId);
			return mc != null ? mc.mapLocation : null;
		}
	}

	/// <summary>
	/// 获取地图解决方案
	/// </summary>
	/// <param name="mapId">地图Id</param>
	/// <param name="mapLoopNumber">地图循环次数</param>
	/// <returns></returns>
	public string GetMapSolutionName(int mapId, int mapLoopNumber){
		if (mIsFinite) {
			StageConfig sc = GameDataMng.GameInfo.StageFiniteConfigs[stageId];
			// Finite stages index their solution list directly by mapId.
			return sc.mapSolution[mapId];
		}
		else{
			MapConfig mc = GetMapConfigById (mapId);
			return GetRandMapConfig(mc, mapLoopNumber);
		}
	}
    
	public string GetMapName(string mapType){
        var cell = Database.instance.mapEventDB.getMapEventData(mapType);
		return cell.scenePrefab;
	}
	public int GetStageId(){
		return stageId;
	}

	private MapConfig GetMapConfigById(int mapId){
		return Database.instance.mapConfigDB.GetMapConfig (mapId);
	}
	/// <summary>
	/// Weighted pick among the solutions for this loop number. With weights 3 and 1, rand is 1..4:
	/// values 1 to 3 pick the first and 4 picks the second. With no matching solution the weight
	/// total is 0, Random.Range(1, 1) returns 1, nothing matches, and the result is null.
	/// </summary>
	private string GetRandMapConfig(MapConfig mc, int mapLoopNumber){
		List<MapSolution> arr = new List<MapSolution> ();
		int weightMax = 0;
		foreach (var it in mc.mapSolution) {
			if (it.mapLoopNumber == mapLoopNumber){
				arr.Add(it);
				weightMax += it.mapSolutionWeight;
			}
		}
		int rand = Random.Range (1, weightMax + 1);
		int weightSum = 0;
		string ret = null;
		foreach (var it in arr) {
			weightSum += it.mapSolutionWeight;
			if(rand <= weightSum){
				ret = it.mapSolutionName;
				break;
			}
		}
		return ret;
	}
	
	private void SetMap(ref MapCache mc, GameObject map)
	{
		mc = map.AddComponent<MapCache>();
		mc.m_gameObject = map;
		mc.m_transform = mc.m_gameObject.transform;
		mc.m_mapScript = mc.m_gameObject.GetComponent<MapScript>();
	}

	/// <summary>
	/// Swaps only slot mapFirstNumber-1 with slot 0. mapFirstNumber 3 swaps slots 0 and 2, while 1
	/// leaves the order unchanged.
	/// </summary>
	private void SetFirstMap() {
		int swap = 0;
		for (int i =0; i < m_maps.Length; i++) {
			if(i == (mapFirstNumber-1) && i != swap){
				MapCache mp = m_maps[swap];
				m_maps[swap] = m_maps[i];
				m_maps[i] = mp;
				swap ++;
			}
		}
	}

	/// <summary>
	/// Waits for the asset. Once loaded, it applies the config, aligns the prefab to the segment
	/// and activates both; otherwise it only logs the failure.
	/// </summary>
	IEnumerator LoadMapResourceAsync(MapCache mp, bool isRefresh=false){
		ResourceRequest rr = mp.LoadMapResourceAsync ();
		yield return rr;
		if(rr.asset != null){
			mp.SetMapConfig (rr.asset,this.gameObject);
			mp.m_mapScript.m_mapPerfab.transform.position = mp.m_transform.position;
			mp.m_mapScript.m_mapPerfab.SetActive(true);
			mp.m_gameObject.SetActive(true);
            if(isRefresh)
            mp.m_mapScript.RefreshMap();
        }
		else{
			Debug.Log("load fail "+mp.name);
		}
	}
	private void LoadMapResource(MapCache mp,GameObject m_mapsRoot,bool isRefresh = false){
		mp.LoadMapResource (m_mapsRoot);
		mp.m_mapScript.m_mapPerfab.transform.position = mp.m_transform.position;
		mp.m_mapScript.m_mapPerfab.SetActive(true);
		mp.m_gameObject.SetActive(true);
		if(isRefresh)
        mp.m_mapScript.RefreshMap();
    }
	
	static MapManager mShare = null;
	/// <summary>
	/// Creates a named, persistent object carrying the manager on first access.
	/// </summary>
	public static MapManager Share {
		get {
			if(mShare == null){
				GameObject mo = new GameObject();
				DontDestroyOnLoad(mo);
				mo.name = "mapManager";
				mShare = mo.AddComponent<MapManager>();
			}
			return mShare;
		}
		
	}
}
