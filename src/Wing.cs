/*
 * A flying vehicle pickup that works like Motor but uses a laser gun and toggles jet objects; it
 * has no bump box or engine sound. Awake sets up the weapon, and Start scales the model and then
 * runs InitDrop and InitVehicle in that order. Collecting sends "OnWing" to the collector, and a
 * vehicle-box hit that is not during a charge hands the wing to the player under the map.
 * DropVehicle lowers the model back in at the distance covered.
 */
using UnityEngine;

[AddComponentMenu("Drop/Wing")]
public class Wing : Vehicle
{
    public Weapon weapon { get; set; }

    private VehicleAnimation _animation;

    public GameObject[] jets;
    public ParticleSystem fx_zhishi;

    /// <summary>
    /// Player z at boarding; DropVehicle subtracts it to place the returning model.
    /// </summary>
    private float preDistance;

    // Use this for initialization
    void Awake()
    {
        calculateBezier = true;
        weapon = GetComponent<WingLaserGun>();
        // Configured in Awake as a standalone weapon with no off-hand or component weapon, before
        // any Start runs.
        weapon.weaponData = WeaponInfo.Create(200);
        weapon.offHandWeapon = null;
        weapon.isOffHand = false;
        weapon.componentWeapon = null;
        weapon.isComponent = false;
        vehicleName = "Wing";
    }

    void Start()
    {
        _animation = m_model.GetComponent<VehicleAnimation>();

        // Every role gets the same 1.2 scale.
        if (GameDataMng.UserInfo.RoleSelected == 0)
        {
            m_model.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else if (GameDataMng.UserInfo.RoleSelected == 1)
        {
            m_model.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            m_model.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }

        InitDrop();
        InitVehicle();
    }

    protected override void CustomCollect(GameObject go)
    {
        go.SendMessage("OnWing", this, SendMessageOptions.DontRequireReceiver);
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
        transform.parent = MapManager.Share.transform;
    }

    public override void DropVehicle()
    {
        if (m_model != null)
        {
            m_model.SetActive(true);

        }
        // Example: boarding at z 40 and dropping at z 190 gives 150, so the model drops from 50
        // above to local (0, 0, 150) over 2 seconds.
        float curDistance = PlayerShoot.instance.transform.position.z - preDistance;
        Vector3 localEndPos = m_model.transform.localPosition;
        m_model.transform.localPosition = new Vector3(localEndPos.x, localEndPos.y + 50f, curDistance);
        iTween.MoveTo(m_model, iTween.Hash("position", new Vector3(0, 0, curDistance), "time", 2f, "islocal", true, "easetype", iTween.EaseType.linear));

        // Reopens the collect box so that the wing can be picked up again.
        m_collectBox.SetActive(true);
    }

    public override void OnAnimateDrive()
    {
        _animation.OnDrive();
    }

    /// <summary>
    /// Jets switch on with the start clip, and OnAnimateEnd and OnAnimateDie switch them off.
    /// </summary>
    public override void OnAnimateStart()
    {
        foreach (GameObject go in jets)
        {
            go.SetActive(true);
        }
        _animation.OnStart();
    }

    public override void OnAnimateEnd()
    {
        foreach (GameObject go in jets)
        {
            go.SetActive(false);
        }
        _animation.OnEnd();
    }

    public override void OnAnimateHit()
    {
        _animation.OnHit();
    }

    public override void OnAnimateDie()
    {
        foreach (GameObject go in jets)
        {
            go.SetActive(false);
        }
        _animation.OnDie();
    }

    public void LoadFS()
    {
        weapon.InitFS();
    }

    public void ReleaseFS()
    {
        weapon.DeinitFS();
    }
}
