/*
 * Keeps a count of shield charges and one timed shield: EquipShield spends a charge, creates the
 * shield under the slot if none exists and restarts the timer, and Update destroys it
 * m_shieldTimeout seconds later.
 */
using UnityEngine;

[AddComponentMenu("Manager/Player Manager")]
public class PlayerManager : MonoBehaviour
{
	public int didUseJeep{get;set;}
	int d_didUseMotor = 1;
	public int didUseMotor
	{
		get { return d_didUseMotor; }
		set { d_didUseMotor = value; }
	}

	public GameObject m_prefabShield;
	public float m_shieldTimeout = 18.0f; // shield equiped

	private GameObject d_shield;
	private float d_shieldEquipedTime = -10.0f;

	private int d_numberOfShield = 10; 		// number shield free with user.

	private bool d_usingShield = false;

	public bool usingShield{
		get { return d_usingShield;}
		set { d_usingShield = value; }
	}
	
	public int numberOfShield{
		get { return d_numberOfShield; }
		// Negative counts are stored as 0.
		set { d_numberOfShield = Mathf.Max(value, 0); }
	}

	public static PlayerManager instance{get;set;}	

	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		if(d_usingShield)
		{
			if(Time.time>d_shieldEquipedTime + m_shieldTimeout)
			{
				d_usingShield=false;
				Destroy(d_shield);
			}
		}
	}

	public void EquipShield (Transform slot)
	{
		if(d_numberOfShield>0)
		{
			// Equipping while a shield exists reuses it and only restarts the timer, still costing
			// a charge.
			if(d_shield == null)
			{
				d_shield = Instantiate(m_prefabShield, slot.position, slot.rotation) as GameObject;
				d_shield.transform.parent = slot;
			}
			--d_numberOfShield;
			d_usingShield = true;
			d_shieldEquipedTime = Time.time;
		}
	}

	public void DischargeShield ()
	{
		// Ends the shield at once and gives no charge back.
		if(d_shield != null)
			Destroy(d_shield);

		d_usingShield = false;
	}
}
