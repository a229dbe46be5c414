/*
 * Base component for obstacles and enemies. Update runs a state machine on d_state, passing in the
 * vector from the player to this object, and subclasses override the Custom hooks for each state.
 * A subclass's Start must call InitBarrier after barrierData is assigned, because InitBarrier
 * reads hp, invincibility and damage from it. InitBarrier wires Health's damage, die and bump
 * callbacks to this class, creates the HP bar under the UI panel and hides the body. Death and
 * bump both end by destroying the object once its die clip stops playing, or at once when there is
 * no die clip.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class Barrier : MonoBehaviour
{
    /// <summary>
    /// Cached in InitBarrier, so Update needs InitBarrier to have run first.
    /// </summary>
    protected Transform _transform;

    public GameObject m_hpPrefab;
    public Transform m_hpPosition;
    private Transform d_hpTransform;
    private UISlider d_hpSlider;
    public GameObject[] m_attackBoxes;
    public GameObject[] m_bodyBoxes;

    public GameObject m_model;
    protected Health _health;
    protected BarrierAnimation barrierAnimation = null;
    protected Animation _animation;
    public LayerMask m_groundLayers;

    public BarrierAnimation BarrierAnimation
    {
        get { return barrierAnimation; }
    }
  
    public BarrierData barrierData { get; set; }

    public bool calculateBezier { get; set; }
    public float bezierLength { get; set; }
    public MapScript bezierScript { get; set; }
    protected enum BarrierState
    {
        Inactived = 0,
        Idle = 5,
        Run = 10,
        Disposed = 20,
        Bump = 50,
        Broken = 60,
        Dead = 100,
    }
    /// <summary>
    /// Bump velocity is in local space: 10 units per second backward and 2 upward, with the upward
    /// part reduced by d_bumpGravity every second until the ground is reached.
    /// </summary>
    private const float d_bumpSpeed = -10f;
    private const float d_bumpVerticalSpeed = 2f;
    private const float d_bumpGravity = 10f;
    private Vector3 d_bumpVelocity;
    protected BarrierState d_state;

    /// <summary>
    /// Height of the HP anchor above the pivot; it stays 1 unless an HP prefab sets it, and Bump
    /// uses it for the ground check.
    /// </summary>
    protected float d_height = 1;
    protected bool isFadeIn = true;

    protected float p_runnedLength;
    protected Vector3 p_lastVP;

    protected Material materialEffect;
    protected bool isFlashEffect = false;
    protected bool isBoss = false;
    protected GameObject ashEffect;
    protected TextureColorChange textureColorChange = null;

    protected void InitBarrier()
    {
        _transform = transform;
            
        foreach (GameObject attackBox in m_attackBoxes)
        {
            TriggerBox triggerBox = attackBox.GetComponent<TriggerBox>();
            // Every attack box must carry a TriggerBox; its hits are routed to OnAttackTrigger.
            triggerBox.triggerSignals = OnAttackTrigger;
        }

        if (m_model)
        {
            barrierAnimation = m_model.GetComponent<BarrierAnimation>();
            _animation = m_model.GetComponent<Animation>();
        }
        if (m_hpPrefab)
        {
            // The HP bar is a child of the shared enemy HP panel, not of this object, which is why
            // OnDestroy removes it.
            GameObject go = NGUITools.AddChild(GSPanelMain.instance.enemyHpBars, m_hpPrefab);

            d_hpSlider = go.GetComponent<UISlider>();
            d_hpSlider.value = 1f;
            d_hpTransform = go.transform;

            d_height = m_hpPosition.position.y - _transform.position.y;
        }

        _health = GetComponent<Health>();
        if (_health != null)
        {
            _health.damageSignals = OnDamage;
            _health.dieSignals = OnDie;
            _health.bumpSignals = OnBump;
            _health.HealthValue = barrierData.hp;
            _health.invincible = barrierData.isInvincible;
        }

        FindModelMaterial();
        SetAshEffect();
        // The object starts Inactived with its colliders and model hidden until CustomInactive
        // reveals it.
        d_state = BarrierState.Inactived;
        DisplayHpBar(false);
        DisplayBody(false, false);
    }

    protected void DisplayHpBar(bool flag)
    {
        if (d_hpTransform)
        {
            // Only the fill and background widgets are toggled; the slider object itself stays
            // active.
            d_hpSlider.foregroundWidget.enabled = flag;
            d_hpSlider.backgroundWidget.enabled = flag;
        }
    }

    protected void UpdateHpBar()
    {
        if (d_hpTransform)
        {
            // The fill is remaining health over the configured hp, clamped at 0 from below; 30 of
            // 60 shows half.
            d_hpSlider.value = Mathf.Max(0, _health.HealthValue / barrierData.hp);

            // The world anchor is projected to screen space by the main camera, then back into the
            // UI camera's world space with depth zeroed, so the bar follows the enemy on screen.
            Vector3 pos = Camera.main.WorldToScreenPoint(m_hpPosition.position);
            pos.z = 0;
            d_hpTransform.position = UICamera.currentCamera.ScreenToWorldPoint(pos);
        }
    }
    protected void DisplayBody(bool collider_flag, bool model_flag = true)
    {
        foreach (GameObject go in m_attackBoxes)
        {
            go.SetActive(collider_flag);
        }
        foreach (GameObject go in m_bodyBoxes)
        {
            go.SetActive(collider_flag);
        }
        m_model.SetActive(model_flag);
    }
    protected virtual void FadeInModel()
    {
        if (null != textureColorChange)
        {
            textureColorChange.SetStartShow(1f, true);
        }
    }

    protected virtual void CustomInactive(Vector3 toward_barrier)
    {
        // Within displayDistance, while the game runs and this is not a boss, an active boss
        // encounter sends the object straight to Dead without showing it; otherwise it is revealed
        // and goes Idle.
        if (toward_barrier.magnitude < barrierData.displayDistance && ShootManager.instance.gameStatus==ShootStatus.Running && !isBoss && GameRuntimeData.currentEncounterBoss)
        {          
            d_state = BarrierState.Dead;
        }
        else
        {
            if (toward_barrier.magnitude < barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running && !isBoss && !GameRuntimeData.currentEncounterBoss)
            {           
                // The bar stays hidden but is filled and placed now, so it is already correct when
                // a subclass shows it.
                DisplayHpBar(false);	
                DisplayBody(true, true);
                UpdateHpBar();
                if (barrierAnimation != null)
                {
                    barrierAnimation.OnIdle();
                }
                d_state = BarrierState.Idle;
            }
        }
    }
    protected virtual void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
    }
    protected virtual void CustomRun(Vector3 player_forward, Vector3 toward_barrier)
    {
    }
    protected virtual void CustomDisposed(Vector3 toward_barrier)
    {
    }

	protected virtual void CustomDead()
	{
		// Destroys the object once a die clip exists and has stopped playing; without a die clip
		// the object stays in this state.
		if (barrierAnimation != null && barrierAnimation.m_animDie != null && !barrierAnimation.IsDying())
		{
			Destroy(gameObject);
		}
	}

	void Update()
	{
		// Recomputed every frame; its length is the distance to the player, and subclasses compare
		// its direction with the player's forward.
		Vector3 toward_barrier = _transform.position - ShootManager.instance.playerTransform.position;
        switch (d_state)
        {
            case BarrierState.Inactived:
                CustomInactive(toward_barrier);
                break;
            case BarrierState.Idle:
                // FadeInModel runs on every Idle frame, before the subclass hook.
                FadeInModel();
                CustomIdle(ShootManager.instance.playerTransform.forward, toward_barrier);
                break;
            case BarrierState.Run:
                CustomRun(ShootManager.instance.playerTransform.forward, toward_barrier);
                break;
            case BarrierState.Disposed:
                CustomDisposed(toward_barrier);
                break;
            case BarrierState.Bump:
                if (barrierAnimation!=null && barrierAnimation.m_animDie!=null && !barrierAnimation.IsDying())
                {
                    Destroy(gameObject);
                    return;
                }
                _transform.Translate(d_bumpVelocity * Time.deltaTime);
                RaycastHit hit;
                // The ground probe starts at the HP anchor and reaches three heights down. With
                // height 1.5 it reaches 4.5: a hit at 1.2 is under 1.5, so vertical speed is
                // zeroed and y is set to 0. A farther hit applies gravity, and no hit leaves the
                // velocity as it is.
                if (Physics.Raycast(m_hpPosition.position, Vector3.down, out hit, d_height * 3, m_groundLayers.value))
                {
                    if (hit.distance < d_height)
                    {
                        d_bumpVelocity.y = 0f;
                        // Subtracting the current y puts the object at world height 0.
                        _transform.position += Vector3.down * _transform.position.y;
                    }
                    else
                    {
                        d_bumpVelocity.y -= d_bumpGravity * Time.deltaTime;
                    }
                }
                break;
            case BarrierState.Dead:
                CustomDead();		
                break;
        }
    }

    void OnDestroy()
    {
        if (d_hpTransform)
        {
            Destroy(d_hpTransform.gameObject);
        }
    }

    private void OnAttackTrigger(string tagName, GameObject other)
    {
        if (tagName == "AttackBox" && other.tag == "Player")
        {
            // With DontRequireReceiver, a Player that has no OnDamage method is ignored instead of
            // raising an error.
            other.SendMessage("OnDamage", barrierData.weaponDamage, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected virtual void CustomDamage()
    {
        if (null != textureColorChange)
        {
            textureColorChange.SetStartShow(0.05f, new Color(0.8f, 0.2f, 0.2f), true);
        }
    }

    /// <summary>
    /// Counts the kill, spawns the drop and starts the die clip, or destroys the object at once;
    /// setting Dead afterwards still works because Destroy only takes effect at the end of the
    /// frame.
    /// </summary>
    protected virtual void CustomDie()
    {
        DisplayHpBar(false);
        DisplayBody(false, true);
        MissionManager.Share.Count("Enemy");
        GameScore.kills++;
        ApplyDrop();
        if (barrierAnimation != null && barrierAnimation.m_animDie != null)
        {
            barrierAnimation.OnDie();	
        }
        else
        {
            Destroy(gameObject);
        }
        d_state = BarrierState.Dead;
    }

    /// <summary>
    /// Works like CustomDie but skips the Enemy mission count, and it launches the bump movement
    /// handled in Update instead of going to Dead.
    /// </summary>
    protected virtual void CustomBump()
    {
        DisplayHpBar(false);
        DisplayBody(false, true);
        GameScore.kills++;
        ApplyDrop();
        if (barrierAnimation != null && barrierAnimation.m_animDie!=null)
        {
            barrierAnimation.OnDie();
        }
        else
        {
            Destroy(gameObject);
        }
        d_bumpVelocity = new Vector3(0, d_bumpVerticalSpeed, d_bumpSpeed);
        d_state = BarrierState.Bump;
    }

    private void OnDamage()
    {
        if (barrierAnimation != null && barrierAnimation.m_animBeHit!=null)
        {
            barrierAnimation.OnDamage();
        }
        CustomDamage();
    }

    private void OnDie()
    {
        CustomDie();
    }

    private void OnBump()
    {
        CustomBump();
    }

    protected virtual void ApplyDrop()
	{
		// One drop id is chosen, looked up in the drop database, and its prefab is loaded from
		// Resources; an id with no drop data spawns nothing.
		if (barrierData.hasDrop)
		{
			string id = barrierData.GetOneDrop();
			DropData dropData = Database.instance.dropDB.getDropData(id);
			if (dropData != null)
			{
				GameObject prefab = Resources.Load<GameObject>(dropData.prefab);
				GameObject go = (GameObject) GameObject.Instantiate(prefab, _transform.position, Quaternion.identity);
				if (go != null)
				{
					// The drop shares this object's parent and receives its data through its Drop
					// component.
					go.transform.parent = _transform.parent;
					Drop drop = go.GetComponent<Drop>();
					drop.dropData = dropData;
				}
			}
		}
	}

    protected virtual void FindModelMaterial()
    {
        // An existing TextureColorChange is reused; otherwise one is added and initialised here.
        textureColorChange = gameObject.GetComponent<TextureColorChange>();
        if (null == textureColorChange)
        {
            textureColorChange = gameObject.AddComponent<TextureColorChange>();
            textureColorChange.Init("NPC_M_", "weapon");
        }
    }

    protected virtual void SetAshEffect()
    {
    }
}
