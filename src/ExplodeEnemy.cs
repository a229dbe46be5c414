/*
 * Drives an enemy that runs along a bezier path while closing in on the player horizontally, and
 * explodes in attack range, when killed or when bumped. Start places it at the path end given by
 * bezierLength. Each Idle frame eases speed, advances the path length, and combines the path's
 * height change with a world-space step toward the player. Explode spawns an effect and damages
 * each Health found on the Rayhit layer within the weapon radius.
 */
using UnityEngine;

[AddComponentMenu("Barrier/Explode Enemy")]
public class ExplodeEnemy : Barrier
{
    public Transform explosionPosition;
    public GameObject explosionPrefab;

    public float m_speedSmoothing = 2.0f;
    protected float d_forwardSpeed;
    private Vector3 d_lastOrient = new Vector3();

    void Awake()
    {
        calculateBezier = true;            
    }
    void Start()
    {
        InitBarrier();
        p_runnedLength = bezierLength;
        Quaternion quat;
        MapLoop.instance.GetMapPosition(bezierScript, p_runnedLength, out p_lastVP, out quat);
        _transform.rotation = quat;
        if (barrierData.speed < 0)
        {
            _transform.rotation *= Quaternion.AngleAxis(180, _transform.up);
        }
        Debug.Log("ExplodeEnemy");
    }

    protected override void CustomDisposed(Vector3 toward_barrier)
    {
        // Speed is made positive so a Disposed enemy keeps moving along its local forward axis,
        // whichever way it ran on the path.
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
        Debug.Log("ExplodeEnemy Idle");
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

        Vector3 direction = ShootManager.instance.playerTransform.position - _transform.position;
        float size = direction.magnitude;
        // E.g. a player offset of (3, 0, 4), distance 5, and speed ±10 give x and z offsets of 6
        // and 8 units per second.
        float offsetX = direction.x / size * Mathf.Abs(d_forwardSpeed);
        float offsetZ = direction.z / size * Mathf.Abs(d_forwardSpeed);

        Vector3 targetPos = ShootManager.instance.transform.position;
        // Target z is made non-negative before LookAt, so facing uses ShootManager's position with
        // a negative z mirrored.
        targetPos = new Vector3(targetPos.x, targetPos.y, Mathf.Abs(targetPos.z));

        _transform.LookAt(targetPos);

        // The x and z step (toward the player, in world space) is scaled by deltaTime, but move.y
        // is already a per-frame path delta.
        _transform.Translate(offsetX * Time.deltaTime, move.y, offsetZ * Time.deltaTime, Space.World);
        if (toward_barrier.magnitude < barrierData.attackAnimate)
        {
            Explode();
            // Destroy takes effect after the current frame, so the explosion above is fully
            // applied first.
            Destroy(gameObject);
            
        }
    }
    
    protected override void CustomDie()
    {
        // Death plays a sound, records a BombSoldier mission and a kill, then explodes, drops
        // items and removes the object; CustomBump does the same without the sound or mission.
        MusicCommon.CreateNewMusic("BomMan_Died");

        GameRuntimeData.SetMission("BombSoldier", 1);

        GameScore.kills += 1;

        Explode();

        ApplyDrop();
        Destroy(gameObject);

        d_state = BarrierState.Dead;
    }

    protected override void CustomBump()
    {

        GameScore.kills += 1;
       

        Explode();

        ApplyDrop();
        Destroy(gameObject);

        d_state = BarrierState.Dead;
    }

    /// <summary>
    /// Hides the model, waits half a second, then drops items and removes the object; it has to be
    /// run with StartCoroutine.
    /// </summary>
    System.Collections.IEnumerator DelayDrop()
    {
        m_model.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        ApplyDrop();  
        Destroy(gameObject);

        d_state = BarrierState.Dead;

    }
    protected void Explode()
    {
        var boomEffect = Spawner.Spawn(explosionPrefab, explosionPosition.position, explosionPosition.rotation);
        var boom = boomEffect.GetComponent<SpawnerExplode>();
        boom.Explode(barrierData.weaponDamage, barrierData.weaponInfo);
        // The damage query is centred on the enemy's transform, not explosionPosition, with radius
        // weaponInfo.
        Collider[] coldArray = Physics.OverlapSphere(transform.position, barrierData.weaponInfo, LayerMask.GetMask("Rayhit"));
        foreach (var c in coldArray)
        {
            if (c.name != null && !c.name.Contains("HeadBox"))
            {
                Health health = c.transform.parent.GetComponent<Health>();
                if (health)
                {
                    health.OnDamage(barrierData.weaponDamage, true);
                }
            }
        }
    }
}
