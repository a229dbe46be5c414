/*
 * Fires physical projectiles at the hit-test point while the trigger is held, at most one every
 * 1/rate seconds. Each shot gets random spread inside the cone angle and is configured with the
 * weapon data. Each shot spends one unit of the shared ammo count, and at zero the arsenal
 * switches weapon. The muzzle flash turns on per shot and Update hides it after flashTime.
 */
using UnityEngine;

[AddComponentMenu("Weapon/Projectile Launcher")]
public class ProjectileLauncher : Weapon
{
	public GameObject bulletPrefab;
	public Transform spawnPoint;
	public GameObject muzzleFlashFront;
	
	public float flashTime = 0.15f;
	
	private float d_lastFireTime = -1f;
	
	protected override void Start()
	{
		base.Start();
		
		d_started = true;
		
		muzzleFlashFront.SetActive(false);
	}
	
	void OnEnable()
	{
		InheritOnEnable(true);
		
		if(d_started)
		{
			d_fireSwitch = false;
			muzzleFlashFront.SetActive(false);
			if(null != _audio)
			{
				_audio.Stop();
			}
		}
	}
	
	void OnDisable()
	{
		InheritOnEnable(false);
	}
	
	void Update()
	{
		if(Time.time > d_lastFireTime + flashTime)
		{
			muzzleFlashFront.SetActive(false);
		}
		
		// As a component weapon, Update only times out the flash; shots then come only through
		// OnFire calls.
		if(isComponent) return;
		
		Vector3 target;
		bool bAimed;
		bool bTarget = GSModuleScore.instance.HitDetermine(weaponData.GetBaseData().range, out target, out bAimed);
		
		if(!bTarget) return;
		
		AimedFS(bAimed);
		
		if(!d_fireSwitch) return;
		
		// With rate 4 the gap is 0.25 s; d_lastFireTime starts at -1, so the first shot is not
		// delayed.
		if(GameDataMng.BattleInfo.VolumeLeft > 0
		   && Time.time > d_lastFireTime + 1/weaponData.GetRate())
		{
			OnFire(target);
			GameDataMng.BattleInfo.VolumeLeft -= 1;
		}
		
		if(GameDataMng.BattleInfo.VolumeLeft <= 0) Arsenal.instance.SwitchWeapon();
	}
	
	public override void OnFire(Vector3 target)
	{
		Quaternion lookRot = Quaternion.FromToRotation(Vector3.forward, target - spawnPoint.position);
		
		// Random pitch and yaw, each in [-coneAngle, coneAngle] degrees, applied after turning
		// forward toward the target.
		Quaternion offset = Quaternion.Euler(Random.Range(-weaponData.GetBaseData().coneAngle, weaponData.GetBaseData().coneAngle),
		                                     Random.Range(-weaponData.GetBaseData().coneAngle, weaponData.GetBaseData().coneAngle),
		                                     0);
		
		lookRot *= offset;
		
		GameObject bullet = Spawner.Spawn(bulletPrefab, spawnPoint.position, lookRot);
		SpawnerPhysicalBullet bulletSp = bullet.GetComponent<SpawnerPhysicalBullet>();
		
		bulletSp.Config(weaponData);
		
		d_lastFireTime = Time.time;
		
		// Turning the flash off first makes its enable behaviour run again even if the last flash
		// is still showing.
		muzzleFlashFront.SetActive(false);
		muzzleFlashFront.SetActive(true);
		
		if(null != _audio)
		{
			_audio.Play();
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
	}
}
