using UnityEngine;

/// <summary>
/// Gun of the Wing vehicle: a laser beam like LaserGun's while the trigger is held. As with the
/// motor's VehicleGun, no ammo is used (the bullet slot is hidden while riding).
/// </summary>
[AddComponentMenu("Weapon/Wing Laser Gun")]
public class WingLaserGun : Weapon
{
	public GameObject laserBeam;
	public LayerMask hitLayers;

	private Transform d_laserTF;
	private LaserController d_laserSp;

	protected override void Start()
	{
		base.Start();

		d_laserTF = laserBeam.transform;

		d_laserSp = laserBeam.GetComponent<LaserController>();

		// Until the first aimed frame, the beam points straight ahead at the weapon's full range.
		if(null != d_laserSp)
		{
			d_laserSp.target = d_laserTF.position + d_laserTF.forward * weaponData.GetBaseData().range;
		}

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
		if(GSModuleScore.instance == null) return;

		if(weaponData == null || d_laserTF == null) return;

		Vector3 target;
		bool bAimed;
		bool bTarget = GSModuleScore.instance.HitDetermine(weaponData.GetBaseData().range, out target, out bAimed);

		if(!bTarget) return;

		AimedFS(bAimed);

		if(!d_fireSwitch) return;

		Quaternion lookRot = Quaternion.FromToRotation(d_laserTF.forward, target - d_laserTF.position);

		Vector3 p1 = d_laserTF.position;
		Vector3 p2 = p1 + Vector3.up * 0.5f;

		Vector3 forward = lookRot * d_laserTF.forward;

		// Same sweep as LaserGun: every collider along the beam takes damage × rate per second.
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

		if(null != d_laserSp)
		{
			d_laserSp.target = target;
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

		laserBeam.SetActive(false);
		if(null != _audio) _audio.Stop();
	}
}
