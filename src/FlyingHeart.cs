/*
 * Moves a pickup that first flies away from its spawn point on a fixed diagonal, then homes in on
 * a point 1.35 units above the player. On arrival it adds m_HPValue to GameScore.hp and destroys
 * itself. Each Update first checks state transitions, then sets direction and speed for the
 * current state and translates.
 */
using UnityEngine;

public class FlyingHeart : MonoBehaviour
{
    public float m_HPValue = 5f;

    /// <summary>
    /// Starts as RunAway, since that enum member is 0.
    /// </summary>
    private HeartState d_state;

    private float d_runAwayDis = 5.0f;

    private float d_attractedDis = 0.5f;



    private Vector3 d_startPosition;



    private float d_moveSpeed;

    private Vector3 d_moveDirection;



    private Transform _transform;

    void Start ()
    {
        _transform = transform;
        d_startPosition = _transform.position;


    }

    void Update ()
    {

        Vector3 target = ShootManager.instance.playerTransform.position + Vector3.up * 1.35f;


        switch (d_state)
        {
            case HeartState.RunAway:
                // Homing begins once the heart is more than d_runAwayDis (5) from where it
                // started.
                if (Vector3.Distance(d_startPosition, _transform.position) > d_runAwayDis)
                {
                    d_state = HeartState.BeingAttracted;
                }
                break;
            case HeartState.BeingAttracted:
                if (Vector3.Distance(target, _transform.position) < d_attractedDis)
                {
                    d_state = HeartState.GetAttracted;

                    GameScore.hp += m_HPValue;
                    Destroy(gameObject);
                }
                break;
            case HeartState.GetAttracted:
                break;
        }


        switch (d_state)
        {
            case HeartState.RunAway:
                // Direction (2, 1, 2) normalises to (2/3, 1/3, 2/3) and is applied in local space
                // at 30 units per second.
                d_moveDirection = Vector3.forward * 2 + Vector3.right * 2 + Vector3.up * 1;
                d_moveDirection = d_moveDirection.normalized;
                d_moveSpeed = 30.0f;
                break;
            case HeartState.BeingAttracted:
                d_moveDirection = target - _transform.position;
                d_moveDirection = d_moveDirection.normalized;
                d_moveSpeed = 30.0f;
                break;
            case HeartState.GetAttracted:
                d_moveSpeed = 0.0f;
                break;
        }


        _transform.Translate(d_moveDirection * d_moveSpeed * Time.deltaTime);
    }


    enum HeartState
    {
        RunAway = 0,
        BeingAttracted = 10,
        GetAttracted = 20
    }
}
