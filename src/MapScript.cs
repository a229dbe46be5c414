/*
 * Builds a level section along a spline path. A map type selects a configured event list and a
 * prefab of named spawn points, each spawn point gets a barrier or drop config, and the objects
 * are then loaded and placed relative to the curve. At runtime, RefreshMap fills two dictionaries
 * keyed by spawn point and starts a coroutine that creates the objects a second later. OnDisable
 * empties those dictionaries and destroys what was spawned. ConcreteEntry does the same placement
 * at once for editing, from config files read into static databases. The remaining methods convert
 * between curve parameter, world position and travelled length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Map/Map Script")]
public class MapScript : MonoBehaviour
{
    public BezierSpline bezierPath;

    public string m_mapType;

    //地图模型
    public GameObject m_mapPerfab;

    //障碍物实体
    public Transform m_barrierGroup;

    //升级道具实体
    public Transform m_neutralGroup;

    //加速点
    public Transform mergePoint;

    //创建出烘培文件，储存生成点坐标
    private Transform d_spawnGroup;

    private Transform _transform;

    /// <summary>
    /// These fields are static, so the databases and the spawn-group instance made by ConcreteEntry
    /// are shared by every MapScript. Only the editor path reads them.
    /// </summary>
    private static MapEventDB mapEventDB;
    private static BarrierDB barrierDB;
    private static DropDB dropDB;
    private static GameObject mapConfigGO;

    //储存每个生成点和对应障碍物配置文件
    private Dictionary<Transform, BarrierData> d_barrierDic = new Dictionary<Transform, BarrierData>();

    //储存每个生成点和对应掉落物配置文件
    private Dictionary<Transform, DropData> d_dropDic = new Dictionary<Transform, DropData>();

    //记录关卡总长度
    public float totalLength
    {
        get { return bezierPath.totalLength; }
    }

    //初始化
    void Awake()
    {
        // RefreshMap parents the spawn group to this cached transform, so it depends on Awake
        // having run first.
        _transform = transform;
    }

    //生成生成点
    public void RefreshMap()
    {
        // Without the database or a map type there is nothing to look up, and nothing is spawned.
        if (Database.instance == null || m_mapType == string.Empty)
            return;

        MapEventData map_event_data = Database.instance.mapEventDB.getMapEventData(m_mapType);
        if (map_event_data == null) return;

        // The event data names a prefab of spawn points. Its instance is attached under this map
        // at zero local offset and rotation, so its points move with the map.
        GameObject pathGO = Resources.Load<GameObject>(map_event_data.prefab);
        GameObject pathAsset = (GameObject)Object.Instantiate(pathGO);
        d_spawnGroup = pathAsset.transform;
        d_spawnGroup.parent = _transform;
        d_spawnGroup.localPosition = Vector3.zero;
        d_spawnGroup.localRotation = Quaternion.identity;

        foreach (MapEvent current in map_event_data.mapEvents)
        {
            // Entries are matched by id formatted to three digits; for example, id 7 becomes
            // Entry_007.
            string parent_name = string.Format("Entry_{0:D3}", current.id);
            // An entry is searched for directly under the spawn group and also one level further
            // down, under each child. This lets grouped and ungrouped layouts both work, and every
            // match found is filled.
            Transform child_transform = d_spawnGroup.Find(parent_name);
            if (child_transform != null)
            {
                SpawnEntriesInGame(child_transform, current);
            }

            foreach (Transform child_list in d_spawnGroup)
            {
                child_transform = child_list.Find(parent_name);
                if (child_transform != null)
                {
                    SpawnEntriesInGame(child_transform, current);
                }
            }
        }

        // The coroutine creates the objects one second later, after all spawn points have been
        // assigned.
        StartCoroutine(SpawnEntries(1f));
    }

    //读取配置文件，添加到两个dic里
    void SpawnEntriesInGame(Transform entry_xxx, MapEvent map_event)
    {
        // Each child of an entry is one spawn point. GetOneEvent picks the event for it, and a
        // result of -1 leaves the point empty.
        foreach (Transform child in entry_xxx)
        {
            int event_index = map_event.GetOneEvent();
            if (event_index == -1) continue;

            // A true event type means a barrier and false means a drop. A config name the database
            // cannot find leaves the point unassigned.
            if (map_event.GetEventType(event_index))
            {
                BarrierData barrier_data = Database.instance.barrierDB.getBarrierData(map_event.GetEventName(event_index));
                if (barrier_data != null)
                {
                    d_barrierDic.Add(child, barrier_data);
                }
            }
            else
            {
                DropData drop_data = Database.instance.dropDB.getDropData(map_event.GetEventName(event_index));
                if (drop_data != null)
                {
                    d_dropDic.Add(child, drop_data);
                }
            }
        }
    }

    //清除生成点和障碍物群
    void OnDisable()
    {
        // Clearing both maps lets a later RefreshMap start from no assignments.
        d_barrierDic.Clear();
        d_dropDic.Clear();

        if (m_barrierGroup)
        {
            foreach (Transform child in m_barrierGroup)
            {
                // Children whose names contain Boss are kept, so HaveBoss and SetBossParent can
                // still find them afterwards.
                if (!child.name.Contains("Boss"))
                {
                    Destroy(child.gameObject);
                }
            }
        }

        if (m_neutralGroup)
        {
            foreach (Transform child in m_neutralGroup)
            {
                Destroy(child.gameObject);
            }
        }
        // This removes the spawn-point instance made by RefreshMap or ConcreteEntry.
        if (d_spawnGroup)
            Destroy(d_spawnGroup.gameObject);
    }

    //读取生成点组，生成障碍物组和掉落物组
    IEnumerator SpawnEntries(float wait_time)
    {
        // The delay runs before any loading starts.
        yield return new WaitForSeconds(wait_time);

        if (m_barrierGroup != null)
        {
            foreach (KeyValuePair<Transform, BarrierData> pair in this.d_barrierDic)
            {
                // Each prefab loads asynchronously, and the coroutine resumes when loading
                // finishes. A missing asset skips that point.
                ResourceRequest barrier_request = Resources.LoadAsync<GameObject>(pair.Value.prefab);
                yield return barrier_request;
                if (barrier_request.asset != null)
                {
                    GameObject barrierGO = (GameObject)Object.Instantiate(barrier_request.asset, pair.Key.position, pair.Key.rotation);
                    barrierGO.transform.parent = this.m_barrierGroup;

                    // The barrier is re-placed relative to the curve. Its nearest curve parameter
                    // gives a point and a tangent, and crossing up with the tangent gives the
                    // horizontal right axis. The spawn point's world x becomes the offset along
                    // that axis, while its y is kept. For example, a point at x = 1.5 ends 1.5
                    // units to the right of the curve point.
                    float pathTime = this.GetTargetTime(pair.Key.position, 0f, 1f);
                    Vector3 xAxis = Vector3.Cross(Vector3.up, this.bezierPath.GetDirection(pathTime));
                    xAxis.Normalize();
                    Vector3 bPoint = this.GetPoint(pathTime);

                    bPoint.y = pair.Key.position.y;
                    barrierGO.transform.position = bPoint + xAxis * pair.Key.position.x;

                    Barrier bb = barrierGO.GetComponent<Barrier>();
                    if (bb != null)
                    {
                        bb.barrierData = pair.Value;
                    }
                    if (bb != null && bb.calculateBezier)
                    {
                        // Barriers flagged to follow the curve receive the path length up to their
                        // position and a reference back to this map.
                        float time = this.GetTargetTime(pair.Key.position, 0f, 1f);
                        bb.bezierLength = this.GetLength(time);
                        bb.bezierScript = this;
                    }
                    // Waiting one frame after each spawned object spreads the creation cost over
                    // several frames.
                    yield return null;
                }

            }
        }

        if (m_neutralGroup != null)
        {
            foreach (KeyValuePair<Transform, DropData> pair in d_dropDic)
            {
                ResourceRequest drop_request = Resources.LoadAsync<GameObject>(pair.Value.prefab);
                yield return drop_request;

                if (drop_request.asset != null)
                {
                    GameObject dropGO = (GameObject)Object.Instantiate(drop_request.asset, pair.Key.position, pair.Key.rotation);
                    dropGO.transform.parent = this.m_neutralGroup;

                    Drop dp = dropGO.GetComponent<Drop>();
                    // Every drop prefab is expected to carry a Drop component.
                    dp.dropData = pair.Value;
                    if (dp.calculateBezier)
                    {
                        float time = this.GetTargetTime(pair.Key.position, 0f, 1f);
                        dp.bezierLength = this.GetLength(time);

                        Vector3 position = this.GetPoint(time);
                        Quaternion rotation = this.GetDirection(time);
                        // bezierDistance is the straight distance from the curve point to the
                        // spawn point, signed by side: positive when it lies along the curve's
                        // right vector. For example, a point 2 units to the left becomes −2.
                        Vector3 right = rotation * Vector3.right;
                        Vector3 vt = pair.Key.position - position;
                        dp.bezierDistance = vt.magnitude;
                        dp.bezierDistance *= ((Vector3.Dot(right, vt) > 0f) ? 1f : -1f);
                    }
                    yield return null;
                }
            }
        }
    }

    //编辑器读取配置制作关卡
    public void ConcreteEntry()
    {
        // Each of the three config files must load, or the build stops before touching the scene.
        // Databases read before the failure keep their new values.
        List<DataConfig> cfgs = GenericHelper.ReadGc(Database.cachePath + "MapEvent.bytes");
        if (cfgs != null)
        {
            mapEventDB = new MapEventDB(cfgs);
        }
        else
        {
            return;
        }

        cfgs = GenericHelper.ReadGc(Database.cachePath + "Barrier.bytes");
        if (cfgs != null)
        {
            barrierDB = new BarrierDB(cfgs);
        }
        else
        {
            return;
        }

        cfgs = GenericHelper.ReadGc(Database.cachePath + "Drop.bytes");
        if (cfgs != null)
        {
            dropDB = new DropDB(cfgs);
        }
        else
        {
            return;
        }

        MapEventData map_event_data = mapEventDB.getMapEventData(m_mapType);
        if (map_event_data == null)
        {
            Debug.Log("Map Config doesn't exist!");
            return;
        }

        // The previous build is removed so repeated builds don't stack. DestroyImmediate removes
        // it at once, which edit mode requires.
        if (d_spawnGroup)
            DestroyImmediate(d_spawnGroup.gameObject);

        GameObject pathGo = Resources.Load<GameObject>(map_event_data.prefab);
        mapConfigGO = (GameObject)Object.Instantiate(pathGo);
        d_spawnGroup = mapConfigGO.transform;
        d_spawnGroup.parent = base.transform;
        d_spawnGroup.localPosition = Vector3.zero;
        d_spawnGroup.localRotation = Quaternion.identity;

        foreach (MapEvent current in map_event_data.mapEvents)
        {
            string parent_name = string.Format("Entry_{0:D3}", current.id);
            Transform child_transform = d_spawnGroup.Find(parent_name);
            if (child_transform != null)
            {
                SpawnEntriesInEditor(child_transform, current);
            }

            foreach (Transform child_list in d_spawnGroup)
            {
                child_transform = child_list.Find(parent_name);
                if (child_transform != null)
                {
                    SpawnEntriesInEditor(child_transform, current);
                }
            }
        }
    }

    //编辑器，生成物体
    void SpawnEntriesInEditor(Transform entry_xxx, MapEvent map_event)
    {
        // Unlike the runtime path, objects are created immediately as children of their spawn
        // point. A drop whose config is missing is skipped without a log.
        foreach (Transform child in entry_xxx)
        {
            int event_index = map_event.GetOneEvent();
            if (event_index == -1) continue;

            if (map_event.GetEventType(event_index))
            {
                string event_name = map_event.GetEventName(event_index);
                BarrierData barrier_data = barrierDB.getBarrierData(event_name);
                // A missing barrier config is logged and its spawn point skipped.
                if (barrier_data == null) { Debug.Log("没有找到：" + event_name); continue; }

                GameObject barrier_go = Resources.Load<GameObject>(barrier_data.prefab);
                GameObject barrierGO = (GameObject)Object.Instantiate(barrier_go, child.position, child.rotation);
                barrierGO.transform.parent = child;

                //位置纠正
                float time = GetTargetTime(child.position, 0f, 1f);
                // This uses the same sideways placement as the runtime coroutine, so the editor
                // layout matches the game.
                Vector3 xAxis = Vector3.Cross(Vector3.up, bezierPath.GetDirection(time));
                xAxis.Normalize();
                Vector3 bPoint = GetPoint(time);
                bPoint.y = child.position.y;
                barrierGO.transform.position = bPoint + xAxis * child.position.x;

                Barrier bb = barrierGO.GetComponent<Barrier>();
                bb.barrierData = barrier_data;
            }
            //生成道具
            else
            {
                DropData drop_data = dropDB.getDropData(map_event.GetEventName(event_index));
                if (drop_data == null) continue;
                GameObject drop_go = Resources.Load<GameObject>(drop_data.prefab);
                GameObject dropGO = (GameObject)Object.Instantiate(drop_go, child.position, child.rotation);
                dropGO.transform.parent = child;

                Drop dp = dropGO.GetComponent<Drop>();
                dp.dropData = drop_data;
            }
        }
    }

    public void AbstractEntry()
    {
        
    }

    /// <summary>
    /// 找到每一关经过的地图 返回得到的长度
    /// </summary>
    public bool FindEvent(string find_name, bool is_barrier, ref float ret)
    {
        // Writes to ret the world z of the first spawn point of the first single-point event whose
        // type and name match. The path prefab is instantiated at the origin only for this lookup
        // and destroyed before each return. ret is left unchanged when nothing matches.
        MapEventData map_event_data = Database.instance.mapEventDB.getMapEventData(m_mapType);
        if (map_event_data == null) return false;

        GameObject path_go = Resources.Load<GameObject>(map_event_data.prefab);
        GameObject path_asset = (GameObject)Object.Instantiate(path_go, Vector3.zero, Quaternion.identity);
        Transform spawnGroup = path_asset.transform;

        foreach (MapEvent current in map_event_data.mapEvents)
        {
            // Only events with exactly one point name are considered, so the event at index 0 is
            // the whole event.
            if (current.pointNames.Count != 1 || current.GetEventType(0) != is_barrier)
                continue;

            string event_name = current.GetEventName(0);
            if (event_name != find_name)
                continue;

            string parent_name = string.Format("Entry_{0:D3}", current.id);
            Transform child_transform = spawnGroup.Find(parent_name);
            if (child_transform != null)
            {
                // The loop returns on its first pass, so only the entry's first child is read.
                foreach (Transform child_list in child_transform)
                {
                    ret = child_list.position.z;
                    Object.Destroy(path_asset);
                    return true;
                }
            }

            foreach (Transform child_list in spawnGroup)
            {
                child_transform = child_list.Find(parent_name);
                if (child_transform != null)
                {
                    foreach (Transform child_list2 in child_transform)
                    {
                        ret = child_list2.position.z;
                        Object.Destroy(path_asset);
                        return true;
                    }
                }
            }
        }
        Object.Destroy(path_asset);
        return false;
    }

    //根据路程计算t
    public float GetTime(float length)
    {
        // Lengths outside the path are clamped, so a negative length maps to the start and an
        // overlong one to the end.
        length = Mathf.Clamp(length, 0f, this.bezierPath.totalLength);
        return this.bezierPath.GetTimeByLength(length);
    }

    //得到当前t点的世界坐标
    public Vector3 GetPoint(float t)
    {
        return this.bezierPath.GetPoint(t);
    }

    //得到当前t点的旋转方向
    public Quaternion GetDirection(float t)
    {
        // LookRotation of the tangent gives a rotation whose forward follows the curve. The drop
        // side test takes its right vector from it.
        Vector3 velocity = this.bezierPath.GetDirection(t);
        return Quaternion.LookRotation(velocity);
    }

    //得到当前t点，起始到该点的长度
    public float GetLength(float time)
    {
        // The parameter is clamped to 0..1 before the length lookup.
        time = Mathf.Clamp(time, 0f, 1f);
        return this.bezierPath.GetLengthByTime(time);
    }

    //计算路程和对应的t
    public float GetTargetTime(Vector3 tar, float st, float et)
    {
        // Finds the curve parameter nearest tar by bisection. The interval end closer to tar keeps
        // its half, until the end points lie under 0.1 units apart, and then the closer end is
        // returned. For example, on 0..1, if point(0) is nearer, the search continues on 0..0.5.
        // Only end points are compared, so the curve must not double back near tar.
        Vector3 sr = this.bezierPath.GetPoint(st);
        Vector3 er = this.bezierPath.GetPoint(et);
        if ((sr - er).magnitude < 0.1f)
            return (sr - tar).magnitude < (er - tar).magnitude ? st : et;

        return (sr - tar).magnitude < (er - tar).magnitude ? GetTargetTime(tar, st, (st + et) / 2f) : GetTargetTime(tar, (st + et) / 2f, et);
    }

    //判断是否含有Boss
    public bool HaveBoss()
    {
        // This requires m_barrierGroup to be set.
        GameObject boss = GenericHelper.FindChildByPartName(m_barrierGroup.gameObject, "Boss", true);
        return boss != null;
    }

    //如果含有Boss则挂载到上一个关卡地图上
    public void SetBossParent(Transform parent, MapScript parentMS)
    {
        // Moves each barrier child whose name contains Boss under parent and points its curve
        // reference at parentMS, so it follows that map's path. Each one must carry a BossBase.
        Transform[] bosss = GenericHelper.FindChildByPartName(m_barrierGroup, "Boss", true);
        foreach (Transform cur in bosss)
        {
            cur.parent = parent;
            BossBase bossBase = cur.GetComponent<BossBase>();
            bossBase.bezierScript = parentMS;
            bossBase.SetZState();
            bossBase.OnIlde();
        }
    }
}
