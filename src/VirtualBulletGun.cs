/*
 * A hitscan gun that spends shared ammo and can be paired with an off-hand copy. The main hand's
 * Update keeps the firing rhythm. Every 1/rate seconds while the trigger is held it fires itself,
 * the off-hand, or both, and spends one ammo unit per step however many hands fired. OnFire spawns
 * bulletPerShell virtual bullets with spread and raycasts for damage, with separate handling for
 * head hits. After release, ammo refills one unit per duration/volume seconds; when empty, a
 * looping out-of-ammo sound plays.
 */
using UnityEngine;

[AddComponentMenu("Weapon/Virtual Bullet Gun")]
public class VirtualBulletGun : Weapon
{	
	public GameObject bulletPrefab;
	public Transform spawnPoint;
	public GameObject muzzleFlash;

	public float flashTime = 0.45f;

	public LayerMask hitLayers;

	public bool audioStopInstantly;
	public bool flashStopInstantly;

	/// <summary>
	/// d_lastFireTime times this hand's flash; d_lastFireTimeDouble times the shared fire rhythm of
	/// the pair.
	/// </summary>
	private float d_lastFireTime = -1f;

	/// <summary>
	/// Flips each step in alternating mode so the hands take turns.
	/// </summary>
	private bool d_offHandTurn;
	private float d_lastFireTimeDouble = -1f;

	private bool d_componentSwitch;

	private float d_restoreTime;
	private bool d_extraRestoreFlag;

	protected override void Start()
	{
		base.Start();

		muzzleFlash.SetActive(false);

		base.Start();
	}

	void OnEnable()
	{
		InheritOnEnable(true);

		if(d_started)
		{
			d_fireSwitch = false;
			muzzleFlash.SetActive(false);
			if(null != _audio)
			{
				_audio.Stop();
			}
			if(null != audioJam)
			{
				audioJam.Stop();
			}
		}

		d_extraRestoreFlag = true;
	}

	void OnDisable()
	{
		InheritOnEnable(false);
	}

	void Update()
	{
		// With flashStopInstantly the flash stays on from OnStartFire to OnStopFire instead of
		// timing out. Checked first, so a flash also times out after the trigger is released.
		if(!flashStopInstantly && Time.time > d_lastFireTime + flashTime)
		{
			muzzleFlash.SetActive(false);
		}

		// The off-hand copy does nothing else in Update; the main hand calls its OnFire.
		if(isOffHand) return;

		if(GSModuleScore.instance == null) return;
		
		if(weaponData == null) return;
		
		Vector3 target;
		bool bAimed;
		bool bTarget = GSModuleScore.instance.HitDetermine(weaponData.GetBaseData().range, out target, out bAimed);
		
		if(!bTarget) return;
		
		AimedFS(bAimed);
		
		if(!d_fireSwitch)
		{
			// Refill comes after the hit-test early return, so ammo only comes back on frames
			// where the hit test succeeds.
			if(Time.time >= d_restoreTime + weaponData.GetBaseData().duration / weaponData.GetVolume()
			   && GameDataMng.BattleInfo.VolumeLeft < weaponData.GetVolume())
			{
				audioJam.Stop();

				GameDataMng.BattleInfo.VolumeLeft += 1;
				GSModuleInput.SetBullet(GameDataMng.BattleInfo.VolumeLeft / weaponData.GetVolume());
				d_restoreTime = d_restoreTime + weaponData.GetBaseData().duration / weaponData.GetVolume();
			}
			
			return;
		}

		// Out of ammo: the jam loop keeps playing until a refill or an audioStopInstantly
		// start/stop stops it, and both hands' flashes are hidden.
		if(GameDataMng.BattleInfo.VolumeLeft <= 0)
		{
			if(!audioJam.isPlaying)
			{
				audioJam.Play();
			}

			if(null != _audio) _audio.Stop();

			muzzleFlash.SetActive(false);
			if(offHandWeapon != null) offHandWeapon.GetComponent<VirtualBulletGun>().muzzleFlash.SetActive(false);

			return;
		}
		
		if(GameDataMng.BattleInfo.VolumeLeft > 0
		   && Time.time > d_lastFireTimeDouble + 1 / weaponData.GetRate())
		{
			if(offHandWeapon != null)
			{
				// At rate 10, alternating mode fires each hand every 0.2 s and the pair every 0.1
				// s; both-hands mode fires both every 0.1 s, still for one unit.
				if(weaponData.GetBaseData().isBothShoot)
				{
					OnFire(target);
					offHandWeapon.OnFire(target);
				}
				else
				{
					if(d_offHandTurn)
					{
						offHandWeapon.OnFire(target);
					}
					else
					{
						OnFire(target);
					}
					d_offHandTurn = !d_offHandTurn;
				}
			}
			else
			{
				OnFire(target);
			}

			d_lastFireTimeDouble = Time.time;

			GameDataMng.BattleInfo.VolumeLeft -= 1;

			GSModuleInput.SetBullet(GameDataMng.BattleInfo.VolumeLeft / weaponData.GetVolume());
		}
	}

	public override void OnFire(Vector3 target)
	{
		for (int i = 0; i < weaponData.GetBaseData().bulletPerShell; i++)
		{
			Quaternion lookRot;

			Quaternion offset;

			GameObject bullet;
			SpawnerVirtualBullet bulletSp;

			lookRot = Quaternion.FromToRotation(Vector3.forward, target - spawnPoint.position);

			float coneAngle = weaponData.GetBaseData().coneAngle;

			offset = Quaternion.Euler(Random.Range(-coneAngle, coneAngle), 
			                          Random.Range(-coneAngle, coneAngle),
			                          0);
			
			lookRot *= offset;
			
			bullet = Spawner.Spawn(bulletPrefab, spawnPoint.position, lookRot);
			
			bulletSp = bullet.GetComponent<SpawnerVirtualBullet>();
			
			bulletSp.Config(weaponData);

			RaycastHit hit;
			
			Vector3 forward = lookRot * Vector3.forward;
			
			Physics.Raycast(spawnPoint.position, forward, out hit, weaponData.GetBaseData().range, hitLayers.value);
			
			if(null != hit.transform)
			{
				Health health = hit.transform.GetComponent<Health>();
				
				if(null != health)
				{
					// A HeadBox collider hit with IsFirstHit true shows the head-shot banner,
					// plays its sound, restarts the one-second tween and calls the direction-only
					// damage overload. Other hits take normal damage.
					if(hit.collider.name == "HeadBox" && health.IsFirstHit())
					{
						GSPanelMain.instance.m_ShootHead.gameObject.SetActive(true);
						MusicCommon.CreateNewMusic("Head_break");
						GSPanelMain.instance.m_ShootHeadTween.enabled = true;
						GSPanelMain.instance.m_ShootHeadTween.duration = 1.0f;
						GSPanelMain.instance.m_ShootHeadTween.ResetToBeginning();
						GSPanelMain.instance.m_ShootHeadTween.PlayForward();
						health.OnDamage(-spawnPoint.forward);
					}
					else
					{
						health.OnDamage(weaponData.GetDamage(),
						                -spawnPoint.forward,
						                hit.point);
					}
				}

				bulletSp.dist = hit.distance;
			}
			else
			{
				bulletSp.dist = 1000.0f;
			}		
		}

	    d_lastFireTime = Time.time;
		
		// In flashStopInstantly mode the flash is shown and hidden only by OnStartFire and
		// OnStopFire.
		if(!flashStopInstantly)
        {
            muzzleFlash.SetActive(false);
            muzzleFlash.SetActive(true);
        }

        // Per-shot sound only in non-instant mode; in instant mode OnStartFire and OnStopFire
        // start and stop it.
        if(null != _audio & !audioStopInstantly)
        {
            _audio.Play();
        }

		if(null != fireAnimate)
		{
			fireAnimate();
		}
	}

	public override void OnComponentFire()
	{
		if(0 == Time.timeScale) return;

		d_componentSwitch = true;
	}

	public override void OnStartFire()
	{
		if(0 == Time.timeScale) return;

		d_fireSwitch = true;

		if(flashStopInstantly) muzzleFlash.SetActive(true);

		if(null != _audio && audioStopInstantly)
		{
			_audio.Play();
			audioJam.Stop();
		}
	}

	public override void OnStopFire()
	{
		d_fireSwitch = false;

		// Starts the refill clock, so the first unit returns one interval after release.
		d_restoreTime = Time.time;

		if(flashStopInstantly) muzzleFlash.SetActive(false);
		
		if(null != _audio && audioStopInstantly)
		{
			_audio.Stop();
			audioJam.Stop();
		}
	}
}
