/*
 * A twin-barrel hitscan gun that spends no ammo. While the trigger is held it fires at most once
 * every 1/rate seconds. Each shot sends bulletPerShell rounds from each of spawnPoint and
 * spawnPointOff. Each round is a visual virtual bullet plus an instant raycast that damages any
 * Health it hits and sets how far the bullet travels. Sound uses its own weaponAudio with separate
 * volume scaling.
 */
using UnityEngine;

[AddComponentMenu("Weapon/Vehicle Gun")]
public class VehicleGun : Weapon
{

	public GameObject bulletPrefab;
	public Transform spawnPoint;
	public Transform spawnPointOff;

	public GameObject muzzleFlashFront;
	public GameObject muzzleFlashFrontOff;

	public AudioSource weaponAudio;

	public LayerMask hitLayers;

	public bool audioStopInstantly;

	/// <summary>
	/// Inspector volume read at Start; scaling always starts from it, so repeated volume changes
	/// don't compound.
	/// </summary>
	private float weaponVolume;
	private float d_lastFireTime = -1f;
	private float d_flashTime = 0.15f;

	protected override void Start()
	{
		base.Start();

		d_started = true;

		muzzleFlashFront.SetActive(false);
		muzzleFlashFrontOff.SetActive(false);

		if(null != weaponAudio)
		{
			weaponVolume = weaponAudio.volume;
		}
	}

	/// <summary>
	/// Replaces the base scaling: only weaponAudio changes; the base sources and off-hand are left
	/// alone. A volume of 1.5 clamps to 1.
	/// </summary>
	public override void SetAudioVolume(float volume)
	{
		if(null != weaponAudio) weaponAudio.volume = weaponVolume * Mathf.Clamp(volume, 0.0f, 1.0f);
	}

	void OnEnable()
	{
		InheritOnEnable(true);

		if(d_started)
		{
			d_fireSwitch = false;
			muzzleFlashFront.SetActive(false);
			muzzleFlashFrontOff.SetActive(false);
			if(null != weaponAudio)
			{
				weaponAudio.Stop();
			}
		}
	}

	void OnDisable()
	{
		InheritOnEnable(false);
	}

	void Update()
	{
		if(Time.time > d_lastFireTime + d_flashTime)
		{
			muzzleFlashFront.SetActive(false);
			muzzleFlashFrontOff.SetActive(false);
		}

		if(GSModuleScore.instance == null) return;

		if(weaponData == null) return;

		Vector3 target;
		bool bAimed;
		bool bTarget = GSModuleScore.instance.HitDetermine(weaponData.GetBaseData().range, out target, out bAimed);

		if(!bTarget) return;

		AimedFS(bAimed);

		if(!d_fireSwitch) return;

		if(Time.time > d_lastFireTime + 1/weaponData.GetRate())
		{
			OnFire(target);
		}
	}

	public override void OnFire(Vector3 target)
	{
		// Each pass fires one round per barrel; bulletPerShell 3 gives six bullets and six
		// raycasts.
		for (int i = 0; i < weaponData.GetBaseData().bulletPerShell; i++)
		{
		    Quaternion lookRot;

		    Quaternion offset;

		    GameObject bullet;
		    SpawnerVirtualBullet bulletSp;

		    lookRot = Quaternion.FromToRotation(Vector3.forward, target - spawnPoint.position);

		    offset = Quaternion.Euler(Random.Range(-weaponData.GetBaseData().coneAngle, weaponData.GetBaseData().coneAngle), 
		                              Random.Range(-weaponData.GetBaseData().coneAngle, weaponData.GetBaseData().coneAngle),
		                              0);

		    lookRot *= offset;
		    
		    bullet = Spawner.Spawn(bulletPrefab, spawnPoint.position, lookRot);

		    bulletSp = bullet.GetComponent<SpawnerVirtualBullet>();

		    bulletSp.Config(weaponData);

			RaycastHit hit;
			
			// The ray uses the same spread rotation as the bullet, so damage lands where the
			// bullet visibly goes.
			Vector3 forward = lookRot * Vector3.forward;
			
			Physics.Raycast(spawnPoint.position, forward, out hit, weaponData.GetBaseData().range, hitLayers.value);
			
			if(null != hit.transform)
			{
				Health health = hit.transform.GetComponent<Health>();
				
				if(null != health)
				{
					// Hit direction passed is the reversed barrel forward, not the spread ray
					// direction.
					health.OnDamage(weaponData.GetDamage(),
					                -spawnPoint.forward,
					                hit.point);
				}

				// The bullet stops at the impact distance; with no hit within range it is given
				// 1000.
				bulletSp.dist = hit.distance;
			}
			else
			{
				bulletSp.dist = 1000.0f;
			}

			// The second barrel aims from its own position with its own independent spread.
			lookRot = Quaternion.FromToRotation(Vector3.forward, target - spawnPointOff.position);
			
			offset = Quaternion.Euler(Random.Range(-weaponData.GetBaseData().coneAngle, weaponData.GetBaseData().coneAngle), 
			                          Random.Range(-weaponData.GetBaseData().coneAngle, weaponData.GetBaseData().coneAngle),
			                          0);
			
			lookRot *= offset;
			
			bullet = Spawner.Spawn(bulletPrefab, spawnPointOff.position, lookRot);
			
			bulletSp = bullet.GetComponent<SpawnerVirtualBullet>();
			
			bulletSp.Config(weaponData);

			RaycastHit hitOff;
			
			Vector3 forwardOff = lookRot * Vector3.forward;
			
			Physics.Raycast(spawnPointOff.position, forwardOff, out hitOff, weaponData.GetBaseData().range, hitLayers.value);
			
			if(null != hitOff.transform)
			{
				Health health = hitOff.transform.GetComponent<Health>();
				
				if(null != health)
				{
					health.OnDamage(weaponData.GetDamage(),
					                -spawnPointOff.forward,
					                hitOff.point);
				}
				
				bulletSp.dist = hitOff.distance;
			}
			else
			{
				bulletSp.dist = 1000.0f;
			}
		}

	    d_lastFireTime = Time.time;

	    muzzleFlashFront.SetActive(true);
		muzzleFlashFrontOff.SetActive(true);

	    if(null != weaponAudio)
	    {
	        weaponAudio.Play();
	    }

		if(null != fireAnimate)
		{
			fireAnimate();
		}
	}

	public override void OnStartFire()
	{
		if(0 == Time.timeScale) return;

		d_fireSwitch = true;
	}

	public override void OnStopFire()
	{
		d_fireSwitch = false;

		// Without audioStopInstantly the last shot's sound plays out to its end.
		if(null != weaponAudio)
		{
			if(audioStopInstantly)
			{
				weaponAudio.Stop();
			}
		}
	}

	public void HideFS()
	{
	}
}
