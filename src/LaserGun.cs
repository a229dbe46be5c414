/*
 * Runs a continuous beam weapon. While the trigger is held, each frame aims the beam at the point
 * from the score module's hit test, capsule-casts along it, damages every Health it touches and
 * spends one unit of the shared ammo count. After release, ammo comes back one unit per refill
 * interval. OnStartFire and OnStopFire set d_fireSwitch and show or hide the beam, and Update acts
 * on that flag.
 */
using UnityEngine;

[AddComponentMenu("Weapon/Laser Gun")]
public class LaserGun : Weapon
{

	public GameObject laserBeam;
	public LayerMask hitLayers;

	private Transform d_laserTF;
	private LaserController d_laserSp;
	/// <summary>
	/// Refill clock: set to the release time, then moved forward by one refill interval for each
	/// unit restored.
	/// </summary>
	private float d_restoreTime;

	protected override void Start()
	{
		base.Start();

		d_started = true;

		d_laserTF = laserBeam.transform;

		d_laserSp = laserBeam.GetComponent<LaserController>();

		// Until the first shot sets a hit point, the beam aims straight ahead at full range.
		d_laserSp.target = d_laserTF.position + d_laserTF.forward * weaponData.GetBaseData().range;

		laserBeam.SetActive(false);
	}

	void OnEnable()
	{
		InheritOnEnable(true);

		if(d_started)
		{
			d_fireSwitch = false;
			laserBeam.SetActive(false);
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
		Vector3 target;
		bool bAimed;
		bool bTarget = GSModuleScore.instance.HitDetermine(weaponData.GetBaseData().range, out target, out bAimed);

		if(bTarget)
		{
			AimedFS(bAimed);
		}

		if(!d_fireSwitch)
		{
			// Refill interval is duration / volume, e.g. 3 s over 30 units gives one unit every
			// 0.1 s; at most one unit comes back per frame.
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

		if(GameDataMng.BattleInfo.VolumeLeft <= 0)
		{
			laserBeam.SetActive(false);

			return;
		}

		// Per-frame damage is damage × deltaTime × rate, so damage per second stays damage × rate
		// at any frame rate. The cast has a fixed length of 100, not the weapon range.
		if(bTarget && d_fireSwitch && !Mathf.Approximately(GameDataMng.BattleInfo.VolumeLeft, 0))
		{
			Quaternion lookRot = Quaternion.FromToRotation(d_laserTF.forward, target - d_laserTF.position);

			Vector3 p1 = d_laserTF.position;
			Vector3 p2 = p1 + Vector3.up * 0.5f;

			Vector3 forward = lookRot * d_laserTF.forward;

			RaycastHit[] hits = Physics.CapsuleCastAll(p1, p2, 0.5f, forward, 100, hitLayers.value);

			foreach(RaycastHit hit in hits)
			{
				if(null != hit.transform)
				{
					Health health = hit.transform.GetComponent<Health>();

					if(null != health)
					{
						health.OnDamage(weaponData.GetDamage() * Time.deltaTime * weaponData.GetRate(),
						                -d_laserTF.forward,
						                hit.point,
						                true);
					}
				}
			}

			d_laserSp.target = target;

			GameDataMng.BattleInfo.VolumeLeft -= 1;
			GSModuleInput.SetBullet(GameDataMng.BattleInfo.VolumeLeft / weaponData.GetVolume());
		}
	}

	public override void OnStartFire()
	{
		if(0 == Time.timeScale) return;

		d_fireSwitch = true;

		laserBeam.SetActive(true);
		if(null != _audio) _audio.Play();
	}

	public override void OnStopFire()
	{
		d_fireSwitch = false;
		// Starting the refill clock here means the first unit returns one interval after release.
		d_restoreTime = Time.time;
		
		laserBeam.SetActive(false);
		if(null != _audio) _audio.Stop();
	}
}
