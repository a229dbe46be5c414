/*
 * Base weapon: holds weapon data, off-hand and component links, the front-sight UI instance and
 * two audio sources. Start runs once per instance, adds a looping out-of-ammo source, captures
 * base volumes and applies the user volume. Subclasses call AimedFS after each hit test and
 * InheritOnEnable from OnEnable and OnDisable, so the sight and off-hand follow this weapon's
 * active state. The virtual fire methods only log.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
	public WeaponInfo weaponData { get; set; }

	public GameObject frontSight;

	private FrontSight d_fsScript;

	public Weapon offHandWeapon { set; get; }
	public bool isOffHand { set; get; }

	public bool isBothShoot { set; get; }

	public Transform componentTF;

	public Weapon componentWeapon { set; get; }
	public bool isComponent { set; get; }

	public VoidDelegate fireAnimate { set; get; }

	/// <summary>
	/// Must run before AimedFS has any effect; it creates the sight under the score module's
	/// parent.
	/// </summary>
	public void InitFS()
	{
		if(null != frontSight)
		{
			GameObject go = NGUITools.AddChild(GSModuleScore.instance.frontSightParent, frontSight);
			d_fsScript = go.GetComponent<FrontSight>();
		}
	}

	public void DeinitFS()
	{
		if(null != frontSight && null != d_fsScript)
		{
			GameObject.Destroy(d_fsScript.gameObject);
		}
	}

	/// <summary>
	/// Aiming turns on the aimed sprite and starts the scale tween. While the tween runs, the aimed
	/// sprite stays on even if aim is lost, until InshowDelay resets the tween.
	/// </summary>
	protected void AimedFS(bool aimed)
	{
		if(null != d_fsScript)
		{
			d_fsScript.frontSightGet.enabled = aimed;
			d_fsScript.frontSightNormal.enabled = !aimed;
			
			if(aimed)
			{
				d_fsScript.frontSightGetScale.enabled = true;
				d_fsScript.frontSightGetScale.SetOnFinished(InshowDelay);
			}
			
			if(d_fsScript.frontSightGetScale.enabled)
			{
				d_fsScript.frontSightGet.enabled = true;
				d_fsScript.frontSightNormal.enabled = false;
			}
		}
	}

	void InshowDelay()
	{
		d_fsScript.frontSightGetScale.ResetToBeginning();
		d_fsScript.frontSightGetScale.enabled = false;
	}

	protected void InheritOnEnable(bool show)
	{
		if(null != d_fsScript)
		{
			d_fsScript.gameObject.SetActive(show);
		}

		if(null != offHandWeapon)
		{
			offHandWeapon.gameObject.SetActive(show);
		}
	}

	protected bool d_started;

	protected bool d_fireSwitch;

	protected AudioSource _audio;
	protected AudioSource audioJam;

	/// <summary>
	/// Base volumes captured once, so each scaling starts from them.
	/// </summary>
	protected float audioVolume;
	protected float jamVolume;

	protected virtual void Start()
	{
		// A second call returns here, so only one jam source is ever added.
		if(d_started) return;
		
		d_started = true;

		audioJam = gameObject.AddComponent<AudioSource>();
		audioJam.playOnAwake = false;
		audioJam.loop = true;
		audioJam.clip = Resources.Load("Audios/no_bullets") as AudioClip;

		jamVolume = audioJam.volume; 
		
		_audio = GetComponent<AudioSource>();
		if(null != _audio)
		{
			audioVolume = _audio.volume; 
		}

		SetAudioVolume(GameDataMng.UserSetting.AudioVolume);
	}

	/// <summary>
	/// Volume is clamped to [0,1] and passed on to the off-hand; jamVolume 0.8 at setting 0.5 gives
	/// 0.4.
	/// </summary>
	public virtual void SetAudioVolume(float volume)
	{
		if(null != _audio) _audio.volume = audioVolume * Mathf.Clamp(volume, 0.0f, 1.0f);

		if(null != audioJam) audioJam.volume = jamVolume * Mathf.Clamp(volume, 0.0f, 1.0f);

		if(null != offHandWeapon)
		{
			offHandWeapon.SetAudioVolume(volume);
		}
	}
	
	/// <summary>
	/// The sight instance and off-hand object belong to this weapon and are destroyed with it.
	/// </summary>
	void OnDestroy()
	{
		if(null != frontSight && null != d_fsScript)
		{
			GameObject.Destroy(d_fsScript.gameObject);
		}
		
		if(null != offHandWeapon)
		{
			GameObject.Destroy(offHandWeapon.gameObject);
		}
	}

	public virtual void OnStartFire()
	{
		Debug.Log("Weapon OnStartFire " + weaponData.GetBaseData().name);
	}

	public virtual void OnStopFire()
	{
		Debug.Log("Weapon OnStopFire " + weaponData.GetBaseData().name);
	}
	
	public virtual void OnFire(Vector3 target)
	{
		Debug.Log("Weapon OnFire " + weaponData.GetBaseData().name);
	}

	public virtual void OnComponentFire()
	{
		Debug.Log("Weapon OnComponentFire " + weaponData.GetBaseData().name);
	}

	public delegate void VoidDelegate();
}
