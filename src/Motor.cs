/*
 * A rideable vehicle pickup. Awake configures its gun, and Start builds a looping engine sound,
 * scales the model by the selected role, then runs InitDrop and InitVehicle in that order.
 * Touching the collect box sends "OnMotor" to the collector. A vehicle-box hit that is not during
 * a charge hands the motor to the player and reparents it under the map. DropVehicle later lowers
 * the model back in at the distance the player covered. The OnAnimate overrides switch the bump
 * box, tail gas and engine audio together with the model's animations.
 */
using UnityEngine;

[AddComponentMenu("Drop/Motor")]
public class Motor : Vehicle
{
    public Weapon weapon { get; set; }

    private VehicleAnimation _animation;

    public GameObject bumpBox;

    public GameObject[] tailGas;
    public ParticleSystem fx_zhishi;

    private AudioSource _motorAudio;

    /// <summary>
    /// preDistance holds the player's z when boarding; DropVehicle uses a local curDistance, so
    /// this field is not read.
    /// </summary>
    private float preDistance, curDistance;

    // Use this for initialization
    void Awake()
    {
        calculateBezier = true;
        weapon = GetComponent<VehicleGun>();
        // Runs in Awake so that the weapon is set up before any Start; it is configured as a
        // standalone weapon with no off-hand or component weapon.
        weapon.weaponData = WeaponInfo.Create(300);
        weapon.offHandWeapon = null;
        weapon.isOffHand = false;
        weapon.componentWeapon = null;
        weapon.isComponent = false;
        vehicleName = "Motor";
    }

    void Start()
    {
        _animation = m_model.GetComponent<VehicleAnimation>();
        // The AudioSource is added at runtime with the user's volume setting and loops once
        // OnAnimateStart plays it.
        _motorAudio = gameObject.AddComponent<AudioSource>();
        _motorAudio.clip = Resources.Load("Audios/Motorcycle_Run") as AudioClip;
        _motorAudio.volume = GameDataMng.UserSetting.AudioVolume;
        _motorAudio.playOnAwake = false;
        _motorAudio.loop = true;

        // Role 0 gets a 1.2 scale and every other role 0.8.
        if (GameDataMng.UserInfo.RoleSelected == 0)
        {
            m_model.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else if (GameDataMng.UserInfo.RoleSelected == 1)
        {
            m_model.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        else
        {
            m_model.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }

        // InitDrop hides the model and collect box and subscribes the collect trigger; InitVehicle
        // then subscribes the vehicle box and raises the model 50 units.
        InitDrop();
        InitVehicle();
    }

    protected override void CustomCollect(GameObject go)
    {
        go.SendMessage("OnMotor", this, SendMessageOptions.DontRequireReceiver);
        hintModel.SetActive(false);

        m_collectBox.SetActive(false);
        fx_zhishi.gameObject.SetActive(false);
    }

    protected override void CustomVehicle(GameObject go)
    {
        // Boarding is ignored while the player is charging.
        if (PlayerShoot.instance.d_isCharging)
        {
            return;
        }
        preDistance = PlayerShoot.instance.transform.position.z;
        PlayerShoot.instance.OnGetVehicle(this.gameObject);
        // Reparenting under the map keeps the motor in map space instead of wherever it was
        // spawned.
        transform.parent = MapManager.Share.transform;
    }

    public override void DropVehicle()
    {
        if (m_model != null)
        {
            m_model.SetActive(true);
        }

        // Example: boarding at z 100 and dropping at z 350 gives 250, so the model starts 50 units
        // above its local y at local z 250 and tweens linearly to (0, 0, 250) over 2 seconds.
        float curDistance = PlayerShoot.instance.transform.position.z - preDistance;
        Vector3 localEndPos = m_model.transform.localPosition;
        m_model.transform.localPosition = new Vector3(localEndPos.x, localEndPos.y + 50f, curDistance);
        iTween.MoveTo(m_model, iTween.Hash("position", new Vector3(0, 0, curDistance), "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear));

        // Reopens the collect box so that the dropped motor can be collected again.
        m_collectBox.SetActive(true);
    }

    public override void OnAnimateDrive()
    {
        _animation.OnDrive();
    }

    public override void OnAnimateStart()
    {
        bumpBox.SetActive(true);

        foreach (GameObject go in tailGas)
        {
            go.SetActive(true);

        }
        _animation.OnStart();
        _motorAudio.Play();
    }

    /// <summary>
    /// Same teardown as OnAnimateDie, but it plays the end clip instead of the death clip.
    /// </summary>
    public override void OnAnimateEnd()
    {
        bumpBox.SetActive(false);

        foreach (GameObject go in tailGas)
        {
            go.SetActive(false);

        }
        _animation.OnEnd();
        _motorAudio.Stop();
    }

    public override void OnAnimateHit()
    {
        _animation.OnHit();
    }

    public override void OnAnimateDie()
    {
        bumpBox.SetActive(false);

        foreach (GameObject go in tailGas)
        {
            go.SetActive(false);

        }
        _animation.OnDie();
        _motorAudio.Stop();
    }

    /// <summary>
    /// LoadFS and ReleaseFS only forward to the weapon's InitFS and DeinitFS.
    /// </summary>
    public void LoadFS()
    {
        weapon.InitFS();
    }

    public void ReleaseFS()
    {
        weapon.DeinitFS();
    }
}
