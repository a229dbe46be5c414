/*
 * Drives the player of a forward-scrolling shooter: each Update runs a status state machine,
 * applies gravity and the jump and slip triggers, then moves the CharacterController with the
 * map's moving viewpoint, plus sideways input and vertical speed. Pickups, skills, hits and
 * vehicles come in through methods such as OnSkill, OnMotor, OnWing, OnDamage and OnExplode, which
 * set flags, timers and a new status. The state machine then finishes each change once the
 * matching PlayerAnimation query reports its clip done. Invulnerability is shared among a timed
 * window, the super shield, charging and plasma-shield hit charges, and firing is routed through
 * the equipped Weapon and the GSModuleInput delegates. Start has to come first, since it caches
 * components, equips the weapon and places the player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// CharacterController is required because all movement, grounding checks and death freezes go
/// through it.
/// </summary>
[AddComponentMenu("Player/Player Shoot")]
[RequireComponent(typeof(CharacterController))]
public class PlayerShoot : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened player.
    /// </summary>
    public static	PlayerShoot		instance;

    /// <summary>
    /// The numeric values matter: OnSkillCharge compares status against Vehicle, and the dying and
    /// Final cases do status++. That lands on an unnamed value (44, 54, 101, 1001) that no switch
    /// case handles, so each of those branches runs once and the state machine then idles. Ready
    /// and Running get 2 and 3 by implicit numbering.
    /// </summary>
    public enum PlayerStatus
    {
        Idle = 0,
        Start = 1,
        Ready,
        Running,
        Firing = 10,

        Jumping = 20,
        Slipping = 25,

        Vehicle = 40,
        VehicleStart,
        VehicleEnd,
        VehicleDead,

        /// <summary>
        /// FlyingEnd and FlyingDead follow as 52 and 53, just as VehicleStart, VehicleEnd and
        /// VehicleDead follow Vehicle as 41 to 43.
        /// </summary>
        FlyingStart = 51,
        FlyingEnd,
        FlyingDead,

        Dead = 100,
        Final = 1000
    }

    /// <summary>
    /// Read every Update by SelfStateMachine and by the movement code, which applies sideways input
    /// only in Running or Slipping and the boarding drift only in Vehicle.
    /// </summary>
    public PlayerStatus   status { get; set; }

    public LayerMask     m_groundLayer;
    public float         m_gravity = 20.0f;
    public float         m_jumpHeight = 2.5f;
    public float         m_speedSmoothing = 10.0f;

    public GameObject    m_model;

    // Jump
    private float        d_lastJumpTriggerTime = -10.0f;
    /// <summary>
    /// Seconds after a TrgJump trigger during which a grounded player still jumps; the -10 start
    /// time keeps the window closed until a trigger is hit.
    /// </summary>
    private float        d_jumpTimeout = 0.15f;
    /// <summary>
    /// Signed vertical velocity passed to Move each frame: positive lifts, gravity subtracts from
    /// it while airborne, and a grounded frame resets it to zero.
    /// </summary>
    private float        d_verticalSpeed = 0.0f;
    /// <summary>
    /// Lets DidJumpReachApex fire once per jump; ApplyJumping clears it when a jump starts.
    /// </summary>
    private bool         d_jumpingReachedApex = false;

    // Slip
    private float        d_lastSlipTriggerTime = -10.0f;
    /// <summary>
    /// Same window as d_jumpTimeout, applied to TrgSlip triggers.
    /// </summary>
    private float        d_slipTimeout = 0.15f;

    // Vehicle
    private Vehicle      d_vehicle;
    /// <summary>
    /// Sideways speed used only while status is Vehicle, so the boarding leap ends at the vehicle's
    /// lateral position; set in OnMotor and OnWing.
    /// </summary>
    private float        d_vehicleSpeed = 0.0f;
    /// <summary>
    /// Seconds the boarding leap is given: the track distance left to the vehicle divided by the
    /// run speed.
    /// </summary>
    private float        d_vehicleTimeout = 0.0f;
    /// <summary>
    /// True from mounting until armor or health runs out; it picks the speed multiple and the death
    /// or hit branch in OnDamage and OnExplode.
    /// </summary>
    private bool         d_hasVehicle = false;
    /// <summary>
    /// While true ApplyGravity does nothing, so the vertical speed set by the flying states holds
    /// the player aloft.
    /// </summary>
    private bool         d_vehicleFlying = false;

    public GameObject    m_cShieldEffect;
    public GameObject    m_chargeEffect;
    public GameObject    m_plasmaEffect;

    // Temporary invulnerable
    private float        d_invulnerableTime = -10.0f;

    // Forever invulnerable
    public GameObject    m_shieldEffect;
    /// <summary>
    /// True while the super shield lasts; HideCharging and the vehicle states read it to decide
    /// whether invulnerability outlasts a charge or ride.
    /// </summary>
    private bool         d_hasShield = false;
    private float        d_shieldTimeout;
    /// <summary>
    /// True between OnSkillCharge and HideCharging; while it holds, HideShieldEffect keeps the
    /// player invulnerable.
    /// </summary>
    public bool          d_isCharging { get; private set; }
    /// <summary>
    /// Blocks all damage in OnDamage and OnExplode; it is rebuilt from d_hasShield and d_isCharging
    /// whenever a shield, charge or ride ends.
    /// </summary>
    private bool         d_invulnerable = false;
    public bool          Invulnerable { get { return d_invulnerable; } set { d_invulnerable = value; } }

    // Magnet
    public GameObject    m_magnetEffect;
    public LayerMask     m_magnetLayer;
    /// <summary>
    /// UpdateSkill pulls collect boxes within d_magnetRadius until Time.time passes d_magnetTime
    /// plus d_magnetTimeout.
    /// </summary>
    private bool         d_hasMagnet = false;
    private float        d_magnetTime = 0.0f;
    private float        d_magnetTimeout;
    private float        d_magnetRadius;

    public GameObject    m_pinpointBomb;
    public GameObject    m_cureEffect;
    public GameObject    m_getEffect;

    /// <summary>
    /// Renderer of the child found in Start; it blinks during timed invulnerability and swaps
    /// material for the super shield.
    /// </summary>
    private Renderer            m_skinRenderer;
    /// <summary>
    /// The weapon that firing, animation type ids and the death checks use; it is swapped for a
    /// motor or wing weapon while riding and back to Arsenal's weapon afterward.
    /// </summary>
    private Weapon				d_equipedWeapon;

    private Transform	_transform;
    private PlayerAnimation	_animation;
    private CharacterController	_controller;

    /// <summary>
    /// Map viewpoint position after the last movement, so Update moves the player only by the
    /// viewpoint's change since then.
    /// </summary>
    private Vector3		d_lastVP;

    public PlayerData   playerData { get; set; }

    #region Charge Fields
    /// <summary>
    /// Pinpoint bombs left for this run, capped in Start and counted down by OnButtonBomb.
    /// </summary>
    private int useLimit;
    /// <summary>
    /// Stays true during ChargeEnd's one-second sweep, and while it does OnDamage and OnExplode
    /// ignore all hits.
    /// </summary>
    private bool clearCharge; // Clear flag = true;
    /// <summary>
    /// Resting local position of the charge effect, which ChargeEnable restores after the tween
    /// moves it.
    /// </summary>
    private Vector3 chargeLocalPos;
    #endregion

    /// <summary>
    /// Hits still absorbed by the plasma or consume shield; each blocked hit uses one, and the
    /// plasma effect hides at zero.
    /// </summary>
    private int customeShieldLeft;

    private GameObject buttonfastforward;
    private GameObject buttonGuard;
    private GameObject ButtonBomb;

    /// <summary>
    /// Skin material saved when the super shield starts and put back by HideShieldEffect.
    /// </summary>
    private Material materialCommon;
    private Material materialEffect;

    /// <summary>
    /// Camera animation clip names; Start appends "1" to each for role 1 or 2, so those roles play
    /// their own set of clips.
    /// </summary>
    private string fastforwardName = "FastforwardCamera";
    private string motorName = "MotorCamera";
    private string wingName = "WingCamera";
    private string jumpName = "JumpCamera";
    private string startName = "StartCamera";
    private string helicopterName = "HelicopterCamera";


    /// <summary>
    /// Publishes the instance before any Start runs, so other components' Start can reach it.
    /// </summary>
    void Awake()
    {
    	instance = this;
    }

    // Use this for initialization
    void Start ()
    {
		// Caches components, equips the main weapon, hooks up fire input and the bomb label,
		// applies a consume shield in Infinite mode, and only then places the player with
		// ResetPlayer(true); ResetPlayer reads d_equipedWeapon, so the weapon has to be equipped
		// first.
		_transform = transform;

    	_animation = m_model.GetComponent<PlayerAnimation>();
    	_controller = GetComponent<CharacterController>();

		// The skin renderer comes from the child GenericHelper.FindChildByPartName returns; when
		// that is null, m_skinRenderer stays unset.
		GameObject target = GenericHelper.FindChildByPartName(this.gameObject, "P_M_", "weapon", true);
        if (null != target)
        {
			m_skinRenderer = target.GetComponent<SkinnedMeshRenderer> ();
		}

        // The shield skin material is picked by role, e.g. role 2 loads Raster_MAT2 from
        // Resources.
        string strName = "Objects/Players/Materials/Raster_MAT" + GameDataMng.UserInfo.RoleSelected;
        materialEffect = Resources.Load<Material>(strName);


        // Slot 0 gets the user's main weapon before EquipWeapon, and DelSwitchWeapon is registered
        // so the cached weapon can be refreshed on a switch.
        Arsenal.instance.InitWeapon(0, GameDataMng.UserInfo.GetMainWeapon());
        Arsenal.instance.EquipWeapon();

        Arsenal.instance.switchDelegate = DelSwitchWeapon;
        d_equipedWeapon = Arsenal.instance.equipedWeapon;

        // The slot icon shows the extra weapon's picture, or the equipped weapon's when there is
        // no extra.
        if (null != Arsenal.instance.ExtraWeapon)
        {
            GSModuleInput.SlotDelegate(Arsenal.instance.ExtraWeapon.weaponData.GetBaseData().picture);
        }
        else
        {
            GSModuleInput.SlotDelegate(Arsenal.instance.equipedWeapon.weaponData.GetBaseData().picture);
        }

        GSModuleInput.SetDelegate("StartFire", OnStartFire);
        GSModuleInput.SetDelegate("StopFire", OnStopFire);
        // The projectile button is shown only when the weapon's base data has a nonzero
        // hasComponent.
        GSModuleInput.DisplayButtonProjectile(d_equipedWeapon.weaponData.GetBaseData().hasComponent != 0);

        ButtonBomb = GenericHelper.FindChildByName(GSPanelMain.instance.gameObject, "ButtonBomb", true);
        // The bomb count starts from the items owned and is capped: at 3 in InfinityStart mode,
        // otherwise at the skill's use value when the skill is in the database. Owning 5 in
        // InfinityStart gives 3.
        useLimit =GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_PinpointBomb);
        if (GameDataMng.UserInfo.StageMode == StageModeType.InfinityStart)
        {
            if (useLimit > 3)
            {
                useLimit = 3;
            }
        }
        else
        {
            SkillDB.SkillData sData;
            bool b = Database.instance.skillDB.skillData.TryGetValue(SkillDB.SkillEnum.Skill_PinpointBomb, out sData);
            if (b && useLimit > sData.use)
            {
                useLimit = sData.use;
            }
        }

        ButtonBomb.GetComponentInChildren<UILabel>().text = useLimit.ToString();

        buttonfastforward = GenericHelper.FindChildByName(GSPanelMain.instance.gameObject, "ButtonFastforward", true);
        buttonGuard = GenericHelper.FindChildByName(GSPanelMain.instance.gameObject, "ButtonGuard", true);

        // In Infinite mode an owned consume shield is spent at once and applied through OnSkill,
        // which uses the skill's duration as a hit count.
        if (GameDataMng.UserInfo.StageMode == StageModeType.Infinite)
        {
            int num = GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_ConsumeShield);
            if (num > 0)
            {
                SkillDB.SkillData sData;
                bool b = Database.instance.skillDB.skillData.TryGetValue(SkillDB.SkillEnum.Skill_ConsumeShield, out sData);
                if (b)
                {
                    GameDataMng.UserInfo.UseItem(SkillDB.SkillEnum.Skill_ConsumeShield);
                    OnSkill(SkillDB.SkillEnum.Skill_ConsumeShield);
                }
            }
        }
        // first = true leaves the player Idle, where the guide or the start sequence takes over.
        ResetPlayer(true);

        // This runs after ResetPlayer but before any clip is played, since the first camera clip
        // plays from SelfStateMachine in a later Update.
        if (GameDataMng.UserInfo.RoleSelected == 1 || GameDataMng.UserInfo.RoleSelected == 2)
        {
            fastforwardName += "1";
            motorName += "1";
            wingName += "1";
            jumpName += "1";
            startName += "1";
            helicopterName += "1";
        }
    }

    /// <summary>
    /// Called only from the Running state, so the magnet neither expires nor pulls while jumping,
    /// riding or dying; on expiry the effect is switched off and the flag cleared.
    /// </summary>
    private void UpdateSkill()
    {
        // Magnet
        if(d_hasMagnet)
        {
            if(Time.time > d_magnetTime + d_magnetTimeout)
            {
                m_magnetEffect.SetActive(false);
                d_hasMagnet = false;
                return;
            }

            // Each collider named CollectBox on the magnet layer inside the radius gets a "Magnet"
            // signal carrying this player, if its TriggerBox has a listener.
            Collider[] hitColliders = Physics.OverlapSphere(_transform.position, d_magnetRadius, m_magnetLayer.value);

            foreach (Collider com in hitColliders)
            {
                if (com.transform.name == "CollectBox")
                {
                    TriggerBox tb = com.transform.GetComponent<TriggerBox>();
                    if (tb.triggerSignals != null)
                    {
                        tb.triggerSignals("Magnet", this.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a charge, invoked by OnSkillCharge after its timeout. It plays the fastforward camera
    /// clip backward from its end, restores the speed multiple to the ridden vehicle's buff or 1,
    /// and starts ChargeEnd's screen-clearing sweep.
    /// </summary>
    void HideCharging()
    {
        // 若坐载具则不复原视野
        if (mVehicleGO == null)
        {
            AnimationState state = Camera.main.animation[fastforwardName];
            state.time = state.length;
            state.speed = -1f;
            Camera.main.animation.Play(fastforwardName);
        }

        if (d_hasVehicle)
           MapLoop.instance.speedMultiple = d_vehicle.dropData.buff;
        else 
            MapLoop.instance.speedMultiple = 1;

        SpeedLine.instance.showLine = false;
        ChargeEnd();

        _animation.OnDecelerate();

        // A super shield picked up during the charge keeps the player unhurt until it ends.
        d_invulnerable = d_hasShield;
        d_isCharging = false;

        GSModuleScore.instance.enableAim = true;
    }

    /// <summary>
    /// Ends the super shield, invoked after its duration: it restores the saved skin material and
    /// keeps invulnerability only if a charge is still running.
    /// </summary>
    void HideShieldEffect()
    {
        m_shieldEffect.SetActive(false);
        m_skinRenderer.material = materialCommon;

        d_invulnerable = d_isCharging;
        d_hasShield = false;
    }

    /// <summary>
    /// Runs first in each Update. Most cases wait for a PlayerAnimation query to report its clip
    /// finished and then apply the next step, so a transition spans several frames and its side
    /// effects happen in the frame the clip ends.
    /// </summary>
    void SelfStateMachine()
    {
    	switch(status)
    	{
        case PlayerStatus.Idle:
            // Until the guide is finished the player stays Idle. When no guide step is showing,
            // the first unfinished battle step is prompted, in the order move, shoot, ammo.
            if (GuideManager.Share.CheckFinish() !=true)
            {
                if(false == GuideManager.Share.IsGuiding)
                {
                    if(!GuideManager.Share.CheckSuccess(GuideManager.GuideType.FirstBattleControlMove))
                    {
                        //移动
                        GSModuleInput.SetGuideMove();
                    }
                    else if(!GuideManager.Share.CheckSuccess(GuideManager.GuideType.FirstBattleFight))
                    {
                        //射击
                        GSModuleInput.SetGuideShoot();
                    }
                    else if(!GuideManager.Share.CheckSuccess(GuideManager.GuideType.FirstBattleAmmo))
                    {
                        //子弹
                        GSModuleInput.SetGuideShootBullet();
                    }
                }
            }
            else
            {
                // Once the guide is done the start camera plays and StartRun moves status to
                // Start, so this branch runs once.
                Camera.main.animation.Play(startName);
                StartRun();
                break;
            }
            break;
		case PlayerStatus.Ready:
			break;
		case PlayerStatus.Start:
			// When the start animation for this weapon type ends, aiming turns on and both the
			// game and the player switch to running.
			if(_animation.IsStarting(d_equipedWeapon.weaponData.GetBaseData().typeId) == false)
			{
				GSModuleScore.instance.enableAim = true;

                ShootManager.instance.gameStatus = ShootStatus.Running;
                status = PlayerStatus.Running;
			}
			break;
		case PlayerStatus.Running:
            // Vehicle
            if (d_hasVehicle && GameScore.vehicleArmor <= 0)
            {
                // Worn-out armor dismounts the player: speed goes back to 1 and the vehicle is
                // unparented. Fire is stopped before aim is disabled, because OnStopFire returns
                // early once aim is off. A motor then goes to VehicleEnd and a wing to FlyingEnd.
                SpeedLine.instance.showLine = false;

                d_hasVehicle = false;
                MapLoop.instance.speedMultiple = 1;
                d_vehicle.transform.parent = null;

                OnStopFire();
                GSModuleScore.instance.enableAim = false;

                if (d_vehicle is Motor)
                {
                    AnimationState state = Camera.main.animation[motorName];
                    state.time = state.length;
                    state.speed = -1f;
                    Camera.main.animation.Play(motorName);

                    _animation.OnVehicleOff(d_vehicle.dropData.flag);
                    status = PlayerStatus.VehicleEnd;
                }
                else if (d_vehicle is Wing)
                {
                    AnimationState state = Camera.main.animation[wingName];
                    state.time = state.length;
                    state.speed = -1f;
                    Camera.main.animation.Play(wingName);

                    _animation.OnFlyingOff(d_vehicle.dropData.flag);
                    // The fall starts at twice the wing's climb speed, downward, and clearing
                    // d_vehicleFlying gives gravity back.
                    d_verticalSpeed = -2 * d_vehicle.dropData.info;
                    d_vehicleFlying = false;

                    status = PlayerStatus.FlyingEnd;
                }

                d_vehicle.OnAnimateEnd();
            }

            UpdateSkill();
			break;
		case PlayerStatus.Jumping:
			break;
		case PlayerStatus.Slipping:
			// Slipping ends when the slip animation does.
			if(_animation.IsSlipping() == false) 
			{
				status = PlayerStatus.Running;
			}
			break;
        case PlayerStatus.Vehicle:
            // Boarding waits here each frame until GameScore.vehicleArmor is above zero. Then the
            // vehicle is parented to the player at zero offset and the speed multiple becomes its
            // buff. A Motor goes to VehicleStart, and any other vehicle takes the flying path.
            if (GameScore.vehicleArmor > 0)
            {
                d_vehicle.transform.parent = _transform;
                d_vehicle.transform.localPosition = Vector3.zero;
                d_vehicle.transform.localRotation = Quaternion.identity;

                d_vehicle.m_model.transform.localPosition = Vector3.zero;
                m_model.transform.localPosition = Vector3.zero;

                d_hasVehicle = true;
                MapLoop.instance.speedMultiple = d_vehicle.dropData.buff;
                d_vehicle.OnAnimateStart();

                if (d_vehicle is Motor)
                {
                    _animation.OnVehicleStart(d_vehicle.dropData.flag);
                    status = PlayerStatus.VehicleStart;
                }
                else
                {
                    _animation.OnFlyingStart(d_vehicle.dropData.flag, d_equipedWeapon.weaponData.GetBaseData().typeId);
                    // Vertical speed is zeroed and gravity switched off; FlyingStart then lifts
                    // the player at the wing's info speed each frame.
                    d_verticalSpeed = 0;
                    d_vehicleFlying = true;

                    status = PlayerStatus.FlyingStart;
                }

                GSModuleInput.HideBulletSlot();
            }
            break;
        case PlayerStatus.VehicleStart:
            // After the mount clip, a motor's own weapon replaces the cached one, aim returns and
            // the player drives in Running.
            if (_animation.IsVehicleStarting(d_vehicle.dropData.flag) == false)
            {
                SpeedLine.instance.showLine = true;

                if (d_vehicle is Motor)
                {
                    Motor m = d_vehicle as Motor;
                    m.LoadFS();
                    d_equipedWeapon = m.weapon;
                }

                GSModuleScore.instance.enableAim = true;

                _animation.OnVehicleDrive(d_vehicle.dropData.flag);
                d_vehicle.OnAnimateDrive();

                status = PlayerStatus.Running;
            }
            break;
        case PlayerStatus.FlyingStart:
            if (_animation.IsFlyingStarting(d_vehicle.dropData.flag) == false)
            {
                SpeedLine.instance.showLine = true;
                // Invulnerability is rebuilt from the shield and charge flags.
                d_invulnerable = d_hasShield || d_isCharging;

                if (d_vehicle is Wing)
                {
                    Wing w = d_vehicle as Wing;
                    w.LoadFS();
                    d_equipedWeapon = w.weapon;
                }

                GSModuleScore.instance.enableAim = true;

                d_verticalSpeed = 0;
                d_vehicle.OnAnimateDrive();

                status = PlayerStatus.Running;
            }
            else
            {
                // While the take-off clip plays, the player climbs at the wing's info speed; when
                // it ends, vertical speed drops to zero and the player holds that height.
                d_verticalSpeed = d_vehicle.dropData.info;
            }
            break;
        case PlayerStatus.VehicleEnd:
            if (_animation.IsVehicleOffing(d_vehicle.dropData.flag) == false)
            {
                // With the vehicle destroyed, Arsenal's weapon is re-equipped and invulnerability
                // rebuilt. ChargeEnd runs its sweep, which also blocks hits for its second, and
                // the fire press flag is cleared.
                Destroy(d_vehicle.gameObject);

                Arsenal.instance.EquipWeapon();
                d_equipedWeapon = Arsenal.instance.equipedWeapon;
                d_invulnerable = d_hasShield || d_isCharging;
                ChargeEnd();

                GSModuleScore.instance.enableAim = true;

                _animation.OnRun(d_equipedWeapon.weaponData.GetBaseData().typeId);
                status = PlayerStatus.Running;

                GSModuleInput.instance.d_firePress = false;
                GSModuleInput.ShowBulletSlot();
            }
            break;
        case PlayerStatus.FlyingEnd:
            if (_animation.IsFlyingOffing(d_vehicle.dropData.flag) == false)
            {
                Destroy(d_vehicle.gameObject);

                // Only a wing's weapon is swapped back here.
                if (d_vehicle is Wing)
                {
                    Arsenal.instance.EquipWeapon();
                    d_equipedWeapon = Arsenal.instance.equipedWeapon;
                }

                d_invulnerable = d_hasShield || d_isCharging;
                GSModuleScore.instance.enableAim = true;

                _animation.OnRun(d_equipedWeapon.weaponData.GetBaseData().typeId);
                status = PlayerStatus.Running;

                GSModuleInput.instance.d_firePress = false;
                GSModuleInput.ShowBulletSlot();
            }
            break;
        case PlayerStatus.VehicleDead:
            if (_animation.IsVehicleDying(d_vehicle.dropData.flag) == false)
            {
                Destroy(d_vehicle.gameObject);

                Arsenal.instance.EquipWeapon();
                d_equipedWeapon = Arsenal.instance.equipedWeapon;

                ShootManager.instance.gameStatus = ShootStatus.Dead;
                GSPanelMain.instance.OnDie();

                // Moves status to an unnamed value past VehicleDead, so this death branch runs
                // only once.
                status ++;
            }
            break;
        case PlayerStatus.FlyingDead:
            if (_animation.IsFlyingDying(d_vehicle.dropData.flag) == false)
            {
                // The controller is disabled at the end of the dying clip, or earlier as soon as
                // the falling player touches ground, which stops the fall there.
                _controller.enabled = false;
                Destroy(d_vehicle.gameObject);

                Arsenal.instance.EquipWeapon();
                d_equipedWeapon = Arsenal.instance.equipedWeapon;

                ShootManager.instance.gameStatus = ShootStatus.Dead;
                GSPanelMain.instance.OnDie();

                status ++;
            }
            else if (_controller.isGrounded)
            {
                _controller.enabled = false;
            }
            break;
		case PlayerStatus.Dead:
			if(_animation.IsDying(d_equipedWeapon.weaponData.GetBaseData().typeId) == false)
			{
                ShootManager.instance.gameStatus = ShootStatus.Dead;
				GSPanelMain.instance.OnDie();
				
				status ++;
			}
			break;
        case PlayerStatus.Final:
            ShootManager.instance.gameStatus = ShootStatus.Final;
            // Game status is set to Final once; the increment then leaves the switch with no
            // matching case.
            status ++;
            break;
    	}
    }

    /// <summary>
    /// Skipped while flying, so the flying states own vertical speed. On the first jump frame where
    /// speed is no longer upward, the apex hook runs. Grounded frames zero the speed, and airborne
    /// frames lose m_gravity per second, e.g. 20 × 0.02 s = 0.4 per frame.
    /// </summary>
    void ApplyGravity()
    {
        if (d_vehicleFlying)
            return;

		if (status == PlayerStatus.Jumping && !d_jumpingReachedApex && d_verticalSpeed <= 0.0)
		{
			d_jumpingReachedApex = true;
			DidJumpReachApex();
		}

		if(_controller.isGrounded)
		{
			d_verticalSpeed = 0.0f;
		}
		else
		{
	        d_verticalSpeed -= m_gravity * Time.deltaTime;
	    }
    }

	/// <summary>
	/// A grounded player within d_jumpTimeout of a TrgJump trigger jumps, and resetting the trigger
	/// time to -10 makes each trigger jump once. With the default values the launch speed is 10,
	/// and OnJump gets 10 / 20 = 0.5, the seconds to the apex.
	/// </summary>
	void ApplyJumping ()
	{
		if(_controller.isGrounded && Time.time < (d_lastJumpTriggerTime + d_jumpTimeout))
		{
			status = PlayerStatus.Jumping;
			d_verticalSpeed = CalculateJumpVerticalSpeed(m_jumpHeight);

            _animation.OnJump(d_verticalSpeed / m_gravity);
                       
            Camera.main.animation.Play(jumpName);

			d_jumpingReachedApex = false;
			d_lastJumpTriggerTime = -10.0f;
		}
	}

	/// <summary>
	/// A grounded player within d_slipTimeout of a TrgSlip trigger starts a slip; the reset to -10
	/// keeps one trigger to one slip.
	/// </summary>
	void ApplySlipping ()
	{
		if(_controller.isGrounded && Time.time < (d_lastSlipTriggerTime + d_slipTimeout))
		{
			status = PlayerStatus.Slipping;
			_animation.OnSlip(d_equipedWeapon.weaponData.GetBaseData().typeId);
			d_lastSlipTriggerTime = -10.0f;
		}
	}

	/// <summary>
	/// Launch speed for a given apex height, from v² = 2gh: height 2.5 and gravity 20 give √100 =
	/// 10.
	/// </summary>
	float CalculateJumpVerticalSpeed (float targetJumpHeight)
	{
		return Mathf.Sqrt (2 * targetJumpHeight * m_gravity);
	}

	/// <summary>
	/// Hook called once per jump at the apex; it has no body.
	/// </summary>
	void DidJumpReachApex ()
	{
	}

	void DidLand ()
	{
	    _animation.OnLand(d_equipedWeapon.weaponData.GetBaseData().typeId);
	}

    /// <summary>
    /// ApplyJumping comes after ApplyGravity so that the grounded reset to zero does not wipe out a
    /// fresh jump speed before Move uses it.
    /// </summary>
    void Update()
    {
		SelfStateMachine();
		ApplyGravity ();
		ApplyJumping ();
		ApplySlipping();

		// A disabled controller, after death or at level end, skips all movement.
		if(_controller.enabled)
		{
			_transform.rotation = MapLoop.instance.vpRotation;

			// The player rides with the map viewpoint: it is rotated to match and moved by the
			// viewpoint's displacement since the last frame, which keeps its sideways offset.
			Vector3 vpPositionMove = MapLoop.instance.vpPosition - d_lastVP;
			
			_controller.Move(vpPositionMove);
			
			d_lastVP = MapLoop.instance.vpPosition;

            Vector3 MoveHorizontal = Vector3.zero;

            if (status == PlayerStatus.Running || status == PlayerStatus.Slipping)
            {
                // Sideways steering works only on foot in Running or Slipping, at 3000 units per
                // second per unit of input axis; in Vehicle the boarding drift takes its place.
                MoveHorizontal = _transform.right * GSModuleInput.axisChg.x * 3000f * Time.deltaTime;
            }
            else if (status == PlayerStatus.Vehicle)
            {
                MoveHorizontal = _transform.right * d_vehicleSpeed * Time.deltaTime;
		    }
			
			// Vertical motion follows the player's up axis, so it tilts with the viewpoint
			// rotation.
			_controller.Move (MoveHorizontal + _transform.up * d_verticalSpeed *  Time.deltaTime);

            // Casts 5 units to the right against the Wall layer and logs the name of any wall it
            // hits; the ray is also drawn for the editor.
            RaycastHit hit;
            Physics.Raycast(transform.position, transform.right, out hit, 5, 1 << LayerMask.NameToLayer("Wall"));
            Debug.DrawRay(transform.position, transform.TransformDirection(Vector3.right) * 5, Color.red);
            if (hit.transform != null)
            {
                Debug.Log(hit.transform.name);
            }
		}
		
		// Landing is checked after moving, so a jump ends on the first grounded frame and DidLand
		// plays the landing clip.
		if (_controller.isGrounded && status == PlayerStatus.Jumping)
		{
			status = PlayerStatus.Running;
			DidLand();
		}

        DetectBarrier();
    }


    /// <summary>
    /// Puts the player on the ground under the map viewpoint with full HP. first = true gives Idle
    /// for a fresh start; false gives Ready plus a respawn invulnerability window with skin
    /// blinking.
    /// </summary>
    public void ResetPlayer(bool first)
    {
        MapLoop.instance.speedMultiple = 1;
        _transform.rotation = MapLoop.instance.vpRotation;
        _transform.position = MapLoop.instance.vpPosition;

        // d_lastVP is synced so the next Update does not move the player by a stale viewpoint
        // delta.
        d_lastVP = MapLoop.instance.vpPosition;   
        // Ammo left is refilled to the equipped weapon's volume.
        GameDataMng.BattleInfo.VolumeLeft	= Arsenal.instance.equipedWeapon.weaponData.GetVolume();

        RaycastHit hit;
        // Casts down from one unit above for up to 2 units on the ground layer and sets the player
        // 0.05 above the hit. With no ground found, only the error is logged, and HP, controller
        // and status stay as they were.
        if (Physics.Raycast(_transform.position + _transform.up, _transform.up * -1, out hit, 2.0f, m_groundLayer.value))
        {
            _transform.position = hit.point + _transform.up * 0.05f;

            GameScore.hp = GameScore.maxHp;
            _controller.enabled = true;

            GSModuleScore.instance.enableAim = false;
            _animation.OnIdle(d_equipedWeapon.weaponData.GetBaseData().typeId);

            if (first)
            {
                status = PlayerStatus.Idle;
            }
            else
            {
                status = PlayerStatus.Ready;

                d_invulnerableTime = Time.time + Database.instance.systemData.resInvulTime;
                // The coroutine is restarted by name, so any running blink loop stops before a new
                // one starts.
                StopCoroutine("SkinFlashCourutine");
                StartCoroutine("SkinFlashCourutine");
            }
        }
        else
        {
            Debug.LogError("Cannot find map");
        }
    }

	public void StartRun()
	{
        _animation.OnStart(d_equipedWeapon.weaponData.GetBaseData().typeId);
        status = PlayerStatus.Start;

        // The bomb button starts responding only once the run starts.
        UIEventListener.Get(ButtonBomb).onClick = OnButtonBomb;
	}
	
    /// <summary>
    /// Blinks the skin until d_invulnerableTime. The counter wraps into a 0.1667-second cycle, and
    /// the renderer is visible only once the counter passes 0.063679405, so each cycle starts
    /// hidden. Pushing d_invulnerableTime later while it runs lengthens the blinking, and the
    /// renderer is left visible at the end.
    /// </summary>
    IEnumerator SkinFlashCourutine()
    {
        float flash_counter = 0.0f;

        while (Time.time < d_invulnerableTime)
        {
            flash_counter += Time.deltaTime;

            while (flash_counter > 0.1667f)
            {
                flash_counter -= 0.1667f;
            }

            m_skinRenderer.enabled = flash_counter > 0.063679405f;
            yield return null;
        }

        m_skinRenderer.enabled = true;
    }

    /// <summary>
    /// At zero bombs nothing happens; otherwise one item is spent, the bombs are spawned and the
    /// label refreshed.
    /// </summary>
    void OnButtonBomb(GameObject go)
    {
        if (useLimit > 0)
        {
            useLimit--;
            GameDataMng.UserInfo.UseItem(SkillDB.SkillEnum.Skill_PinpointBomb);
            OnSkillPinpointBomb();
            ButtonBomb.GetComponentInChildren<UILabel>().text = useLimit.ToString();
        }
    }


    /// <summary>
    /// Spends one charge item, starts the charge with the skill's buff as speed multiple and its
    /// duration as timeout, then shows the remaining count.
    /// </summary>
    void OnButtonFastforward(GameObject go)
    {
        if (GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_Charge) > 0)
        {
            GameDataMng.UserInfo.UseItem(SkillDB.SkillEnum.Skill_Charge);
            SkillDB.SkillData data = Database.instance.skillDB.getSkillData(SkillDB.SkillEnum.Skill_Charge);
            OnSkillCharge(data.buff, data.duration);
            buttonfastforward.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_Charge).ToString();
        }
    }
    /// <summary>
    /// Spends one super shield item, raises the shield and shows the remaining count.
    /// </summary>
    void OnButtonGuard(GameObject go)
    {
        if (GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_SuperShield) > 0)
        {
            GameDataMng.UserInfo.UseItem(SkillDB.SkillEnum.Skill_SuperShield);
            OnSkillSuperShield();
            buttonGuard.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_SuperShield).ToString();
        }
    }

    /// <summary>
    /// Spends one magnet item and starts the magnet.
    /// </summary>
    void OnButtonMagnet(GameObject go)
    {
        if (GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_Magnet) > 0)
        {
            GameDataMng.UserInfo.UseItem(SkillDB.SkillEnum.Skill_Magnet);
            OnSkillMagnet();
        }
    }

    /// <summary>
    /// Only the time of a jump or slip trigger is recorded here; ApplyJumping and ApplySlipping act
    /// on it if the player is grounded within the 0.15-second window.
    /// </summary>
    void OnTriggerEnter (Collider other) 
    {
		switch(other.tag)
		{
			case "TrgJump":
			d_lastJumpTriggerTime = Time.time;
				break;
				
			case "TrgSlip":
			d_lastSlipTriggerTime = Time.time;
				break;
        }
    }

	/// <summary>
	/// Adds a flat amount plus a share of max HP: ration 10, max HP 200 and percentage 0.1 add 30.
	/// Toggling the effect off and on replays it.
	/// </summary>
	public void OnCure (float ration, float percentage)
	{
        GameScore.hp += ration + GameScore.maxHp * percentage;
        m_cureEffect.SetActive(false);
        m_cureEffect.SetActive(true);
	}

    public void OnGetStar (int stars)
    {
        GameScore.stars += stars;
        // Each star also adds star2score points.
        GameScore.score += stars * Database.instance.systemData.star2score;

        m_getEffect.SetActive(false);
        m_getEffect.SetActive(true);
    }
    /// <summary>
    /// The vehicle object currently offered and the one it replaced; the older one is destroyed
    /// when the next ride starts in OnMotor or OnWing.
    /// </summary>
    GameObject		mVehicleGO;
    GameObject      mVehicleGOPre;

    public string VehicleName { get; set; }

    /// <summary>
    /// Stores the newly offered vehicle, keeping any previous one for later destruction, and asks
    /// the main panel to show it.
    /// </summary>
    public void OnGetVehicle(GameObject vehicle)
    {
        if (mVehicleGO != null)
        {
            mVehicleGOPre = mVehicleGO;
        }
        mVehicleGO = vehicle;
        VehicleName = vehicle.GetComponent<Vehicle>().vehicleName;
        
        GSPanelMain.instance.OnShowVehicle();
    }

    /// <summary>
    /// Calls DropVehicle on the current vehicle object's Drop component, cast to Vehicle.
    /// </summary>
    public void OnDropVehicle()
    {
        if (mVehicleGO != null)
        {
            Vehicle v = mVehicleGO.GetComponent<Drop>() as Vehicle;
            v.DropVehicle();
        }
    }

    public void DestroyVehicle()
    {
        if (mVehicleGO != null)
        {
            GameObject.Destroy(mVehicleGO);
        }
    }

	/// <summary>
	/// Checks run in this order: the timed invulnerability window, the ChargeEnd sweep, the
	/// invulnerable flag, plasma-shield charges (each absorbs a whole hit) and an already-dead
	/// player. Only then is HP reduced and a reaction chosen: riding with no HP left dies with the
	/// vehicle, riding with HP left plays a hit, on foot with no HP left dies, and otherwise a hit
	/// plays and a hit invulnerability window opens.
	/// </summary>
	void OnDamage (float damage)
	{
        if (Time.time < d_invulnerableTime)
        {
            return;
        }

        if(clearCharge)
        {
            return;
        }

		if(d_invulnerable == true)
		{
			return;
		}

        if (customeShieldLeft > 0)
        {
            customeShieldLeft -= 1;
            GSPanelMain.instance.SetCustomeShieldState(customeShieldLeft);
            if (customeShieldLeft == 0)
            {
                m_plasmaEffect.SetActive(false);
            }
            return;
        }
		
		if(GameScore.hp < 1f)
		{
			return;
		}
				
		// Damage goes through GameRuntimeData.CalculateHpMinus before it is taken from HP.
		GameScore.HpMinus(GameRuntimeData.CalculateHpMinus(damage));
		
		GSPanelMain.instance.OnHit();

		if(d_hasVehicle == true)
		{
			if(GameScore.hp < 1f)
			{
                SpeedLine.instance.showLine = false;

				d_hasVehicle = false;
                MapLoop.instance.speedMultiple = 1;
				d_vehicle.transform.parent = null;

				// Fire is stopped before aim is turned off, because OnStopFire does nothing once
				// aim is disabled.
				OnStopFire();
				GSModuleScore.instance.enableAim = false;

                if (d_vehicle is Motor)
                {
                    // A motor death freezes the controller at once; a wing death keeps it so the
                    // player can fall, and FlyingDead disables it on landing.
                    _controller.enabled = false;

                    _animation.OnVehicleDie(d_vehicle.dropData.flag);
                    status = PlayerStatus.VehicleDead;
                }
                else if (d_vehicle is Wing)
                {
                    d_equipedWeapon.OnStopFire();

                    _animation.OnFlyingDie(d_vehicle.dropData.flag);
                    d_verticalSpeed = -2 * d_vehicle.dropData.info;
                    d_vehicleFlying = false;

                    status = PlayerStatus.FlyingDead;
                }

                d_vehicle.OnAnimateDie();
			}
			else
			{
                // Hit reactions play only while Running, so a hit during a vehicle transition
                // takes HP but shows no animation.
                if (status == PlayerStatus.Running)
                {
                    if (d_vehicle is Motor)
                    {
                        _animation.OnVehicleHit(d_vehicle.dropData.flag);
                    }
                    else if (d_vehicle is Wing)
                    {
                        _animation.OnHit(d_equipedWeapon.weaponData.GetBaseData().typeId);
                    }

                    d_vehicle.OnAnimateHit();
                }
			}
		}
		else if(GameScore.hp < 1f)
		{
			OnStopFire();
			GSModuleScore.instance.enableAim = false;

			_controller.enabled = false;

			_animation.OnDie(d_equipedWeapon.weaponData.GetBaseData().typeId);
			status = PlayerStatus.Dead;
		}
		else
		{
			if(status == PlayerStatus.Running)
			{
				_animation.OnHit(d_equipedWeapon.weaponData.GetBaseData().typeId);

				// Further hits are ignored for hitInvulTime seconds, and the skin blinks
				// meanwhile.
				d_invulnerableTime = Time.time + Database.instance.systemData.hitInvulTime;

	            StopCoroutine("SkinFlashCourutine");
	            StartCoroutine("SkinFlashCourutine");
			}
		}
	}
	
	/// <summary>
	/// Follows the same order and outcomes as OnDamage, except that any hit while riding hides the
	/// speed lines, a wing hit plays the bump clip, and on foot the bump clip is skipped for the
	/// weapon with ID 5 while the invulnerability window still opens.
	/// </summary>
	void OnExplode (float damage)
	{
        if (Time.time < d_invulnerableTime)
        {
            return;
        }

		if(d_invulnerable == true)
		{
			return;
		}

        if (clearCharge)
        {
            return;
        }

        if (customeShieldLeft > 0)
        {
            customeShieldLeft -= 1;
            GSPanelMain.instance.SetCustomeShieldState(customeShieldLeft);
            if (customeShieldLeft == 0)
            {
                m_plasmaEffect.SetActive(false);
            }
            return;
        }

        if (GameScore.hp < 1f)
		{
			return;
		}
		
		GameScore.HpMinus(GameRuntimeData.CalculateHpMinus(damage));
		
		GSPanelMain.instance.OnHit();

		if(d_hasVehicle == true)
		{
            SpeedLine.instance.showLine = false;

			if(GameScore.hp < 1f)
			{
				d_hasVehicle = false;
                MapLoop.instance.speedMultiple = 1;
				d_vehicle.transform.parent = null;

				OnStopFire();
				GSModuleScore.instance.enableAim = false;

				if (d_vehicle is Motor)
                {
					_controller.enabled = false;
					
                    _animation.OnVehicleDie(d_vehicle.dropData.flag);
                    status = PlayerStatus.VehicleDead;
                }
                else if (d_vehicle is Wing)
                {
                    d_equipedWeapon.OnStopFire();

                    _animation.OnFlyingDie(d_vehicle.dropData.flag);
                    d_verticalSpeed = -2 * d_vehicle.dropData.info;
                    d_vehicleFlying = false;

                    status = PlayerStatus.FlyingDead;
                }

                d_vehicle.OnAnimateDie();
			}
			else
			{
                if (status == PlayerStatus.Running)
                {
                    if (d_vehicle is Motor)
                    {
                        _animation.OnVehicleHit(d_vehicle.dropData.flag);
                    }
                    else if (d_vehicle is Wing)
                    {
                        _animation.OnBump(d_equipedWeapon.weaponData.GetBaseData().typeId);
                    }

                    d_vehicle.OnAnimateHit();
                }
			}
		}
		else if(GameScore.hp < 1f)
		{
			OnStopFire();
			GSModuleScore.instance.enableAim = false;
	
			_controller.enabled = false;
	
			_animation.OnDie(d_equipedWeapon.weaponData.GetBaseData().typeId);
			status = PlayerStatus.Dead;
		}
		else
		{
			if(status == PlayerStatus.Running)
			{
				if(d_equipedWeapon.weaponData.ID!=5)
				{
							
					_animation.OnBump(d_equipedWeapon.weaponData.GetBaseData().typeId);
				}
				
			    d_invulnerableTime = Time.time + Database.instance.systemData.hitInvulTime;

	            StopCoroutine("SkinFlashCourutine");
	            StartCoroutine("SkinFlashCourutine");
			}
		}
	}

    /// <summary>
    /// Starts boarding a motor: the vehicle replaced earlier is destroyed, fire is stopped before
    /// aim is disabled, the Arsenal weapon is unequipped, and the leap onto the vehicle is
    /// computed.
    /// </summary>
    void OnMotor(Vehicle script)
    {
        if (mVehicleGOPre != null)
        {
            GameObject.Destroy(mVehicleGOPre);
        }

        OnStopFire();
        GSModuleScore.instance.enableAim = false;

        Arsenal.instance.DischargeWeapon();

        d_vehicle = script;
        // Leap time is the track distance left to the vehicle over the run speed: bezierLength
        // 120, curMapLength 100 and Speed 10 give 2 seconds.
        d_vehicleTimeout = (script.bezierLength - MapLoop.instance.curMapLength) / GameDataMng.BattleInfo.Speed;

        Vector3 horizontalDir = MapLoop.instance.vpRotation * Vector3.right;
        Vector3 playerPosToCenter = _transform.position - MapLoop.instance.vpPosition;

        // Signed offset of the player from the viewpoint centre, positive to the right and
        // negative to the left.
        float playerOffset = playerPosToCenter.magnitude;
        playerOffset *= (Vector3.Dot(horizontalDir, playerPosToCenter) > 0 ? 1 : -1);

        // Sideways speed that closes the gap within the leap time: bezierDistance 3, offset -1 and
        // 2 seconds give 2 units per second to the right.
        d_vehicleSpeed = (script.bezierDistance - playerOffset) / d_vehicleTimeout;

        _animation.OnJumpUp(d_vehicleTimeout);
    
        AnimationState state = Camera.main.animation[motorName];
        state.time = 0;
        state.speed = 1f;
        Camera.main.animation.Play(motorName);

        // Vehicle status makes Update apply the drift and the state machine wait for armor before
        // mounting.
        status = PlayerStatus.Vehicle;

        // Armor maximum comes from the drop data's duration, and deOilPer from its dehp.
        GameScore.vehicleArmorMax = d_vehicle.dropData.duration;
        GameScore.deOilPer = d_vehicle.dropData.dehp;
        GSPanelMain.instance.OnShowVehicleHp();
    }

    /// <summary>
    /// Plays the helicopter camera clip forward, but not while a vehicle object is held.
    /// </summary>
    void OnHelicopter()
    {
        if (mVehicleGO == null)
        {
            AnimationState state = Camera.main.animation[helicopterName];
            state.time = 0;
            state.speed = 1f;
            Camera.main.animation.Play(helicopterName);
        }
    }

    /// <summary>
    /// Plays the same clip backward; a NullReferenceException is logged as a warning instead of
    /// being thrown.
    /// </summary>
    void OnHelicopterDisable()
    {
        try
        {
            if (mVehicleGO == null)
            {
                AnimationState state = Camera.main.animation[helicopterName];
                state.time = state.length;
                state.speed = -1f;
                Camera.main.animation.Play(helicopterName);
            }
        }
        catch (NullReferenceException e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    /// <summary>
    /// Same boarding steps as OnMotor, with the wing camera clip.
    /// </summary>
    void OnWing(Vehicle script)
    {
        if (mVehicleGOPre != null)
        {
            GameObject.Destroy(mVehicleGOPre);
        }

        OnStopFire();
        GSModuleScore.instance.enableAim = false;

        Arsenal.instance.DischargeWeapon();

        d_vehicle = script;
        d_vehicleTimeout = (script.bezierLength - MapLoop.instance.curMapLength) / GameDataMng.BattleInfo.Speed;

        Vector3 horizontalDir = MapLoop.instance.vpRotation * Vector3.right;
        Vector3 playerPosToCenter = _transform.position - MapLoop.instance.vpPosition;

        float playerOffset = playerPosToCenter.magnitude;
        playerOffset *= (Vector3.Dot(horizontalDir, playerPosToCenter) > 0 ? 1 : -1);

        d_vehicleSpeed = (script.bezierDistance - playerOffset) / d_vehicleTimeout;

        _animation.OnJumpUp(d_vehicleTimeout);
        AnimationState state = Camera.main.animation[wingName];
        state.time = 0;
        state.speed = 1f;
        Camera.main.animation.Play(wingName);

        status = PlayerStatus.Vehicle;

        GameScore.vehicleArmorMax = d_vehicle.dropData.duration;
        GameScore.deOilPer = d_vehicle.dropData.dehp;
        GSPanelMain.instance.OnShowVehicleHp();
    }

    /// <summary>
    /// The drop data's flag is taken as the skill enum value.
    /// </summary>
    void OnSkill(DropData dd)
    {
        SkillDB.SkillEnum skill_enum = (SkillDB.SkillEnum)dd.flag;
        OnSkill(skill_enum);
    }

    /// <summary>
    /// Looks up the skill's data and runs its effect. The charge, guard and magnet skills also show
    /// a panel timer of the skill's duration, while the long and short charge variants do not.
    /// </summary>
    void OnSkill(SkillDB.SkillEnum skill_enum)
    {
        SkillDB.SkillData data = Database.instance.skillDB.getSkillData(skill_enum);
        switch(skill_enum)
        {
        case SkillDB.SkillEnum.Skill_Charge:
            OnSkillCharge(data.buff, data.duration);
            GSPanelMain.instance.OnShowFastforward(data.duration);
            break;
        case SkillDB.SkillEnum.Skill_PlasmaShield:
            OnSkillPlasmaShield();
            break;
        case SkillDB.SkillEnum.Skill_SuperShield:
            OnSkillSuperShield();
            GSPanelMain.instance.OnShowGuard(data.duration);
            break;
        case SkillDB.SkillEnum.Skill_Magnet:
            GSPanelMain.instance.OnShowMagnet(data.duration);
            OnSkillMagnet();
            break;
        case SkillDB.SkillEnum.Skill_PinpointBomb:
            OnSkillPinpointBomb();
            break;

        case SkillDB.SkillEnum.Skill_ChargeLong:
            OnSkillCharge(data.buff, data.duration);
            break;
        case SkillDB.SkillEnum.Skill_ChargeShort:
            OnSkillCharge(data.buff, data.duration);
            break;
        case SkillDB.SkillEnum.Skill_ConsumeShield:
            // The duration is used as the number of hits the shield absorbs.
            OnSkillCustomShield((int)data.duration);
            break;
        }
    }

    #region Charge Function
    /// <summary>
    /// Ends a charge by sending lethal damage to everything with Health within 70 units, then
    /// sliding the charge effect 50 units along z over one second. While it moves, clearCharge
    /// blocks all damage, and iTween calls ChargeEnable at the end.
    /// </summary>
    void ChargeEnd()
    {
        clearCharge = true;
        ClearScreen(70);

        if (!m_chargeEffect.activeSelf)
        {
            m_chargeEffect.SetActive(true);
        }

        chargeLocalPos = m_chargeEffect.transform.localPosition;
        Hashtable hashtable = iTween.Hash(
            "z",50,
            "oncompletetarget",this.gameObject,
            "oncomplete","ChargeEnable",
            "time",1,
            "easetype",iTween.EaseType.linear
        );

        iTween.MoveBy(m_chargeEffect,hashtable);
    }

    /// <summary>
    /// iTween's completion callback: it lifts the damage block and resets the effect for the next
    /// charge.
    /// </summary>
    void ChargeEnable()
    {
        clearCharge = false;
        m_chargeEffect.transform.localPosition = chargeLocalPos;
        m_chargeEffect.SetActive(false);
    }
    #endregion Charge Function



    void OnSkillPinpointBomb()
    {
        StartCoroutine(SpawnPinpointBomb());
    }

    /// <summary>
    /// Drops buff bombs one at a time, duration seconds apart, each 10 units above and 20, 30, 40…
    /// units along world forward from the player, firing with the skill's info value.
    /// </summary>
    IEnumerator SpawnPinpointBomb()
    {
        SkillDB.SkillData skill_data = Database.instance.skillDB.getSkillData(SkillDB.SkillEnum.Skill_PinpointBomb);
        int total = (int)skill_data.buff;

        for (int i = 0; i < total; i++)
        {
            GameObject go = Spawner.Spawn(m_pinpointBomb, _transform.position + Vector3.up * 10 + Vector3.forward * 10 * (i + 2), Quaternion.identity);
            SpawnerPinpointBomb pb = go.GetComponent<SpawnerPinpointBomb>();
            pb.Fire(skill_data.info);

            yield return new WaitForSeconds(skill_data.duration);
        }
    }

    /// <summary>
    /// Calling it again restarts the timer from now, with the database duration and radius.
    /// </summary>
    public void OnSkillMagnet()
    {
        SkillDB.SkillData skill_data = Database.instance.skillDB.getSkillData(SkillDB.SkillEnum.Skill_Magnet);

        d_magnetTime = Time.time;
        d_magnetTimeout = skill_data.duration;
        d_magnetRadius = skill_data.buff;
        
        m_magnetEffect.SetActive(true);
        d_hasMagnet = true;
    }

    /// <summary>
    /// Turns on the shield look and full invulnerability for the skill's duration; a repeat pickup
    /// restarts the timer.
    /// </summary>
    public void OnSkillSuperShield()
    {
        SkillDB.SkillData skill_data = Database.instance.skillDB.getSkillData(SkillDB.SkillEnum.Skill_SuperShield);

        m_shieldEffect.SetActive(true);

        // The normal material is saved only when no shield is active, so a second pickup does not
        // save the shield material as the normal one.
        if (!d_hasShield)
        {
            materialCommon = m_skinRenderer.material;
        }
        m_skinRenderer.material = materialEffect;
        
        d_invulnerable = true;
        d_hasShield = true;

        CancelInvoke("HideShieldEffect");
        Invoke("HideShieldEffect", skill_data.duration);
    }

    /// <summary>
    /// Each pickup adds one absorbed hit.
    /// </summary>
    public void OnSkillPlasmaShield()
    {
        m_plasmaEffect.SetActive(true);
        customeShieldLeft += 1;
        GSPanelMain.instance.SetCustomeShieldState(customeShieldLeft);
    }

    /// <summary>
    /// Starts a charge: fire stops and aim is disabled, the map speeds up by rate, the player
    /// becomes invulnerable, and HideCharging is scheduled after timeout seconds. Any pending
    /// HideCharging is replaced, so a new charge restarts the timer instead of adding a second one.
    /// </summary>
    void OnSkillCharge(float rate, float timeout)
    {
        OnStopFire();
        GSModuleScore.instance.enableAim = false;

        if (mVehicleGO == null)
        {
            AnimationState state = Camera.main.animation[fastforwardName];
            state.time = 0;
            state.speed = 1f;
            Camera.main.animation.Play(fastforwardName);
        }

        MapLoop.instance.speedMultiple = rate;
        SpeedLine.instance.showLine = true;

        m_chargeEffect.SetActive(true);
        _animation.OnAccelerate(2.0f);

        d_invulnerable = true;
        d_isCharging = true;
        // A boarding, a ride's start or end and dying go on in their own states.
        if (status < PlayerStatus.Vehicle)
            status = PlayerStatus.Running;

        CancelInvoke("HideCharging");
        Invoke("HideCharging", timeout);
    }

    /// <summary>
    /// Stops the map and makes the player invulnerable; this method sets no timer to undo it.
    /// </summary>
    public void OnStop()
    {
        d_invulnerable = true;
        MapLoop.instance.speedMultiple = 0;
        _animation.OnStop();
    }

    /// <summary>
    /// Sends 100000 damage to the Health of each collider on the Rayhit layer within distance of
    /// the player; GetHealth searches upward from the collider through its parents.
    /// </summary>
    public void ClearScreen(float distance)
    {
        int layer = LayerMask.NameToLayer("Rayhit");
        Collider[] colliders = Physics.OverlapSphere(ShootManager.instance.playerTransform.position, distance, 1 << layer);
        foreach (Collider collider in colliders)
        {
            Health h = GetHealth(collider.transform);
            if(h)
            {
                h.OnDamage(100000, false);
            }
        }
    }

    /// <summary>
    /// Walks from the transform up through its parents and returns the first Health found, or null
    /// at the root.
    /// </summary>
    private Health GetHealth(Transform parent)
    {
        do
        {
            Health health = parent.gameObject.GetComponent<Health>();
            if (health)
            {
                return health;
            }
            parent = parent.parent;

        }
        while (parent);

        return null;
    }

    GameObject GetObjByPartName(GameObject target, string partName)
    {
         return GenericHelper.FindChildByPartName(target, partName, false);
    }
        
    /// <summary>
    /// Adds times absorbed hits, as OnSkillPlasmaShield does for one.
    /// </summary>
    void OnSkillCustomShield(int times)
    {
        m_plasmaEffect.SetActive(true);
        customeShieldLeft += times;
        GSPanelMain.instance.SetCustomeShieldState(customeShieldLeft);
    }

    void OnMission(Mail mail)
    {
        GSPanelMain.instance.m_panelMission.SetActive(true);
    }

    void OnGetWeapon(WeaponItem weaponItem)
    {
    }

    /// <summary>
    /// Switching needs aim enabled and Running, so it is refused during the start, jumps, slips and
    /// vehicle transitions.
    /// </summary>
    void SwitchWeapon ()
	{
		if(GSModuleScore.instance.enableAim == false)
		{
			return;
		}

        if(status == PlayerStatus.Running)
        {
		    Arsenal.instance.SwitchWeapon();
        }
	}
	
	/// <summary>
	/// Ignored while time is stopped; otherwise fires the equipped weapon's component.
	/// </summary>
	void LaunchProjectile()
	{
        if (Time.timeScale == 0)
            return;

		d_equipedWeapon.OnComponentFire();
	}

    #region Fire Function
	
	/// <summary>
	/// With an off-hand weapon, animation goes through the weapons' fireAnimate callbacks: both
	/// hands share FireAnimateBoth when the weapon shoots both at once, and otherwise each hand
	/// gets its own clip. A single weapon plays the fire clip directly.
	/// </summary>
	void OnStartFire ()
	{
        if (Time.timeScale == 0)
            return;

		if(GSModuleScore.instance.enableAim == false)
		{
			return;
		}
		
		if(d_equipedWeapon.offHandWeapon == null)
		{
            _animation.OnFire(d_equipedWeapon.weaponData.GetBaseData().typeId);
		}
		else
		{
            if (d_equipedWeapon.weaponData.GetBaseData().isBothShoot == true)
			{
				d_equipedWeapon.fireAnimate = FireAnimateBoth;
				d_equipedWeapon.offHandWeapon.fireAnimate = FireAnimateBoth;
            }
            else
			{
				d_equipedWeapon.fireAnimate = FireAnimate;
				d_equipedWeapon.offHandWeapon.fireAnimate = FireAnimateOff;
            }

            d_equipedWeapon.offHandWeapon.OnStartFire();
        }
        d_equipedWeapon.OnStartFire ();
    }

	/// <summary>
	/// Does nothing while aim is disabled, which is why callers stop fire before disabling aim.
	/// With an off-hand weapon it clears both callbacks and stops both hands' animations and
	/// weapons.
	/// </summary>
	void OnStopFire ()
	{
		if(GSModuleScore.instance.enableAim == false)
		{
			return;
		}

		if(d_equipedWeapon.offHandWeapon == null)
		{
			_animation.OnStopFire(d_equipedWeapon.weaponData.GetBaseData().typeId);
		}
		else
		{
			d_equipedWeapon.fireAnimate = null;
			d_equipedWeapon.offHandWeapon.fireAnimate = null;

            _animation.OnStopFire(d_equipedWeapon.weaponData.GetBaseData().typeId);
            _animation.OnStopFireOff(d_equipedWeapon.weaponData.GetBaseData().typeId);

			d_equipedWeapon.offHandWeapon.OnStopFire();
		}

		d_equipedWeapon.OnStopFire ();
	}

	/// <summary>
	/// Registered as Arsenal's switchDelegate in Start. It stops fire on the old weapon before
	/// replacing the cached one, then refreshes the input delegates, projectile button, slot icon
	/// and switch animation.
	/// </summary>
	void DelSwitchWeapon ()
	{
		OnStopFire();
        d_equipedWeapon = Arsenal.instance.equipedWeapon;

        GSModuleInput.SetDelegate("StartFire", OnStartFire);
		GSModuleInput.SetDelegate("StopFire", OnStopFire);
        GSModuleInput.DisplayButtonProjectile(d_equipedWeapon.weaponData.GetBaseData().hasComponent != 0);

		// As at the start: the weapon in hand stands in for an empty extra slot.
		GSModuleInput.SlotDelegate((null != Arsenal.instance.ExtraWeapon ? Arsenal.instance.ExtraWeapon : Arsenal.instance.equipedWeapon).weaponData.GetBaseData().picture);

		_animation.OnSwitchWeapon (d_equipedWeapon.weaponData.GetBaseData().typeId);
	}

    /// <summary>
    /// Freezes the player in idle and sets Final, which the state machine turns into the game's
    /// Final status on the next Update.
    /// </summary>
    public void OnLevelFinal()
    {
        OnStopFire();

        _controller.enabled = false;

        _animation.OnIdle(d_equipedWeapon.weaponData.GetBaseData().typeId);

        status = PlayerStatus.Final;
    }

    void FireAnimate ()
	{
        _animation.OnFire(d_equipedWeapon.weaponData.GetBaseData().typeId);
	}

	void FireAnimateOff ()
	{
        _animation.OnFireOff(d_equipedWeapon.weaponData.GetBaseData().typeId);
	}

	void FireAnimateBoth ()
	{
        _animation.OnFireBoth(d_equipedWeapon.weaponData.GetBaseData().typeId);
    }
    #endregion Fire Function

    #region Barrier Hint

    /// <summary>
    /// Casts 30 units forward on all layers each Update. A hit tagged Barrier shows the hint and
    /// restarts its one-second tween from the beginning, on every frame the barrier stays ahead.
    /// </summary>
    void DetectBarrier()
    {
        RaycastHit hit;

        if (Physics.Raycast(transform.position, transform.forward, out hit, 30))
        {
            if (hit.transform.gameObject.tag == "Barrier")
            {
                GSPanelMain.instance.m_Hint.SetActive(true);

                GSPanelMain.instance.m_HintBarrierTween.enabled = true;
                GSPanelMain.instance.m_HintBarrierTween.duration = 1.0F;
                GSPanelMain.instance.m_HintBarrierTween.ResetToBeginning();
                GSPanelMain.instance.m_HintBarrierTween.PlayForward();
            }
        }
    }
    #endregion Barrier Hint

    /// <summary>
    /// Restores the run speed from playerData and plays the helicopter camera back out.
    /// </summary>
    public void RestorePlayerSpeed()
    {
        // Recover the player speed  to normal
        GameDataMng.BattleInfo.Speed = playerData.speed;
        OnHelicopterDisable();
    }

    /// <summary>
    /// Halves the run speed; repeated calls compound (10, 5, 2.5) until RestorePlayerSpeed resets
    /// it.
    /// </summary>
    public void SetPlayerSpeed()
    {
        GameDataMng.BattleInfo.Speed /= 2;
    }

    /// <summary>
    /// Opens the pause panel when the app is paused with HP left.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        MyDebug.Log("OnApplicationPause : " + bPause);
        if (bPause && GameScore.hp > 0f)
        {
            // Block onPause when dead
            GSPanelMain.instance.OnPause(null);
        }
    }

    void OnApplicationFocus(bool focus)
    {
        MyDebug.Log("OnApplicationFocus : " + focus);
    }
}
