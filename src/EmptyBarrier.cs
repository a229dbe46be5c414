/*
 * Runs a barrier with no HP bar and no reaction to bumps or death. It appears within display
 * distance while the game runs, stays Idle while ahead of the player and becomes Disposed once
 * behind; in Dead it destroys itself.
 */
using UnityEngine;

public class EmptyBarrier : Barrier
{    

    void Start()
    {
        InitBarrier();
    }    

    protected override void CustomInactive(Vector3 toward_barrier)
    {
        if (toward_barrier.magnitude < barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running)
        {
            DisplayHpBar(false);
			DisplayBody(true, true);
			d_state = BarrierState.Idle;
        }        
    }
          
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
		float dot = Vector3.Dot(player_forward, toward_barrier);
        if (dot > 0)
        {
            // The HP bar is kept hidden on every Idle frame.
            DisplayHpBar(false);
        }
        else
        {
            d_state = BarrierState.Disposed;
        }        
    }
        
    protected override void CustomBump()
    {
    }

    protected override void CustomDead()
    {
        Destroy(gameObject);
    }

	protected override void CustomDie()
	{

	}

    protected override void SetAshEffect()
    {
    }
}
