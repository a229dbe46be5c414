/*
 * Runs a destructible prop that is either static or moves along a bezier path. When the player is
 * near, it shows a one-time destroy hint and an HP bar. CustomDie hides the prop, counts a mission
 * step, awards a one-time score of 1 or 2 and moves to Dead. CustomDead then destroys the object
 * once its animation stops, or at once when isBump is set. An isBump prop explodes on death or
 * bump and damages Health components within the weapon radius.
 */
using UnityEngine;

[AddComponentMenu("Barrier/Destructible Barrier")]
public class DestructibleBarrier : Barrier
{
	private bool m_hasShowed = false;
	public bool isBump;
    public bool isStatic = true;
    public Transform explosionPosition;
    public GameObject explosionPrefab;
 
    public float m_speedSmoothing = 2.0f;
    private float d_forwardSpeed;

    private bool isFirstShowHint = true;
    void Awake()
    {
        // Awake runs before Start, so the flag is set before InitBarrier is called.
        if (!isStatic)
        {
            calculateBezier = true;
        }        
    }
    void Start()
    {
        InitBarrier();
        if (!isStatic)
        {
            // Moving props start at bezierLength along the path, with p_lastVP seeded there so the
            // first move delta is not measured from the world origin.
            p_runnedLength = bezierLength;
            Quaternion quat;
            MapLoop.instance.GetMapPosition(bezierScript, p_runnedLength, out p_lastVP, out quat);
            _transform.rotation = quat;
            if (barrierData.speed < 0)
            {
                _transform.rotation *= Quaternion.AngleAxis(180, _transform.up);
            } 
                          
        }
    }

    protected override void CustomInactive(Vector3 toward_barrier)
    {
        if (toward_barrier.magnitude < barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running && !isBoss && GameRuntimeData.currentEncounterBoss)
        {
            d_state = BarrierState.Dead;
        }
        else if (toward_barrier.magnitude < barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running && !isBoss && !GameRuntimeData.currentEncounterBoss)
        {
            DisplayHpBar(false);
            DisplayBody(true, true);
            UpdateHpBar();
            d_state = BarrierState.Idle;
        }            
        
    }

    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        // The hint and HP bar are only considered within attackAnimate; farther away this is
        // skipped, but moving props still advance.
        if (toward_barrier.magnitude < barrierData.attackAnimate)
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
                if (isFirstShowHint)
                {
                    // isFirstShowHint limits the destroy hint to the first frame the prop is in
                    // range and ahead.
                    GSPanelMain.instance.OnShowDestroyHint(gameObject);
                    isFirstShowHint = false;
                }
            }
            else
            {
                DisplayHpBar(false);
                d_state = BarrierState.Disposed;
            }
        }

        //Move
        if (!isStatic)
        {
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
            // Unlike the enemies, the full path delta is applied, so the prop follows the path
            // rather than chasing the player.
            _transform.Translate(move, Space.World);
        }
    }
    
	protected override void CustomDead() {
		// Destruction here waits for an attached Animation to finish; with no Animation component,
		// only isBump leads to destruction.
		if (null != _animation && !_animation.isPlaying) {
			Destroy (gameObject);
		} 
		if (isBump) { 
			// isBump props are removed at once, without waiting for the animation.
			Destroy (gameObject);
		}
    }

	protected override void CustomDie() {
		if (null != _animation) {
			_animation.Play ();
		}
		if (isBump) {
			Explode ();
		}
		DisplayHpBar (false);
		DisplayBody (false, true);

		// Every death through this method counts one GasolineCask step, whatever the prop.
		MissionManager.Share.Count ("GasolineCask");

		ShowScore ();

		d_state = BarrierState.Dead;
	}

	protected override void CustomBump() {
		if (null != _animation) {
			_animation.Play ();
		}
		// Unlike CustomDie, a bump drops items but neither shows score nor counts the mission
		// step.
		ApplyDrop ();
		if (isBump) {
			Explode ();
		}
		d_state = BarrierState.Dead;
	}

	protected override void FindModelMaterial() {
		textureColorChange = gameObject.GetComponent<TextureColorChange> ();
		if (null == textureColorChange) {
			// When no TextureColorChange is attached, one is added and initialised with a
			// "Props_M_" prefix.
			textureColorChange = gameObject.AddComponent<TextureColorChange>();
			textureColorChange.Init ("Props_M_", null);
		}
		
	}

	protected override void SetAshEffect() {}

	private void Explode() {        
        CreateNewAudio(explosionPosition.position);
        var boomEffect = Spawner.Spawn(explosionPrefab, explosionPosition.position, explosionPosition.rotation);
        var boom = boomEffect.GetComponent<SpawnerExplode>();
        boom.Explode(barrierData.weaponDamage, barrierData.weaponInfo);
        // Colliders on the Rayhit layer within the weaponInfo radius of the prop are gathered;
        // names containing HeadBox are skipped, and Health is looked up on each collider's parent.
        Collider[] coldArray = Physics.OverlapSphere(transform.position, barrierData.weaponInfo, LayerMask.GetMask("Rayhit"));
        foreach (var c in coldArray)
        {
            if (c.name != null && !c.name.Contains("HeadBox"))
            {
                Health health = c.transform.parent.GetComponent<Health>();
                if (health)
                {
                    health.OnDamage(barrierData, true);
                }
            } 
        }
    }

    private void CreateNewAudio(Vector3 position)
     
    {
        GameObject audioObj = new GameObject("boomAudio");
        AudioSource audioSource = audioObj.AddComponent<AudioSource>();
        AudioClip clip = Resources.Load("Audios/BomMan_explode") as AudioClip;
        audioSource.clip = clip;
        audioSource.volume = GameDataMng.UserSetting.AudioVolume;
        audioSource.Play();
        // The temporary audio object is destroyed after the clip's length, so the sound plays out
        // first.
        Destroy(audioObj, clip.length);      
    }

	private void ShowScore()
	{
		if (m_hasShowed)
		{
			return;
		}

		m_hasShowed = true;

		var dropData = new DropData ();
		dropData.buff = Random.Range (1, 3);
		dropData.picture = "add_" + dropData.buff;
		GameScore.score += (int)dropData.buff;
		GSModuleScore.instance.OnSetRewardNumber (dropData);
	}
}
