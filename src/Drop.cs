/*
 * Drives a pickup through two states: it starts hidden and inactive, then becomes visible and
 * collectable once the player comes within dropData.displayDistance while no boss is engaged and
 * the game is running. InitDrop must run first, because it caches the transform and subscribes
 * OnCollectTrigger to the collect box's TriggerBox. That trigger routes "CollectBox", "Magnet" and
 * "Vehicle" hits to virtual hooks that subclasses override. After a magnet hit, each Update pulls
 * the drop toward the magnet's owner.
 */
using UnityEngine;

public class Drop : MonoBehaviour
{
    protected Transform _transform;
    public GameObject m_collectBox;
    public GameObject m_model;

    protected enum DropState
    {
        Inactived = 0,
        Idle = 5,
    }

    /// <summary>
    /// Set to Inactived by InitDrop and moved to Idle only by CustomInactive; Update dispatches on
    /// it every frame.
    /// </summary>
    protected DropState d_state;

    private bool d_magneting;
    private Transform d_magnetTarget;
    private float d_magnetSpeed;
    /// <summary>
    /// Latches true on the first magnet hit, so later magnet triggers are ignored; Vehicle sets it
    /// without starting the pull.
    /// </summary>
    protected bool d_magneted;

    public DropData dropData { get; set; }

    public bool calculateBezier { get; set; }
    public float bezierLength { get; set; }
    public float bezierDistance { get; set; }


    /// <summary>
    /// Must run before the first Update, which reads _transform; every subclass calls it from
    /// Start.
    /// </summary>
    protected void InitDrop()
    {
        _transform = transform;
        
        if (m_collectBox != null)
        {
            TriggerBox dropBox = m_collectBox.GetComponent<TriggerBox>();
            // Assigns the handler when none is attached yet and appends it otherwise, so handlers
            // other components already registered keep firing.
            if (dropBox.triggerSignals == null)
            {
                dropBox.triggerSignals = OnCollectTrigger;
            }
            else
            {
                dropBox.triggerSignals += OnCollectTrigger;
            }
        }

        d_state = DropState.Inactived;
        m_collectBox.SetActive(false);

        if (m_model != null) 
        {
            m_model.SetActive(false);

        }

    }

    protected virtual void CustomInactive(Vector3 toward_drop)
    {
        // toward_drop is the vector from this drop to the player, so its magnitude is their
        // distance; the drop stays hidden until all three conditions hold in the same frame.
        if (!GameRuntimeData.currentEncounterBoss && toward_drop.magnitude < dropData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running)
        {
            m_collectBox.SetActive(true);

	        if (m_model != null) 
            {
	            m_model.SetActive(true);

	        }
            d_state = DropState.Idle;
        }
    }

    protected virtual void CustomIdle(Vector3 toward_drop)
    {
        if (d_magneting && d_magnetTarget != null)
        {
            Vector3 toward_target = d_magnetTarget.position - _transform.position;
            // Translate moves in local space by default, so the world direction is converted into
            // this transform's local axes first.
            toward_target = _transform.InverseTransformDirection(toward_target);
            toward_target.Normalize();
            if (d_magnetSpeed < 30)
            {
                // The speed eases toward 30 units per second; with deltaTime 0.02 the factor is
                // 0.2, so it goes 0 to 6 to 10.8, and a deltaTime of 0.1 or more jumps straight to
                // 30 because Lerp clamps its factor.
                d_magnetSpeed = Mathf.Lerp(d_magnetSpeed, 30, 10f * Time.deltaTime);
            }
            else
            {
                d_magnetSpeed = 30;
            }
            _transform.Translate(toward_target * d_magnetSpeed * Time.deltaTime);
        }
    }

    private void Update()
    {
        // Computed each frame from ShootManager's player transform, so that transform must exist
        // whenever any drop is enabled.
        Vector3 to_drop = ShootManager.instance.playerTransform.position - _transform.position;
        switch (d_state)
        {
            case DropState.Inactived:
                CustomInactive(to_drop);
                break;
            case DropState.Idle:
                CustomIdle(to_drop);
                break;
        }
    }
	    
    protected virtual void CustomCollect(GameObject go)
    {
	}

    protected virtual void CustomMagnet(GameObject go)
    {
        d_magnetSpeed = 0;
        d_magnetTarget = go.transform;
        d_magneting = true;
        d_magneted = true;
    }

    protected virtual void CustomVehicle(GameObject go)
    {
	    
	}

    private void OnCollectTrigger(string tag, GameObject other)
    {
        if (tag == "CollectBox")
        {
            if (other != null && other.tag == "Player")
            {
                CustomCollect(other);
            }
        }
        else if (tag == "Magnet")
        {
            // CustomMagnet is called only on the first magnet contact; d_magneted then stays set.
            if (other != null && !d_magneted)
            {
                CustomMagnet(other);
            }
        }
        else if (tag == "Vehicle")
        {
            if (other != null)
            {
                CustomVehicle(other);
            }
        }
    }
}
