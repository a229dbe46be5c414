/*
 * Plays the model's animation at AnimationRate on the animOnly clip whenever the player comes
 * within barrierData.attackAnimate and nothing is playing. CustomIdle never changes the state.
 */
using UnityEngine;

public class AutoBarrier : Barrier
{
    public AnimationClip animOnly;
    public float AnimationRate = 1.0F;

    void Start()
    {
        InitBarrier();
    }
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        if (toward_barrier.magnitude < barrierData.attackAnimate)
        {
            if (_animation != null)
            {
                if (!_animation.isPlaying)
                {
                    _animation[animOnly.name].speed = AnimationRate;
                    _animation.Play();
                }
            }
        } 
    }
}
