/*
 * Reads a floating touch stick and a fire button for the shooter screen. A touch that begins in
 * the lower-left region claims the stick through s_fingerid and re-centres the stick there. Every
 * frame after that, the finger's offset from the start point becomes s_axisChg, the change of the
 * scaled axis since the last frame. Lifting or losing the finger resets the sprites, the front
 * sight and s_axisChg. The fire button forwards each press and each release to delegates
 * registered by name through SetDelegate, and the static helpers act on whichever copy woke last.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/GS Module Input")]
public class GSModuleInput : MonoBehaviour
{
	public delegate void InputDelegate();
	
	public static GSModuleInput instance;

	public UISprite  m_stickSprite;
	public Transform m_stickTransform;

	public GameObject m_buttonFire;
	public GameObject m_frontSightParent;

	[System.Obsolete("This kind of weapon has been canceled")]
	public GameObject m_buttonProjectile;

	[System.Obsolete("Weapon will not be changed any more")]
	public GameObject m_switchWeapon;
	[System.Obsolete("Weapon will not be changed any more")]
	private UISprite d_spriteWeapon;
	[System.Obsolete("Weapon will not be changed any more")]
	private UIButton d_buttonWeapon;

	private Dictionary<string, InputDelegate> d_delegateDic = new Dictionary<string, InputDelegate>();
	public bool d_firePress = false;

			 static Vector3 s_axisMov		= Vector3.zero;
			 static Vector3 s_axisChg		= Vector3.zero;
			 static   int   s_fingerid		= -1;
	public static Vector3	axisChg			{get{return s_axisChg;} set{s_axisChg=value;}}
	/// <summary>
	/// A finger id of -1 means no finger owns the stick.
	/// </summary>
	public static bool 		axisPressed 	{get{return s_fingerid!=-1;}}

	private static Vector3 stickSpriteVector3;
	private static Vector3 frontSightParentVector3;
	private Vector2 mRockerRange;
	private Vector3 mRockerCenter;
	private Vector2 mAimRange;
	private Vector3 mAimCenter;
	
	public float MoveRange = 0.4f;
	private float mRockerRangeMax = 0.4f;
	
	private GameObject rCenterObj;
	private GameObject rockerObj;
	private Vector3 input;
	private Vector3 distance;
	private float duration;
	
	private float rateX;
	private float rateYup;
	private float rateYdown;
	private float rate;
	
	
	public UIInput m_yUp;
	public UIInput m_yDown;
	public UIInput m_decay;
	public UILabel m_rate;

    /// <summary>
    /// Scales the stick sensitivity by the user's rate, e.g. rate 1 gives a range of 0.15 and rateX
    /// = 0.08/0.15 ≈ 0.53; the Y rates and decay are read from the UI inputs, so they must hold
    /// numbers with a dot as the decimal mark (whatever the device's locale) or float.Parse throws.
    /// </summary>
    public void SetRate(float rate)
    {
        mRockerRangeMax = 0.15f / rate;
        rateYup = float.Parse(m_yUp.value, System.Globalization.CultureInfo.InvariantCulture);
        rateYdown = float.Parse(m_yDown.value, System.Globalization.CultureInfo.InvariantCulture);
        this.rate = float.Parse(m_decay.value, System.Globalization.CultureInfo.InvariantCulture);
        rateX = 0.08f / mRockerRangeMax;
        rateYup /= mRockerRangeMax;
        rateYdown /= mRockerRangeMax;
    }

	void Awake ()
	{
		instance = this;
	}
	
	void Start ()
	{
		UIEventListener.Get(m_buttonFire).onPress = OnButtonFire;
		// The statics persist across scene loads, so they are reset here.
		s_fingerid = -1; s_axisMov = Vector3.zero; s_axisChg = Vector3.zero;
		
		// These rest positions are restored whenever the finger is released.
		frontSightParentVector3 = m_frontSightParent.transform.position;
		
		
		rCenterObj = GenericHelper.FindChildByName(gameObject, "Sprite - rCenter", true);
		rockerObj = GenericHelper.FindChildByName(gameObject, "Sprite - rocker", true);
		
		stickSpriteVector3 = rCenterObj.transform.position;
		
		// The defaults are written before SetRate runs, because SetRate parses these fields.
		m_yUp.value = "0.2";
		m_yDown.value = "0.3";
		m_decay.value = "0.6";
        
        SetRate(GameDataMng.UserSetting.GetXRateReal());
	}
	void Update ()
	{
		// While a message is shown, input is not read at all, so a held stick keeps its state
		// until the message closes.
		if (GameRuntimeData.currentHaveMessage)
            return;



        if (s_fingerid == -1) 
        {
            for (int i = 0; i < Input.touchCount; i++) 
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began) 
                {
                    // Only a touch that starts in the left 30% of the width and the lower 70% of
                    // the height can claim the stick, and only the first such touch in a frame.
                    if (touch.position.x < Screen.width * 0.3f && (touch.position.y < Screen.height * 0.7f)) 
                    {					
                        input = UICamera.currentCamera.ScreenToWorldPoint(touch.position);
                        input.z = stickSpriteVector3.z;
                        mRockerCenter = input;
                        rCenterObj.transform.position = mRockerCenter;

                        // Zeroing the axis here makes the first SetPosition report the whole
                        // initial axis as its change.
                        s_axisMov = Vector2.zero;
                        s_axisChg = Vector2.zero;
                        s_fingerid = touch.fingerId;
                        break;
                    }
                }
            }
        }
        else 
        {
            bool finded = false;
            for (int i = 0; i < Input.touchCount; i++) 
            {
                Touch touch = Input.GetTouch(i);
                if (touch.fingerId == s_fingerid)
                {
                    if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) 
                    {
                        input = UICamera.currentCamera.ScreenToWorldPoint(touch.position);
                        input.z = mRockerCenter.z;
                        // The axis is measured from the original touch point, not from the dragged
                        // centre sprite.
                        distance = input - mRockerCenter;
                        SetPosition(distance);
                        distance = input - rCenterObj.transform.position;

                        // The centre sprite trails the finger by at most MoveRange: with MoveRange
                        // 0.4 and the finger 0.5 away, the sprite moves 0.1 along the line toward
                        // the finger.
                        if (distance.magnitude > MoveRange)
                        {
                            rCenterObj.transform.position = input - distance * (MoveRange / distance.magnitude);
                        }
                        rockerObj.transform.position = input;
                    }
                    else 
                    {
                        rCenterObj.transform.position = stickSpriteVector3;
                        rockerObj.transform.position = stickSpriteVector3;
                        m_frontSightParent.transform.position = frontSightParentVector3;
                        s_axisChg = Vector3.zero;
                        s_fingerid = -1;
                    }

                    finded = true;
                }
            }
            // A finger that disappears without an Ended or Canceled phase releases the stick in
            // the same way.
            if (!finded) 
            {
                rCenterObj.transform.position = stickSpriteVector3;
                rockerObj.transform.position = stickSpriteVector3;
                m_frontSightParent.transform.position = frontSightParentVector3;
                s_axisChg = Vector3.zero;
                s_fingerid = -1;
            }
        }
	}

    /// <summary>
    /// Per axis, the change restarts at distance * deltaTime when the direction flips or was zero,
    /// otherwise it accumulates, and it is halved on every call.
    /// </summary>
    private void SetPosition2(Vector3 distance)
    {
        rockerObj.transform.position = distance + mRockerCenter;
        if (distance.x * s_axisMov.x <= 0)
        {
            s_axisChg.x = distance.x * Time.deltaTime;
        }
        else {
            s_axisChg.x += distance.x * Time.deltaTime;

        }
        if (distance.y * s_axisMov.y <= 0)
        {
            s_axisChg.y = distance.y * Time.deltaTime;
        }
        else {
            s_axisChg.y += distance.y * Time.deltaTime;
        }
        s_axisChg.x /= 2;
        s_axisChg.y /= 2;
        s_axisMov = distance;
    }

    /// <summary>
    /// The rates are re-read on every call, so changes to the input fields and to the user's rate
    /// apply at once. Example with rate 1: an offset of (0.03, -0.03) gives an axis of (0.016,
    /// -0.06). The offset's length, 0.042, is below 0.05, a third of the 0.15 range, so starting
    /// from a zeroed axis the change becomes (0.0096, -0.036) with decay 0.6.
    /// </summary>
    private void SetPosition(Vector3 distance)
	{
        SetRate(GameDataMng.UserSetting.GetXRateReal());
		Vector3 axisMov = Vector3.zero;
		axisMov.x = distance.x*rateX;
		if (distance.y >= 0)
		{
			axisMov.y = distance.y*rateYup;
		}
		else
		{
			axisMov.y = distance.y*rateYdown;
		}
		s_axisChg = axisMov - s_axisMov;
		s_axisMov = axisMov;
		if (distance.magnitude < mRockerRangeMax * 0.333f)
		{
			s_axisChg *= rate;
		}
	}
	
	/// <summary>
	/// Acts only while the game is Running. d_firePress turns repeated events into one StartFire
	/// per press and one StopFire per release. Both names must be registered with SetDelegate
	/// first, because the dictionary indexer throws on a missing key.
	/// </summary>
	private void OnButtonFire(GameObject go, bool state)
	{
		if (ShootManager.instance.gameStatus != ShootStatus.Running) return;
		
		if (state && !d_firePress)
		{
			d_firePress = state;
			InputDelegate fireDelegate = d_delegateDic["StartFire"];
			if (fireDelegate != null)
            {
                fireDelegate();
            }
			return;
		}
		
		if (!state && d_firePress)
		{
			d_firePress = state;
			InputDelegate stopFireDelegate = d_delegateDic["StopFire"];
			if (stopFireDelegate != null)
			{
				stopFireDelegate();
			}
			return;
		}
	}
	
	
	/// <summary>
	/// DontRequireReceiver means no error is raised if nothing on the player handles the message.
	/// </summary>
	void OnButtonProjectile(GameObject go)
	{

		if (ShootManager.instance.gameStatus != ShootStatus.Running) return;
		ShootManager.instance.playerGameObject.SendMessage("LaunchProjectile", SendMessageOptions.DontRequireReceiver);
	}
	
	
	void OnSwitchWeapon(GameObject go)
	{
		if (ShootManager.instance.gameStatus != ShootStatus.Running) return;
		
		ShootManager.instance.playerGameObject.SendMessage("SwitchWeapon", SendMessageOptions.DontRequireReceiver);
	}
	
	static public void SlotDelegate(string picture)
	{
	}
	
	/// <summary>
	/// These helpers look up the Bullet child under the fire button on each call, and they need
	/// instance to have been set by Awake.
	/// </summary>
	static public void ShowBulletSlot()
	{
        GameObject bullet = GenericHelper.FindChildByName(instance.m_buttonFire, "Bullet", true);
        bullet.SetActive(true);
	}
	
	static public void HideBulletSlot()
	{
        GameObject bullet = GenericHelper.FindChildByName(instance.m_buttonFire, "Bullet", true);
        bullet.SetActive(false);
	}

	/// <summary>
	/// Calls made before any Awake are dropped, and a later call with the same name replaces the
	/// earlier delegate.
	/// </summary>
	static public void SetDelegate(string name, InputDelegate del)
	{
		if (instance){
			instance.d_delegateDic[name] = del;
		}
	}
	static public void DisplayButtonProjectile(bool flag)
	{
		if (instance){
			instance.m_buttonProjectile.SetActive(flag);
		}
	}

    /// <summary>
    /// fillAmount applies to a filled NGUI sprite, so value is expected to be in the range 0 to 1.
    /// </summary>
    static public void SetBullet(float value)
    {
        GameObject go = GenericHelper.FindChildByName(instance.m_buttonFire, "Bullet", true);
        go.GetComponent<UISprite>().fillAmount = value;
    }

    /// <summary>
    /// The guide helpers pass the same transform as both targets of PlayerGuideMain.InitData.
    /// </summary>
    static public void SetGuideShoot()
    {
        PlayerGuideMain.share.InitData(instance.m_buttonFire.transform, 
            instance.m_buttonFire.transform, GuideManager.GuideType.FirstBattleFight);
    }

    static public void SetGuideMove()
    {
        Transform bg = instance.m_stickSprite.transform;
        PlayerGuideMain.share.InitData(bg, bg, GuideManager.GuideType.FirstBattleControlMove);
    }

    static public void SetGuideShootBullet()
    {
        GameObject go = GenericHelper.FindChildByName(instance.m_buttonFire, "Bullet", true);
        PlayerGuideMain.share.InitData(go.transform, 
            go.transform, GuideManager.GuideType.FirstBattleAmmo, null, true);
    }
}
