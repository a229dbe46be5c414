/*
 * Runs an enemy that walks at the player. Each idle frame eases its speed toward the data speed.
 * While the player is still behind it, the enemy moves along the flattened direction to the
 * player; otherwise it moves along its own forward axis. After each move, a downward raycast snaps
 * it to the ground. Once disposed, it keeps walking forward at the same eased speed.
 */
using UnityEngine;

[AddComponentMenu("Barrier/Target Enemy")]
public class TargetEnemy : Barrier 
{
    private float d_forwardSpeed = 0f;
    public  float m_speedSmoothing = 2f;

	void Start()
	{
        InitBarrier();
	}

    // Snap the enemy onto the ground below it
    void ApplyGravity()
    {
        RaycastHit hitInfo;

        // The ray starts at the HP bar anchor and reaches three times d_height, hitting only
        // m_groundLayers. If nothing is hit, the position is left unchanged.
        if (Physics.Raycast(m_hpPosition.position, Vector3.down, out hitInfo, d_height * 3f, m_groundLayers.value))
        {
            _transform.position = hitInfo.point;
        }
    }

    protected override void CustomDisposed(Vector3 toward_barrier)
    {
        d_forwardSpeed = Mathf.Lerp(d_forwardSpeed, this.barrierData.speed, m_speedSmoothing * Time.deltaTime);

        _transform.Translate(0, 0, d_forwardSpeed * Time.deltaTime);
    }
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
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

        d_forwardSpeed = Mathf.Lerp(d_forwardSpeed, this.barrierData.speed, m_speedSmoothing * Time.deltaTime);

        Vector3 translate = Vector3.forward;
        if (dotProduct > 0)
        {
            toward_barrier.y = 0;
            // Translate defaults to local space, so the flattened direction to the player is
            // converted into local axes first.
            translate = _transform.InverseTransformDirection(-toward_barrier);
            translate = translate.normalized;
        }
        _transform.Translate(translate * d_forwardSpeed * Time.deltaTime);

        ApplyGravity();

		// When the player is still behind the enemy, toward_barrier.y was zeroed above, so this
		// range check uses horizontal distance only.
		if(toward_barrier.magnitude < this.barrierData.attackAnimate && null != barrierAnimation)
		{
			this.barrierAnimation.OnAttack();
		}
    }
}
