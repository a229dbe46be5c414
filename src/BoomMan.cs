/*
 * Drives a path-following enemy that explodes on reaching the player, reusing ExplodeEnemy's
 * movement fields and Explode. CustomIdle starts the entry animation and hands off to Run while
 * the barrier lies ahead of the player. CustomRun waits for that animation to end, then advances
 * along the bezier path, steers horizontally straight at the player, and explodes and destroys
 * itself inside attack range. In either state, a barrier that falls behind the player hides its HP
 * bar and becomes Disposed.
 */
using UnityEngine;

[AddComponentMenu("Barrier/Boom Man")]
public class BoomMan : ExplodeEnemy
{
    ///<summary>
    /// <param name="player_forward"> dot 0, not in the sight </param>
    ///</summary>
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {        
        float dot = Vector3.Dot(player_forward, toward_barrier);
        // A positive dot product means the barrier lies in front of the player; zero or negative
        // counts as out of sight.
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
            // animation transition started.
            barrierAnimation.OnInto();
            // Run is entered in the same frame the entry animation starts; CustomRun then waits
            // until IsInto turns false.
            d_state = BarrierState.Run;
        }
        else
        {
            DisplayHpBar(false);
            d_state = BarrierState.Disposed;
        }
    }
    protected override void CustomRun(Vector3 player_forward, Vector3 toward_barrier)
    {
        float dot = Vector3.Dot(player_forward, toward_barrier);
        if (dot > 0)
        {
            if (null != gameObject.GetComponent<Health>())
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
            return;
        }
        // While the entry animation plays, the barrier stands still and p_runnedLength does not
        // advance.
        if (barrierAnimation.IsInto())
        {
            return;
        }                
        barrierAnimation.OnRun();
        // Speed eases toward barrierData.speed; e.g. at smoothing 2 and 60 fps each frame closes
        // 1/30 of the gap, so going from 0 toward 6 the first frame gives 0.2.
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
        // Horizontal step is the unit direction to the player scaled by the current speed (either
        // sign of path speed closes in), taken in world space; the path's own height change is
        // kept in move.y.
        float offsetX = direction.x / size * Mathf.Abs(d_forwardSpeed);
        float offsetZ = direction.z / size * Mathf.Abs(d_forwardSpeed);

        Vector3 targetPos = ShootManager.instance.transform.position;
        targetPos = new Vector3(targetPos.x, targetPos.y, Mathf.Abs(targetPos.z));

        // LookAt replaces the path rotation set above; the translation below is in world space, so
        // the facing does not change the step.
        _transform.LookAt(targetPos);

        _transform.Translate(offsetX * Time.deltaTime, move.y, offsetZ * Time.deltaTime, Space.World);
        if (toward_barrier.magnitude < barrierData.attackAnimate)
        {
            Explode();
            Destroy(gameObject);

        }
    }
}
