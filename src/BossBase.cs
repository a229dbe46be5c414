/*
 * Drives a boss enemy on top of Barrier's state handling. Start finds the boss config by
 * barrierData.config_id and attaches ShootPort components to named model children, grouped by port
 * id into PortFactory objects. While inactive, the boss appears once the player is within
 * displayDistance. It is then pinned that far ahead of the player and plays an entry run that
 * raises lastZ to 0. In the idle state it waits out the intro clip, then loops X/Z movement tracks
 * and an attack timeline that fires ports, and turns angry after AngryTime. Each frame its
 * position is rebuilt from a map curve point plus lastX, height and lastZ.
 */
using UnityEngine;

using System.Collections.Generic;

using Assets.Scripts.InfoGame;
using Assets.Scripts.Common.GameInfo.InfoGame;

using Assets.Scripts.Battle.Port;

[AddComponentMenu("Barrier/Boss")]
public class BossBase : Barrier
{
    public GameObject crashSmoke;
    public GameObject crashExplode;
    protected bool m_entry = true;
    protected bool d_isFirst = true;
    /// <summary>
    /// Length returned by OnInto in Entry; CustomIdle keeps the boss invincible and off its tracks
    /// until aniPlaytime reaches it.
    /// </summary>
    private float aniTime = -1;
    /// <summary>
    /// World z of the current map segment's origin; subtracting it from a world z gives the
    /// distance along that segment's curve.
    /// </summary>
    protected float zState;

    private GameObject uiRoot;

    private BossGameInfo mbossInfo = null;

    /// <summary>
    /// Vertical offset above the map curve, taken from the boss's y on first placement.
    /// </summary>
    protected float height;

    /// <summary>
    /// fireTime counts up from the last OnAttack call, and the attack clip plays while it is below
    /// fireDuration.
    /// </summary>
    private float fireDuration;
    private float fireTime;

    private float aniPlaytime;

    /// <summary>
    /// Port groups keyed by port id from the boss config; attack timeline entries refer to these
    /// ids.
    /// </summary>
    Dictionary<int, PortFactory> portList = new Dictionary<int, PortFactory>();

    protected TrackConfig entryTrack;

    /// <summary>
    /// speedX and lastX are the sideways speed and offset across the curve; speedZ and lastZ are
    /// the forward speed and the offset from the anchor ahead of the player.
    /// </summary>
    private float speedX;
    /// <summary>
    /// trackXLine is elapsed time, trackXState is when the current pass over the track keys began,
    /// and trackXList holds the keys still pending.
    /// </summary>
    private float trackXLine;
    private float trackXState;
    private TrackConfig xTrack;
    private List<float> trackXList = new List<float>();

    protected float speedZ;
    /// <summary>
    /// Same roles as the X track fields, for forward motion.
    /// </summary>
    private float trackZLine;
    private float trackZState;
    private TrackConfig zTrack;
    private List<float> trackZList = new List<float>();

    protected float lastZ;
    protected float lastX;

    /// <summary>
    /// Attack timeline clock and the start time of its current pass; actList holds the attack keys
    /// not yet fired in this pass.
    /// </summary>
    private float timeLine;
    private float timeState;
    private List<float> actList = new List<float>();
    private AudioSource _bossRunAudio;
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened boss.
    /// </summary>
    private static BossBase m_instance;
    private bool m_recorded = false;

    public static BossBase instance
    {
        get
        {
            return m_instance;
        }
    }

    private bool mIsAngry = false;
    public bool isAngry
    {
        get
        {
            return mIsAngry;
        }
    }

    public void SetZState()
    {
        // Re-syncs zState to the segment currently held in bezierScript.
        zState = bezierScript.transform.position.z;
    }

    public void OnIlde()
    {
        // Plays the run clip while invincible and the idle clip otherwise.
        if (_health.invincible)
        {
            barrierAnimation.OnRun();
        }
        else
        {
            barrierAnimation.OnIdle();
        }
    }

    public BossGameInfo bossInfo
    {
        get
        {
            return mbossInfo;
        }
    }

    public float Hp
	{
		get 
		{
			return this._health.HealthValue;
		}
	}
	
    public void Init(BossGameInfo bossInfo)
    {
        // Start overwrites this when a config matches config_id; if none matches, a value set here
        // keeps Start from stopping.
        mbossInfo = bossInfo;
    }

    void Awake()
    {
        calculateBezier = true;
        m_instance = this;
    }

    // Use this for initialization
    protected virtual void Start()
    {
        isBoss = true;
        InitBarrier();
        _bossRunAudio = base.GetComponent<AudioSource>();
        // Linear search of the boss configs; the first one whose ID matches wins.
        foreach (KeyValuePair<int, BossGameInfo> kv in GameDataMng.GameInfo.BossesConfig)
        {
            if (kv.Value.ID == barrierData.config_id)
            {
                mbossInfo = kv.Value;
                break;
            }
        }

        if (mbossInfo == null)
        {
            Debug.LogError("can not find boss by id: " + barrierData.config_id);
            // Destroys only this component, before any ports are added; the GameObject stays.
            Destroy(this);
            return;
        }

        CreateModel();
        AddPorts();

        Quaternion q2;
        MapLoop.instance.GetMapPosition(bezierScript, bezierLength, out p_lastVP, out q2);
        // lastX starts as the sideways distance between the boss and the curve point at
        // bezierLength.
        lastX = transform.position.x - p_lastVP.x;
    }

    protected override void CustomInactive(Vector3 toward_barrier)
    {
        // First contact happens only while the game is running and the player is within
        // displayDistance. UpdatePosition clears d_isFirst, so the entry block below also runs in
        // the same frame.
        if (d_isFirst && toward_barrier.magnitude < barrierData.displayDistance)
        {
            if(ShootManager.instance.gameStatus == ShootStatus.Running)
            {
                DisplayBody(true, true);
                // Stays invincible through the entry run and the intro clip; CustomIdle clears it
                // afterward.
                _health.invincible = true;
                UpdateHpBar();
                UpdatePosition();
            }
        }

        if (!d_isFirst)
        {
            FadeInModel();
            // Entry returns true once lastZ has reached 0 and the intro clip has been started.
            if (Entry(Time.deltaTime))
            {
                d_state = BarrierState.Idle;
            }
        }
    }

    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        UpdatePosition();
        aniPlaytime += Time.deltaTime;
        // Until the intro clip's length has passed, the boss only follows the player and refreshes
        // its hp bar, with no track movement or attacks.
        if (aniPlaytime < aniTime)
        {
            UpdateHpBar();
            PunchZ();
            return;
        }

        _health.invincible = false;

        // Order matters: the movement tracks run first, then the attack timeline, then the choice
        // between attack and idle clips.
        ParseTrackLine(Time.deltaTime);
        ParseTimeLine(Time.deltaTime);
        RefreshAnimation(Time.deltaTime);
    }

    protected override void CustomDamage()
    {
        if(_health.invincible)
        {
            return;
        }

        base.CustomDamage();
		// Passes current health over max hp, so the panel shows the fraction remaining.
		GSPanelMain.instance.IntoBoss(_health.HealthValue/barrierData.hp,true);
    }

    protected override void CustomDie()
    {
        DisplayHpBar(false);
        DisplayBody(false, true);
        GameScore.kills++;
        barrierAnimation.OnDie(0.25f);
        if (crashSmoke)
        {
            crashSmoke.SetActive(true);
        }
        d_state = BarrierState.Dead;

        GSPanelMain.instance.OnShowBossHint(false);
    }

    /// <summary>
    /// Runs however the boss is removed, undoing the encounter flag and player speed that
    /// UpdatePosition set on first placement.
    /// </summary>
    protected virtual void OnDestroy()
    {
        GameRuntimeData.currentEncounterBoss = false;
        PlayerShoot.instance.RestorePlayerSpeed();
    }

    private void CreateModel()
    {
        // Ports are later searched for under this model root.
        uiRoot = m_model;
    }

    private void AddPorts()
    {
        // Each entry maps a port id to child names; every child found gets one ShootPort in that
        // id's group.
        Dictionary<int, Dictionary<string, int>> portsConfig = mbossInfo.PortsConfig;
        foreach (KeyValuePair<int, Dictionary<string, int>> kv in portsConfig)
        {
            int portId = kv.Key;
            PortGameInfo portInfo;
            bool res = GameDataMng.GameInfo.PortsConfig.TryGetValue(portId, out portInfo);
            // Port ids missing from the global port table are skipped, and no group is created for
            // them.
            if (!res)
            {
                continue;
            }

            PortFactory portFactory = new PortFactory(this, portInfo.type);
            foreach (KeyValuePair<string, int> item in kv.Value)
            {
                string childName = item.Key;
                // Recursive search by name under the model; missing children are skipped, so a
                // group can end up empty.
                GameObject parent = GenericHelper.FindChildByName(uiRoot, childName, true);
                if (parent == null)
                {
                    continue;
                }

                ShootPort port = AddOnePort(parent, portInfo);
                portFactory.AddPort(port);
            }

            // The keys come from a dictionary, so Add never meets a duplicate here.
            portList.Add(portId, portFactory);
        }
    }

    private ShootPort AddOnePort(GameObject parent, PortGameInfo portInfo)
    {
        // Each port is given the boss's barrier data and _health, and a reference back to this
        // boss.
        ShootPort port = parent.AddComponent<ShootPort>();
        port.bd = barrierData;
        port.Init(portInfo);
        port.parentHp = _health;
        port.bossParent = this;
        return port;
    }

    protected virtual void UpdatePosition()
    {
        if(ShootManager.instance == null)
        {
            return;
        }

        Vector3 pos = transform.position;
        // Pins the boss displayDistance ahead of the player on z on every call; the entry run and
        // RangeZ add lastZ to this anchor.
        pos.z = ShootManager.instance.playerTransform.position.z + barrierData.displayDistance;
        transform.position = pos;

        // One-time setup on first placement, which ends by setting d_isFirst to false.
        if (d_isFirst)
        {
            MapScript nextMap = MapLoop.instance.GetNextMapScript();
            // If the boss already lies past the next segment's start, that segment's curve is
            // used.
            if (pos.z > nextMap.transform.position.z)
            {
                bezierScript = nextMap;
            }
            zState = bezierScript.transform.position.z;
            
            // The hover height is whatever y the boss has at this moment.
            height = pos.y;

            GSPanelMain.instance.OnShowBossHint(true);
            if(_bossRunAudio != null)
            {
                _bossRunAudio.volume = GameDataMng.UserSetting.AudioVolume;
                _bossRunAudio.Play();
            }

            GameRuntimeData.currentEncounterBoss = true;
            PlayerShoot.instance.SetPlayerSpeed();
            ShootManager.instance.playerGameObject.SendMessage("OnHelicopter", SendMessageOptions.DontRequireReceiver);

            GSPanelMain.instance.IntoBoss(1,true);

            // Only entry tracks of Type 1 set up an entry run. For example, Range 20 and Speed 10
            // give lastZ = -20 and 2 s to reach 0. Otherwise lastZ stays at 0 and Entry finishes
            // on its first call.
            bool res = GameDataMng.GameInfo.TrackConfig.TryGetValue(mbossInfo.TrackEntry, out entryTrack);
            if (res && entryTrack != null)
            {
                if (entryTrack.Type == 1)
                {
                    lastZ = -Mathf.Abs(entryTrack.Range);
                    speedZ = Mathf.Abs(entryTrack.Speed);
                }
            }

            d_isFirst = false;
        }
    }

    bool Entry(float timeDelta)
    {
        UpdatePosition();
        // While still short of the anchor, the boss runs forward and is placed on the curve at the
        // anchor z plus the negative lastZ.
        if (lastZ < 0)
        {
            barrierAnimation.OnRun();

            Vector3 pos = transform.position;
            // speedZ holds the absolute Speed, so a negative Speed also brings lastZ up to 0.
            lastZ += speedZ * timeDelta;
            pos.z += lastZ;

            PunchZ(pos.z);
            UpdateHpBar();
            return false;
        }

        // Clearing speedZ leaves the Z track in the idle state to set its own speed.
        entryTrack = null;
        speedZ = 0;
        // OnInto's return value becomes the intro wait time used by CustomIdle.
        aniTime = barrierAnimation.OnInto();

        return true;
    }

    void ParseTrackLine(float timeDelta)
    {
        // Both axes advance their timelines first, so the speeds are current before any move.
        ParseTrack(ref trackXLine, ref trackXState, ref xTrack, ref speedX, mbossInfo.trackXLine, trackXList, timeDelta);
        ParseTrack(ref trackZLine, ref trackZState, ref zTrack, ref speedZ, mbossInfo.trackZLine, trackZList, timeDelta);

        if(zTrack != null)
        {
            // RangeZ works on transform z, which UpdatePosition reset to the anchor earlier in the
            // same frame.
            RangeZ();
        }

        // PunchZ puts the boss on the curve at the new z and returns the curve point that RangeX
        // uses as its centre.
        Vector3 lastPos = PunchZ();
        if(xTrack != null)
        {
            // Curve normal at the boss's distance along the current segment.
            Vector3 normal = MapLoop.instance.GetNormal(bezierScript, transform.position.z - zState);
            RangeX(lastPos, normal);
        }

        UpdateHpBar();
    }

    /// <summary>
    /// Replays a timeline of track changes in a loop. When the pending list is empty it is refilled
    /// with every key, and state records when the pass began; otherwise the head key fires once
    /// time exceeds key + state. Example with keys {0, 4}: frame 1 refills, key 0 fires on the next
    /// frame, key 4 about 4 s later, and the next frame refills again. Keys follow the dictionary's
    /// enumeration order, at most one fires per frame, and an empty config never sets a track.
    /// </summary>
    private void ParseTrack(ref float time, ref float state, ref TrackConfig track, ref float speed, Dictionary<float, TrackConfig> config, List<float> timeLine, float deltaTime)
    {
        time += deltaTime;

        if (timeLine.Count != 0)
        {
            float timeKey = timeLine[0];
            if (time > timeKey + state)
            {
                track = config[timeKey];
                speed = track.Speed;

                // Removes the first matching value, which is this head entry.
                timeLine.Remove(timeKey);
            }
        }
        else
        {
            timeLine.AddRange(config.Keys);

            state = time;
        }
    }

    /// <summary>
    /// Moves sideways along the curve normal, bouncing between ±Range. Example: with Range 3, lastX
    /// 2.9, speedX 4 and dt 0.05, realX = 3.1 &gt; 3, so the boss is placed at 3 along the normal
    /// and speedX becomes -4.
    /// </summary>
    void RangeX(Vector3 center, Vector3 normal)
    {
        float tempDeltaX = speedX * Time.deltaTime;
        float realX = lastX + tempDeltaX;

        Vector3 newPos;
        if (realX > xTrack.Range)
        {
            newPos = normal * xTrack.Range + center;
            speedX *= -1;
        }
        else if (realX < -xTrack.Range)
        {
            newPos = -normal * xTrack.Range + center;
            speedX *= -1;
        }
        else
        {
            newPos = normal * realX + center;
        }

        // Height is measured from the curve point, not from the ground.
        newPos.y = center.y + height;
        transform.position = newPos;

        // lastX is stored as the world x difference, which PunchZ adds to the curve x in the next
        // frame.
        lastX = newPos.x - center.x;
    }

    /// <summary>
    /// Bounces lastZ between ±Range. Example: with Range 5, lastZ 4.8, speedZ 6 and dt 0.05, 4.8 +
    /// 0.3 &gt; 5, so lastZ is clamped to 5 and speedZ becomes -6.
    /// </summary>
    void RangeZ()
    {
        Vector3 pos = transform.position;
        float tempDeltaZ = Time.deltaTime * speedZ;
        if (tempDeltaZ + lastZ > zTrack.Range)
        {
            speedZ *= -1;
            lastZ = zTrack.Range;
        }
        else if (tempDeltaZ + lastZ < -zTrack.Range)
        {
            speedZ *= -1;
            lastZ = -zTrack.Range;
        }
        else
        {
            lastZ += tempDeltaZ;
        }

        // Added to the anchor z that UpdatePosition sets each frame, so lastZ is an offset, not a
        // running total of transform z.
        pos.z += lastZ;
        transform.position = pos;
    }

    protected Vector3 PunchZ()
    {
        return PunchZ(transform.position.z);
    }

    /// <summary>
    /// Snaps the boss onto the map curve at world z posz. It uses the next segment once posz
    /// reaches that segment's start and the current one otherwise, refreshes zState, and samples
    /// the curve at posz - zState. The boss's x and y become that point plus lastX and height.
    /// </summary>
    protected Vector3 PunchZ(float posz)
    {
        MapScript nextMap = MapLoop.instance.GetNextMapScript();
        if (posz >= nextMap.transform.position.z)
        {
            bezierScript = nextMap;

            zState = bezierScript.transform.position.z;
        }
        else
        {
            bezierScript = MapLoop.instance.GetCurrentMapScript();
            zState = bezierScript.transform.position.z;
        }

        Vector3 lastPos;
        Quaternion lastQa;
        MapLoop.instance.GetMapPosition(bezierScript, posz - zState, out lastPos, out lastQa);

        Vector3 newPos = transform.position;
        newPos.x = lastPos.x + lastX;
        newPos.y = lastPos.y + height;
        newPos.z = posz;
        transform.position = newPos;

        // Returns the bare curve point, without lastX or height.
        return lastPos;
    }

    public void Reset()
    {
        // Restarts the attack timeline from zero with every key pending, and clears the angry
        // flag.
        timeLine = timeState = 0;
        actList.Clear();
        actList.AddRange(mbossInfo.AtkTimeLine.Keys);
        mIsAngry = false;
    }

    void ParseTimeLine(float deltaTime)
    {
        timeLine += deltaTime;

        // Past AngryTime with the player still alive, every port group of type 2 fires and the
        // timeline restarts. With player hp at 0 nothing is reset, so this branch repeats each
        // frame.
        if (timeLine > mbossInfo.AngryTime)
        {
            GSPanelMain.instance.OnShowBossAngry(false);
            GSPanelMain.instance.AngryBoss();

            if (GameScore.hp > 0.0f)
            {
                mIsAngry = true;
                foreach (KeyValuePair<int, PortFactory> kv in portList)
                {
                    PortFactory factory = kv.Value;
                    if (factory.GetPortType() == 2) //open fire
                    {
                        factory.Fire();
                    }
                }

                Reset();
            }
        }
        else
        {
            // The warning shows during the last second before AngryTime, e.g. from 9 s on when
            // AngryTime is 10.
            if (timeLine > (mbossInfo.AngryTime - 1))
            {
                GSPanelMain.instance.OnShowBossAngry(true);
            }

            // Same loop as ParseTrack: refill when empty, otherwise fire the head key once
            // timeLine passes key + timeState; unknown port ids are skipped.
            if (actList.Count != 0)
            {
                float timeKey = actList[0];
                if (timeLine > timeKey + timeState)
                {
                    int portIndex = mbossInfo.AtkTimeLine[timeKey];

                    PortFactory factory;
                    if (portList.TryGetValue(portIndex, out factory))
                    {
                        factory.Fire();
                    }

                    actList.Remove(timeKey);
                }
            }
            else
            {
                actList.AddRange(mbossInfo.AtkTimeLine.Keys);

                timeState = timeLine;
            }
        }
    }

    void RefreshAnimation(float deltaTime)
    {
		// Both values start at 0, so the idle clip plays until the first OnAttack call opens an
		// attack window.
		fireTime += deltaTime;
        if (fireTime < fireDuration)
        {
            barrierAnimation.OnAttack();
        }
        else
        {
            barrierAnimation.OnIdle();
        }
    }

	public bool IsAttackLoop()
	{
		return barrierAnimation.IsAttackLoop();
	}

	public void OnAttack(float duration)
	{
        // Restarts the attack clip window; RefreshAnimation picks it up on its next call.
        fireTime = 0;
		fireDuration = duration;
	}

    protected void RecordMission()
    {
        // Counts the mission at most once per boss, even when called on every dead-state call.
        if (m_recorded) return;
        m_recorded = true;

        GameRuntimeData.SetMission("Boss", 1);
        MissionManager.Share.Count("Boss");

        GSPanelMain.instance.OnMissionFinish();
    }
}
