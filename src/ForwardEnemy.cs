/*
 * Drives a soldier that advances along a bezier path, weaves side to side within a randomly chosen
 * range, and attacks in range. Start sets up the kill and death sounds, picks the weave range and
 * a random lateral speed, and places the soldier at the path end. Each Idle frame eases forward
 * speed and applies the path delta. MoveX then shifts the soldier along the path normal and
 * reverses the lateral speed at each edge. On death it plays a sound and counts missions by object
 * name before deferring to Barrier.
 */
using UnityEngine;

[AddComponentMenu("Barrier/Forward Enemy")]
public class ForwardEnemy : Barrier
{
    private const float RANGE_MAX = 4.5f;
    /// <summary>
    /// Candidate weave half-widths, indexed by the random pick in Start.
    /// </summary>
    private readonly float[] rangeList = { 0f, 2, RANGE_MAX};
    public int rockLevel = 3;
    public GameObject attackEffect;

    protected AudioSource _enemyKill;
    protected AudioSource _enemyDead;

    /// <summary>
    /// Starts as the maximum lateral speed and is replaced in Start by a random value from -3 to 3;
    /// its sign flips at each weave edge.
    /// </summary>
    private float speed = 3.0f;
    private float rockRange;

    public float m_speedSmoothing = 2.0f;
    private float lastRange = 0;
    protected float d_forwardSpeed;

    void Awake()
    {
        calculateBezier = true;
    }
    void Start()
    {
        _enemyKill = GetComponent<AudioSource>();
        // The death sound gets its own AudioSource, so the attack clip on the existing source is
        // kept.
        _enemyDead = this.gameObject.AddComponent<AudioSource>();
        AudioClip Dead = Resources.Load("Audios/FrSold_2_Dide") as AudioClip;    
        if(_enemyKill != null)
        {
            _enemyKill.playOnAwake = false;
            // A Cavalry_Attack_2 attack clip selects Cavalry_Died as the death sound; any other
            // keeps FrSold_2_Dide.
            if(_enemyKill.clip.name == "Cavalry_Attack_2")
            {
                Dead = Resources.Load("Audios/Cavalry_Died") as AudioClip;
            }
        }
        _enemyDead.clip = Dead;
        _enemyDead.playOnAwake = false;
        InitBarrier();
        // The int Range excludes the maximum, so with rockLevel 3 the index is 0 to 2 and picks
        // a range of 0, 2 or 4.5; larger rockLevel values can leave rockRange at 0.
        int index = Random.Range(0, rockLevel);

        if(index < rangeList.Length)
        {
            rockRange = rangeList[index];
        }                       
        speed = Random.Range(-speed, speed);
        rockRange = Mathf.Min(rockRange, RANGE_MAX);
        p_runnedLength = bezierLength;
        Quaternion quat;
        MapLoop.instance.GetMapPosition(bezierScript, p_runnedLength, out p_lastVP, out quat);
        // Mathf.Atan returns radians and AngleAxis expects degrees, so 57.3 converts, as in MoveX.
        float angle = Mathf.Atan(speed / barrierData.speed)*57.3f;
        // The initial heading tilts by the angle of lateral against path speed; e.g. lateral 2 and
        // path speed 2 give atan(1), about 45 degrees.
        quat *= Quaternion.AngleAxis(angle, _transform.up);
        _transform.rotation = quat;
        if (barrierData.speed < 0)
        {
            _transform.rotation *= Quaternion.AngleAxis(180, _transform.up);
        }

    }

    protected override void CustomDisposed(Vector3 toward_barrier)
    {
        if (d_forwardSpeed < 0)
        {
            d_forwardSpeed = -d_forwardSpeed;
        }
        _transform.Translate(0, 0, d_forwardSpeed * Time.deltaTime);
    }

    ///<summary>
    /// <param name="player_forward"> dot 0, not in the sight </param>
    ///</summary>
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        float dot = Vector3.Dot(player_forward, toward_barrier);
        if(dot > 0)
        {
            if(null != gameObject.GetComponent<Health>())
            {
                var health = gameObject.GetComponent<Health>();
                if (!health.IsFirstHit())
                {
                    DisplayHpBar(true);
                    UpdateHpBar();
                }
            }
        }
        else
        {
            DisplayHpBar(false);
            d_state = BarrierState.Disposed;
        }
        d_forwardSpeed = Mathf.Lerp(d_forwardSpeed, barrierData.speed, m_speedSmoothing * Time.deltaTime);
        p_runnedLength += d_forwardSpeed * Time.deltaTime;
        Quaternion quat;
        Vector3 point;
        MapLoop.instance.GetMapPosition(bezierScript, p_runnedLength, out point, out quat);
        _transform.rotation = quat;
        if (barrierData.speed < 0)
        {
            _transform.rotation *= Quaternion.AngleAxis(180, _transform.up);
        }

        Vector3 move = point - p_lastVP;
        p_lastVP = point;
        _transform.Translate(move, Space.World);
        MoveX(point);
        // The attack starts only when none is playing, so the sound and effect fire once per
        // attack.
        if(toward_barrier.magnitude < barrierData.attackAnimate && null != barrierAnimation && !barrierAnimation.IsAttacking()) {
            if(null != attackEffect) {
                if(null != _enemyKill) {
                    _enemyKill.volume = GameDataMng.UserSetting.AudioVolume * 0.5f;
                    _enemyKill.Play();
                }
                attackEffect.SetActive(false);
                // Toggling attackEffect off then on restarts it even if it was still active.
                attackEffect.SetActive(true);                
            }            
            barrierAnimation.OnAttack();
        }
    }
    protected void MoveX(Vector3 center)
    {
        // A zero range, e.g. from index 0, means no weaving at all.
        if(Mathf.Approximately(rockRange, 0))
        {
            return;
        }
        Vector3 normal = MapLoop.instance.GetNormal(bezierScript, p_runnedLength);
        Vector3 offset = transform.position - center;
        // The lateral position is the offset's length along the (unit) normal.
        float dotX = Vector3.Dot(offset, normal);
        // E.g. dotX 1.9 and speed 3 at 60 fps give a range of 0.05 and a resRange of 1.95, inside
        // a range of 2; beyond 2 the position clamps to the edge and speed reverses.
        var range = speed * Time.deltaTime;
        float resRange = dotX + range;
        Vector3 tarPosition;
        if(resRange > rockRange)
        {
            tarPosition = normal * rockRange + center;
            speed *= -1;
        }
        else if(resRange < -rockRange)
        {
            tarPosition = -normal * rockRange + center;
            speed *= -1;
        }
        else
        {
            tarPosition = normal * resRange + center;
        }

        float angle = Mathf.Atan(speed / barrierData.speed)*57.3f;

        // CustomIdle resets rotation to the path rotation every frame before calling MoveX, so
        // this tilt does not accumulate across frames.
        transform.rotation *= Quaternion.AngleAxis(angle, _transform.up);
        transform.position = tarPosition;        
    }

    protected override void CustomDie()
    {
        _enemyDead.volume = GameDataMng.UserSetting.AudioVolume * 0.5f;
        _enemyDead.Play();
        string soldierName = transform.gameObject.name;

        // A FreeSoldier5 also counts the FreeSoldier missions, and a CamelRider2 also counts the
        // CamelRider ones.
        if(soldierName.Contains("FreeSoldier"))
        {
            GameRuntimeData.SetMission("MovedSoldier", 1);

            MissionManager.Share.Count("RunningSoldier");
            if(soldierName.Contains("FreeSoldier5"))
            {
                MissionManager.Share.Count("DeathSquads");
            }
        }
        else if(soldierName.Contains("CamelRider"))
        {
            GameRuntimeData.SetMission("CamelRider", 1);

            MissionManager.Share.Count("Cavalry");

            if(soldierName.Contains("CamelRider2"))
            {
                MissionManager.Share.Count("CavalryCourier");
            }
        }

        base.CustomDie();       
    }    
}
