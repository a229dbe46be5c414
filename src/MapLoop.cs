/*
 * Moves a virtual player along the paths of the current and next cached maps by the distance run
 * so far. Each running frame eases the speed, adds the step to run length, mileage and game time,
 * then takes the pose from the map that length falls on. Passing the current map's total length
 * carries the overshoot over and MapManager supplies the next pair of maps. Pose and normal
 * queries accept a negative length on the next map as a point near the end of the current one.
 */
using UnityEngine;

[AddComponentMenu("Map/Map Loop")]
public class MapLoop : MonoBehaviour
{
	public static MapLoop instance{get;set;}

	public float m_spawnLength; //run length

	float d_runnedLength;
	public float curMapLength{	//length of current map run
		// Overshoot into the next map while the swap is pending: a total of 100 and a run of 130
		// give 30.
		get { return d_runnedLength > d_curMap.m_mapScript.totalLength ? d_runnedLength - d_curMap.m_mapScript.totalLength : d_runnedLength; }
	}
	public int mapLoopTimes{ get; private set; }
	public int MapId{get{return MapManager.Share.GetNextMapId();}}

	public int mapNumber;//for test: set map number
	public int mapFirstNumber = 1; //the start map;

	MapCache[]	m_maps;	//total maps
	public static GameObject m_mapsRoot;	// map root

	MapCache d_curMap;	//current map
	MapCache d_nextMap;	//next map

	public Vector3 vpPosition{ get; set; } //position of virtual player
	public Quaternion vpRotation{get; set;}//rotation of virtual player

	Vector3 d_refreshPos;

	public LayerMask m_groundLayer; //ground layer
	public float speedMultiple{get;set;}	//speed mutiplyer
	public float m_speedSmoothing = 2.0f ;	//speed smoothing

	float d_forwardSpeed;
	
	void Awake()
	{
		instance = this;	}
	
	// Use this for initialization
	void Start ()
	{
		d_runnedLength = m_spawnLength;
		GameScore.mileage = 0.0f;
		
		d_curMap = MapManager.Share.GetCurrentMap();
		d_nextMap = MapManager.Share.GetNextMap();
		
		float t = d_curMap.m_mapScript.GetTime(d_runnedLength);
		vpPosition = d_curMap.m_mapScript.GetPoint(t);
		vpRotation = d_curMap.m_mapScript.GetDirection(t);
	}

	GameObject prepareDestroyMap;
	
	// Update is called once per frame
	void Update ()
	{
		if(ShootManager.instance.gameStatus != ShootStatus.Running)
			return;
		
		// Vehicle mode takes the target speed at once; otherwise each frame closes
		// m_speedSmoothing times deltaTime of the gap to Speed times speedMultiple.
		if(ShootManager.instance.playerScript.status == PlayerShoot.PlayerStatus.Vehicle)
			d_forwardSpeed = GameDataMng.BattleInfo.Speed;
		else
			d_forwardSpeed = Mathf.Lerp(d_forwardSpeed, GameDataMng.BattleInfo.Speed * speedMultiple, m_speedSmoothing * Time.deltaTime);
		
		float travelLength = d_forwardSpeed * Time.deltaTime;
		
		d_runnedLength += travelLength;
		GameScore.mileage += travelLength;

		GameScore.GameTime += Time.deltaTime;

		// The pose is taken before UpdateMap, so on the frame the length crosses the map end it
		// already comes from the next map: total 100 and run 103 give point 3 on the next map.
		UpdateVirtualPlayer();
		UpdateMap();
	}

	void UpdateVirtualPlayer()
	{
		bool isNextMap = d_runnedLength > d_curMap.m_mapScript.totalLength;
	
		MapCache map = isNextMap ? d_nextMap : d_curMap;
		float length = isNextMap ? d_runnedLength - d_curMap.m_mapScript.totalLength : d_runnedLength;
		
		float t = map.m_mapScript.GetTime(length);
		vpPosition = map.m_mapScript.GetPoint(t);
		vpRotation = map.m_mapScript.GetDirection(t);
	}

	/**
	 * @ brief: get the target map position by the path length
	 *
	 * */
	public void GetMapPosition (MapScript ms, float length ,out Vector3 position, out Quaternion  rotation)
	{
		position = Vector3.zero;
		rotation = Quaternion.identity;

		if (length >= 0) {
			if (d_curMap.m_mapScript == ms) {
				float t = d_curMap.m_mapScript.GetTime (length);
				position = d_curMap.m_mapScript.GetPoint (t);
				rotation = d_curMap.m_mapScript.GetDirection (t);
			} else if (d_nextMap.m_mapScript == ms) {
				float t = d_nextMap.m_mapScript.GetTime (length);
				position = d_nextMap.m_mapScript.GetPoint (t);
				rotation = d_nextMap.m_mapScript.GetDirection (t);
			}
		}		else if (length < 0 && d_nextMap.m_mapScript == ms) {
			length += d_curMap.m_mapScript.totalLength;
			if (length >= 0) {
				float t = d_curMap.m_mapScript.GetTime (length);
				position = d_curMap.m_mapScript.GetPoint (t);
				rotation = d_curMap.m_mapScript.GetDirection (t);
			}
		}
	}

	public Vector3 GetNormal (MapScript ms, float length)
	{
		if(length >= 0)
		{
			if(d_curMap.m_mapScript == ms)
			{
				float t = d_curMap.m_mapScript.GetTime(length);		
				// Crossing world up with the path direction gives the horizontal side vector; a
				// path along +z yields +x, matching the fallback below.
				return Vector3.Cross(Vector3.up, d_curMap.m_mapScript.bezierPath.GetDirection(t)).normalized;
			}else if(d_nextMap.m_mapScript == ms)
			{
				float t = d_nextMap.m_mapScript.GetTime(length);		
				return Vector3.Cross(Vector3.up, d_nextMap.m_mapScript.bezierPath.GetDirection(t)).normalized;
			}
		}else if(length < 0 && d_nextMap.m_mapScript == ms)
		{
			length += d_curMap.m_mapScript.totalLength;
			if(length >= 0)
			{
				float t = d_curMap.m_mapScript.GetTime(length);		
				return Vector3.Cross(Vector3.up, d_curMap.m_mapScript.bezierPath.GetDirection(t)).normalized;
			}
		}
		
		return new Vector3(1.0f, 0, 0); // who want to read null pointer
	}

	void UpdateMap()
	{
		if(d_runnedLength > d_curMap.m_mapScript.totalLength)
		{
			d_runnedLength -= d_curMap.m_mapScript.totalLength;
			
			d_curMap.m_gameObject.SetActive(false);
			
			//for fixing bug: fast destroy changed map will cause map screw;

			if(d_curMap.m_gameObject.GetComponent<MapScript>().m_mapPerfab != null)
			{
				// A boss still on the leaving map is handed to the next map's barrier group
				// through SetBossParent.
				if(d_curMap.m_gameObject.GetComponent<MapScript>().HaveBoss())
				{
					MapScript nextMapScript = d_nextMap.m_gameObject.GetComponent<MapScript>();
					Transform barrierGroup =  nextMapScript.m_barrierGroup;
					d_curMap.m_gameObject.GetComponent<MapScript>().SetBossParent(barrierGroup, nextMapScript);
				}
				// The scene instance is kept and only destroyed below, once 20 units into the new
				// map.
				prepareDestroyMap = d_curMap.m_gameObject.GetComponent<MapScript>().m_mapPerfab;
			}
			
			// Next and next-next maps are read before MapManager's ids are advanced, so the old
			// next map becomes current.
			d_curMap = MapManager.Share.GetNextMap();
			
			d_nextMap = MapManager.Share.GetNextNextMap();
			d_nextMap.m_mapScript.RefreshMap();
			
			MapManager.Share.UpdateNextMapId();
			MapManager.Share.UpdateMapLoopTimes();
			
			MapManager.Share.UpdateNextNextMapId();
			MapManager.Share.UpdateNextNextMap();
		}
		
		// After destruction Unity's null check reports the field as null, so Destroy is not called
		// again.
		if(d_runnedLength > 20.0f)
			if(prepareDestroyMap != null)
				Destroy(prepareDestroyMap);
	}

	public MapScript GetNextMapScript()
	{
		return MapManager.Share.GetNextMap().m_gameObject.GetComponent<MapScript>();
	}

	public void OnResurrect()
	{
		// Revival starts from rest, skips 10 units ahead, then moves one unit at a time until
		// FindGround hits; UpdateMap then handles a skip across the map end.
		d_forwardSpeed = 0;
		d_runnedLength += 10.0f;
		GameScore.mileage += 10.0f;

		//find ground
		while(!FindGround())
		{
			d_runnedLength++;
			GameScore.mileage++;
		}
		UpdateMap();
	}

	bool FindGround()
	{
		bool isNextMap = d_runnedLength > d_curMap.m_mapScript.totalLength;
		
		MapCache map = isNextMap ? d_nextMap : d_curMap;
		float length = isNextMap ? d_runnedLength - d_curMap.m_mapScript.totalLength : d_runnedLength;
		
		float t = map.m_mapScript.GetTime(length);
		vpPosition = map.m_mapScript.GetPoint(t);
		vpRotation = map.m_mapScript.GetDirection(t);
		RaycastHit hit;
		Vector3 shootDirection = vpRotation * Vector3.up;
		// The ray starts one unit above the path point along the map's up and runs two units down,
		// so it only finds ground within one unit of the path.
		if(Physics.Raycast(vpPosition + shootDirection, shootDirection * -1, out hit, 2, m_groundLayer.value))
		{
			return true;
		}
		
		return false;
	}

	public MapScript GetCurrentMapScript()
	{
		return d_curMap.m_mapScript;
	}
}
