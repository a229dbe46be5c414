/*
 * Drives a caged hostage that the player frees by shooting. While inactive, it reports how far the
 * player has closed in since the first inactive frame, then appears once within display distance;
 * if a boss is currently being encountered it goes straight to Dead instead. Before rescue, idle
 * frames show the HP bar after the first hit, show a destroy hint once, keep the progress display
 * updated and dispose the hostage once the player has passed it. CustomDie opens the cage, plays
 * the kiss, sets d_saved and counts the mission. CustomIdle then hands one drop to m_hand, and
 * collecting that drop destroys the hostage.
 */
using System.Collections;
using UnityEngine;

public class Hostage : Barrier 
{
	public GameObject m_cage;
	public GameObject m_broken;
	public GameObject m_help;
    public Transform m_hand;
    AudioSource _LadyKiss;
	/// <summary>
	/// d_saved is set only by CustomDie. d_droped limits the drop to one attempt, and d_sosed
	/// limits the call-for-help animation to one play.
	/// </summary>
	bool d_saved = false;
    bool d_droped = false;
    bool d_sosed = false;
    private bool isFirstShowHint = true;
    /// <summary>
    /// defaultV3 holds the first distance vector seen while inactive and is the denominator of
    /// every progress ratio reported to the panel.
    /// </summary>
    private bool isFirstCalculate = true;
    private Vector3 defaultV3;
	void Start()
	{
        _LadyKiss = GetComponent<AudioSource>();
        InitBarrier();
	}
	
    protected override void CustomInactive(Vector3 toward_barrier)
    {
        if (isFirstCalculate)
        {
            defaultV3 = toward_barrier;
            isFirstCalculate = false;
        }
        // Progress is the fraction of the starting distance already covered, so a start of 50 and
        // a current distance of 20 give (50 - 20) / 50 = 0.6.
        GSPanelMain.instance.OnShowHostageMileage((defaultV3.magnitude - toward_barrier.magnitude) / defaultV3.magnitude, true);
        if (toward_barrier.magnitude < this.barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running && !this.isBoss) 
		{
            // A hostage that would appear while a boss is active is marked Dead at once and is
            // never shown.
            if (GameRuntimeData.currentEncounterBoss)
            {
                d_state = BarrierState.Dead;
            }
            else
            {
                DisplayHpBar(false);
                DisplayBody(true);
                UpdateHpBar();
                if (this.barrierAnimation != null)
                {
                    this.barrierAnimation.OnIdle();
                }
                d_state = BarrierState.Idle;
            }
		}
    }
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {	
		if(d_saved)
		{
            GSPanelMain.instance.OnShowHostageMileage(0f, false);
			// Waits until the kiss animation has finished before handing over the drop.
			if(!d_droped && barrierAnimation != null && !barrierAnimation.IsKissing())
			{
                if (barrierData.hasDrop)
                {
					string  dropId = this.barrierData.GetOneDrop();
					DropData dropData = Database.instance.dropDB.getDropData(dropId);
					if(dropData != null)
					{
						GameObject obj = Resources.Load<GameObject>(dropData.prefab);
						// The drop is parented to the hand with a zeroed local position so it sits
						// in the hostage's hand and follows it.
						GameObject go = Instantiate(obj, _transform.position, Quaternion.identity) as GameObject;
		                go.transform.parent = m_hand;
		                go.transform.localPosition = Vector3.zero;
		                Drop drop = go.GetComponent<Drop>();
		                drop.dropData = dropData;
						
            			if (drop.m_collectBox != null)
            			{
                			TriggerBox box = drop.m_collectBox.GetComponent<TriggerBox>();
                			// Collecting the drop runs OnCollectTrigger, which removes the
                			// hostage.
                			box.triggerSignals = OnCollectTrigger;
            			}
					}
                }
                // Set even when there is no drop or the drop ID has no data, so the lookup is
                // attempted only once.
                d_droped = true;
			}
		}
		else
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
                if (isFirstShowHint)
                {
                    GSPanelMain.instance.OnShowDestroyHint(gameObject);
                    isFirstShowHint = false;
                }
                // Uses the same ratio as CustomInactive, measured against the distance captured
                // there.
                GSPanelMain.instance.OnShowHostageMileage((defaultV3.magnitude - toward_barrier.magnitude)/defaultV3.magnitude, true);
       		}
            else // 玩家越过了杀手
            {
				DisplayHpBar(false);
				this.d_state = BarrierState.Disposed;
                GSPanelMain.instance.OnShowHostageMileage(0f, false);
            }

        	// sosed
        	if(!d_sosed && toward_barrier.magnitude < this.barrierData.attackAnimate)
        	{
				if(barrierAnimation != null && barrierAnimation.m_animAttack != null)
				{
            		barrierAnimation.OnAttack();
				}
            	d_sosed = true;
        	}
		}
    }
	
	protected override void CustomDie()
	{
        GSPanelMain.instance.OnShowHostageMileage(0f, false);
        DisplayHpBar(false);
        DisplayBody(false);
		// The cage is hidden 0.1 seconds after death rather than at once.
		StartCoroutine(DestroyCage());

		Health health = gameObject.GetComponent<Health>();
		if(null != gameObject.GetComponent<Health>())
		{
			health.fireEffect.SetActive(false);
			health.laserEffect.SetActive(false);
		}
		// The help prop, broken cage and kiss only appear when both kiss clips exist. Otherwise
		// IsKissing stays false, so the next idle frame spawns the drop straight away.
		if(barrierAnimation != null 
			&& barrierAnimation.m_animKiss != null
			&& barrierAnimation.m_animKissLoop != null)
		{
			m_help.SetActive(false);
			m_broken.SetActive(true);
            if (_LadyKiss != null)
            {
                _LadyKiss.volume = GameDataMng.UserSetting.AudioVolume;
                _LadyKiss.Play();
            }
            barrierAnimation.OnKiss();
		}
		d_saved = true;

        GameRuntimeData.SetMission("Hostage", 1);
        MissionManager.Share.Count("Hostage");
	}

    /// <summary>
    /// Leaves textureColorChange null instead of looking a component up.
    /// </summary>
    protected override void FindModelMaterial()
    {
        this.textureColorChange = null;
    }
	
	IEnumerator DestroyCage()
	{
		yield return new WaitForSeconds(0.1f);
		m_cage.SetActive(false);
	}

    private void OnCollectTrigger(string tag, GameObject other)
    {
        // Only the drop's collect box touching an object tagged Player destroys the hostage.
        if (tag == "CollectBox")
        {
            if (other.tag == "Player")
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
