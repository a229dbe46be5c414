/*
 * Turns touches on the left half of the screen into a virtual joystick and wires on-screen buttons
 * to player actions. The joystick state lives in static fields, so other code reads it through the
 * static properties without holding a reference to this component. Update claims the first
 * left-half touch, then tracks that finger's position in units of 0.3125 of the screen width, and
 * publishes the per-frame movement as axisChg. When the gyroscope setting is on and supported,
 * touch steering is skipped entirely. Button callbacks only act while ShootManager reports a
 * running game, and they forward actions to the player object through SendMessage.
 */
using UnityEngine;

[AddComponentMenu("Manager/Game Input bak")]
public class GameInput_bak : MonoBehaviour {

	public UISprite m_stickSprite;
	public Transform m_stickTransform;
    public GameObject m_buttonFire;
	public GameObject m_buttonShield;
	public GameObject m_buttonGrenade;
    public GameObject m_buttonChangeWeapon;
	public UICooldownButton m_buttonJeep;
	public UICooldownButton m_buttonMotor;
	
    /// <summary>
    /// Id of the finger driving the stick, or -1 when no finger owns it.
    /// </summary>
    private static int s_fingerid = -1;

    /// <summary>
    /// Last stick position in axis units, used as the base for the next delta.
    /// </summary>
    private static Vector3 s_axisMov = Vector3.zero;
    /// <summary>
    /// Change in stick position since the previous tracked frame; external code may overwrite it
    /// through the setter.
    /// </summary>
    private static Vector3 s_axisChg = Vector3.zero;
    public static Vector3 axisChg
    {
        get { return s_axisChg; }
        set { s_axisChg = value; }
    }
    public static bool axisPressed
    {
        get { return s_fingerid != -1; }
    }
    private static bool s_firePressed = false;
    public static bool firePressed
    {
        get { return s_firePressed; }
        set { s_firePressed = value; }
    }
	
	bool d_gyroBool;
	
	void Start () {
        UIEventListener.Get(m_buttonFire).onPress = OnBtnFire;
		UIEventListener.Get(m_buttonShield).onClick = OnBtnShield;
		UIEventListener.Get(m_buttonGrenade).onClick = OnBtnGrenade;
        UIEventListener.Get(m_buttonChangeWeapon).onClick = OnBtnChangeWeapon;
		m_buttonJeep.onClick = OnBtnJeep;
		m_buttonMotor.onClick = OnBtnMotor;
		
        // The statics outlive this component, so they are reset here to drop any stick or fire
        // state left from a previous scene.
        s_fingerid = -1;
        s_axisMov = Vector3.zero;
        s_axisChg = Vector3.zero;
        s_firePressed = false;
		
		// Gyro steering is used only if the player enabled it and the device has a gyroscope.
		d_gyroBool = GameSettings.toggleGyro && SystemInfo.supportsGyroscope;
		if(d_gyroBool){
			Input.gyro.enabled = true;
		}
	}

    void Update()
    {
		// In gyro mode the joystick is never updated, so axisChg keeps its last value, which is
		// zero after Start.
		if(d_gyroBool){
			return;
		}
        //step1 遍历触碰坐标判断FingerId的存在
        int fingerIndex = -1;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch finger = Input.GetTouch(i);

            Vector3 touchPos = finger.position;
            float posRate = touchPos.x / Screen.width;

            // One axis unit is 0.3125 of the screen width; on a 1280-wide screen that is 400 px,
            // so a touch at (200, 400) maps to (0.5, 1).
            float axisUnit = Screen.width * 0.3125f;

            //若为当前遥杆第一次有触碰点
            if (s_fingerid == -1 && posRate < 0.5f)
            {
                // A new claim starts with zero delta, so the jump to the touch point is not
                // reported as movement.
                s_axisChg = Vector3.zero;
                s_axisMov = new Vector3(touchPos.x / axisUnit, touchPos.y / axisUnit, 0);

                m_stickTransform.position = UICamera.currentCamera.ScreenToWorldPoint(touchPos);
                m_stickSprite.enabled = true;
                s_fingerid = finger.fingerId;
            }

            //若fingerId存在则记录其索引
            if (s_fingerid == finger.fingerId)
            {
                fingerIndex = i;
            }
        }

        //step2  若fingerIndex存在
        if (fingerIndex != -1)
        {
            Touch touchFinger = Input.GetTouch(fingerIndex);

            // A Began touch was already set as the base in step 1, so deltas start from the next
            // phase.
            if (touchFinger.phase != TouchPhase.Began)
            {
                Vector3 touchPos = touchFinger.position;
                float posRate = touchPos.x / Screen.width;

                float axisUnit = Screen.width * 0.3125f;

                // While the finger is over the right half the stick freezes, but the finger keeps
                // ownership.
                if (posRate < 0.5f)
                {
                    Vector3 touchAxis = new Vector3(touchPos.x / axisUnit, touchPos.y / axisUnit, 0);
                    // For example, moving from (0.5, 1) to (0.6, 1) gives axisChg (0.1, 0, 0) for
                    // that frame.
                    s_axisChg = touchAxis - s_axisMov;
                    s_axisMov = touchAxis;
                    m_stickTransform.position = UICamera.currentCamera.ScreenToWorldPoint(touchPos);
                }
            }
            // Releasing or cancelling frees the stick for a new left-half touch on a later frame.
            if (touchFinger.phase == TouchPhase.Ended || touchFinger.phase == TouchPhase.Canceled)
            {
                s_axisMov = Vector2.zero;
                s_axisChg = Vector2.zero;
                m_stickSprite.enabled = false;
                s_fingerid = -1;
            }
        }
    }


    void OnBtnFire(GameObject go, bool state)
    {
        // Fire stays pressed for as long as the button is held, because onPress passes both press
        // and release.
        firePressed = state;
    }
	
	void OnBtnShield(GameObject go)
	{
		if (ShootManager.instance.gameStatus == ShootStatus.Running)
		{
			ShootManager.instance.playerGameObject.SendMessage("EquipShield", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnBtnGrenade(GameObject go)
	{
		if (ShootManager.instance.gameStatus == ShootStatus.Running)
		{
			ShootManager.instance.playerGameObject.SendMessage("ThrowGrenade", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnBtnChangeWeapon(GameObject go)
	{
		if (ShootManager.instance.gameStatus == ShootStatus.Running)
		{
			ShootManager.instance.playerGameObject.SendMessage("ChangeWeapon", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnBtnJeep(GameObject go)
	{
		if (ShootManager.instance.gameStatus == ShootStatus.Running)
		{	
			// The flag is cleared first; SendMessage runs synchronously, so the check below sees
			// any value set during GetOnJeep.
			PlayerManager.instance.didUseJeep = 0;
			ShootManager.instance.playerGameObject.SendMessage("GetOnJeep", SendMessageOptions.DontRequireReceiver);
			
			// update cooldown effect only if player use jeep
			if (PlayerManager.instance.didUseJeep == 1)
			{
				// The cooldown starts only when the flag reads 1, so a refused attempt does not
				// cost a cooldown.
				m_buttonJeep.DidClicked();
			}
		}
	}
	
	void OnBtnMotor(GameObject go)
	{
		if (ShootManager.instance.gameStatus == ShootStatus.Running)
		{	
			// Same reset-then-check pattern as the jeep button, using the motor flag.
			PlayerManager.instance.didUseMotor = 0;
			ShootManager.instance.playerGameObject.SendMessage("GetOnMotor", SendMessageOptions.DontRequireReceiver);
			
			// update cooldown effect only if player use motor
			if (PlayerManager.instance.didUseMotor == 1)
			{
				m_buttonMotor.DidClicked();
			}
		}		
	}
}
