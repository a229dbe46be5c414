/*
 * Runs an enemy that jumps in toward the player. On the first idle frame with the player still
 * behind it, it starts the "into" animation and switches to Run. Running frames first refresh the
 * HP bar or dispose the enemy once it is passed, then return early while the into animation plays.
 * After that, the enemy heads horizontally straight at the player at a smoothed speed, takes its
 * vertical motion from the height change of the map path, and starts an attack when close. Speed,
 * path length and last path point are fields inherited from ForwardEnemy.
 */
using UnityEngine;


[AddComponentMenu("Barrier/Jump Enemy")]	
public class JumpEnemy : ForwardEnemy 
{
	protected override void FadeInModel()
	{
		if(null != textureColorChange)
		{
			// Runs only when a texture colour component exists.
			textureColorChange.SetStartShow(0f, true);
		}
	}
	protected override void CustomIdle (Vector3 player_forward, Vector3 toward_barrier)
	{
		// 判断玩家是否在杀手的前方区域
		float dotProduct = Vector3.Dot (player_forward, toward_barrier);
		
		// 玩家在杀手的前方区域（屏幕右方）
		if(dotProduct > 0)
		{
			if(null != gameObject.GetComponent<Health>())
            {
                Health health = gameObject.GetComponent<Health>();
                if(!health.IsFirstHit())
                {
                    DisplayHpBar(true);
                    UpdateHpBar();
                }
            }

			// The into animation starts and the state moves to Run in the same frame, so CustomRun
			// handles it from the next update.
			this.barrierAnimation.OnInto();

			this.d_state = BarrierState.Run;
		}
		else
		{
			DisplayHpBar(false);
			this.d_state = BarrierState.Disposed;	
		}
	}

    protected override void CustomRun(Vector3 player_forward, Vector3 toward_barrier)
    {
		// 判断玩家是否在杀手的前方区域
        float dotProduct = Vector3.Dot (player_forward, toward_barrier);

        // 玩家在杀手的前方区域（屏幕右方）
        if(dotProduct > 0)
        {
			if(null != gameObject.GetComponent<Health>())
            {
                Health health = gameObject.GetComponent<Health>();
                if(!health.IsFirstHit())
                {
                    DisplayHpBar(true);
                    UpdateHpBar();
                }
            }
        }
        else
        {
			DisplayHpBar(false);
            this.d_state = BarrierState.Disposed;
        }

		// Disposal above still takes effect during the into animation, but movement and attack
		// wait for it to end.
		if(this.barrierAnimation.IsInto())
		{
			return;	
		}

		this.barrierAnimation.OnIdle();

        // Eases toward the target speed: from 0 toward 10 with smoothing 2 and a 0.02 s frame, the
        // factor is 0.04, so the speed becomes 0.4.
        d_forwardSpeed = Mathf.Lerp(d_forwardSpeed, this.barrierData.speed, m_speedSmoothing * Time.deltaTime);
        p_runnedLength += d_forwardSpeed * Time.deltaTime;
        Vector3 new_position;
        Quaternion barrier_rotation;
        // p_runnedLength is only used to sample a point and rotation on the path.
        MapLoop.instance.GetMapPosition(this.bezierScript, p_runnedLength, out new_position, out barrier_rotation);
        _transform.rotation = barrier_rotation;
        // 如果速度是负数：杀手朝相反的方向运动
        if (this.barrierData.speed < 0)
        {
            // A negative data speed means the enemy runs backwards along the path, so the model is
            // turned 180 degrees about its up axis.
            _transform.rotation = _transform.rotation * Quaternion.AngleAxis(180f, _transform.up);
        }

        // 在x轴不是直线运动，加上一个杀手沿着路径曲线计算得到的y轴速度
        Vector3 offset = new_position - p_lastVP;
        // p_lastVP must be updated every frame so that offset.y is exactly the path's height
        // change over one frame.
        p_lastVP = new_position;
		
		Vector3 targetVector = ShootManager.instance.playerTransform.position -_transform.position;
		float vectorLength = targetVector.magnitude;
		// Normalises the vector to the player and scales it by the absolute speed. With a target
		// vector of (3, 0, 4) the length is 5, and a speed of 10 gives x 6 and z 8.
		float newSpeedX = targetVector.x / vectorLength * Mathf.Abs(d_forwardSpeed);
		float newSpeedZ = targetVector.z / vectorLength * Mathf.Abs(d_forwardSpeed);

        Vector3 pos = ShootManager.instance.transform.position;
        pos = new Vector3(pos.x, pos.y, Mathf.Abs(pos.z));

        // offset.y is already a per-frame displacement, so unlike x and z it is not multiplied by
        // deltaTime.
        _transform.Translate(newSpeedX * Time.deltaTime, offset.y, newSpeedZ * Time.deltaTime, Space.World);
		// An attack starts only if none is playing. The effect is switched off and on again so it
		// restarts from its beginning.
		if(toward_barrier.magnitude < this.barrierData.attackAnimate && null != barrierAnimation && !barrierAnimation.IsAttacking())
		{
            if(null != attackEffect)
            {
                if (_enemyKill != null)
                {
                    _enemyKill.volume = GameDataMng.UserSetting.AudioVolume;
                    _enemyKill.Play();
                }
                attackEffect.SetActive(false);
                attackEffect.SetActive(true);
            }
			this.barrierAnimation.OnAttack();
		}
    } 
}
