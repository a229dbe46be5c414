/*
 * Drives an enemy that either slides side to side or follows a map path, and fires one burst of
 * bullets the first time it is found ahead of the player. Start calls InitBarrier and places the
 * enemy. Barrier.Update then calls CustomIdle on every Idle frame, which moves the enemy, shows
 * the HP bar unless Health.IsFirstHit is true, and starts FireSerialBullet once. When the player's
 * forward no longer points toward the enemy, the state becomes Disposed and CustomDisposed keeps
 * it moving forward. CustomDie stops the burst before the base death handling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Barrier/Armed Enemy")]
public class ArmedEnemy : Barrier
{
	public GameObject m_bulletPrefab = null; // 开火子弹类型
	public GameObject m_bulletEffect = null; // 开火特效
	public Transform m_bulletMuzzle = null; // 子弹发射点
	private AudioSource _enemyDead;
	public bool Transverse = false; //true  横移 false 前后移动
	public float m_speedSmoothing = 2.0F;
	public bool initiateRight = true;
	
	private bool isFight = false;
	/// <summary>
	/// isFirst and isFight together let FireSerialBullet start only once per enemy; isFirst stays
	/// false after that.
	/// </summary>
	private bool isFirst = true;
	/// <summary>
	/// Smoothed speed along the path; it starts at 0, so the enemy accelerates toward
	/// barrierData.speed.
	/// </summary>
	private float d_forwardSpeed = 0F;
	/// <summary>
	/// Offset covered in the current sideways sweep, kept between 0 and barrierData.distance; the
	/// direction flips at either bound.
	/// </summary>
	private float moveDistance;
	
	private float lastMoveTime = 0;
	void Awake()
	{
		// Awake runs before Start, so path movers raise calculateBezier before InitBarrier and the
		// path lookup in Start.
		if(!Transverse)
			calculateBezier = true;
	}

	void Start()
	{
		_enemyDead = gameObject.GetComponent<AudioSource>();
		InitBarrier();

		// Starting right begins the sweep at offset 0 moving positive; otherwise it begins at the
		// far bound and moves back toward 0.
		if (initiateRight)
		{ 
			moveDistance = 0f;
		} 
		else
		{
			moveDistance = barrierData.distance;
		}
		if(!Transverse)
		{
			// Path movers start at bezierLength along the path; the map position there becomes
			// p_lastVP, the base for the per-frame shifts in CustomIdle.
			p_runnedLength = bezierLength;

			Quaternion startRotation;
			MapLoop.instance.GetMapPosition(bezierScript, p_runnedLength, out p_lastVP, out startRotation);
			_transform.rotation = startRotation;
			// A negative speed runs the path backwards, so the model is turned 180 degrees about
			// its up axis to face that way.
			if(barrierData.speed < 0)
			{
				_transform.rotation *= Quaternion.AngleAxis(180f, _transform.up);
			}
		}
	}

	protected override void CustomDie()
	{
		//emit the 'Explode' sound when destroy
		if(_enemyDead != null) {
			_enemyDead.volume = GameDataMng.UserSetting.AudioVolume*0.5f;
			_enemyDead.Play();
		}
		string name = transform.gameObject.name;
		if (name.Contains("ArmedCamelRider"))
		{
			GameRuntimeData.SetMission("ArmedCamelRider", 1);
		} 
		else if(name.Contains("ArmedSoldier"))
		{
			GameRuntimeData.SetMission("ArmedSoldier", 1);
			MissionManager.Share.Count("ArmedSoldier");
		}
		StopCoroutine("FireSerialBullet");
		base.CustomDie();
	}
	protected override void CustomDisposed(Vector3 toward_barrier)
	{
		// Disposed movement goes along local forward at the magnitude of the last smoothed speed,
		// so -3 becomes 3.
		if (d_forwardSpeed < 0)
		{
			d_forwardSpeed = -d_forwardSpeed;
		}
		_transform.Translate(0, 0, d_forwardSpeed * Time.deltaTime);
	}

	protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
	{
		// A positive dot product means the player's forward points toward the enemy; otherwise the
		// enemy has been passed and is disposed.
		float product = Vector3.Dot(player_forward, toward_barrier);
		if (product > 0f)
		{
			if (null != gameObject.GetComponent<Health>())
			{
				Health health = gameObject.GetComponent<Health>();
				if (!health.IsFirstHit())
				{
					DisplayHpBar(true);
					UpdateHpBar();
				}
			}
			// Only the first frame ahead sets isFight; every later frame clears it, so the burst
			// below starts once.
			if (!isFight && isFirst)
			{
				isFight = true;
				lastMoveTime = Time.time;
			} 
			else
			{
				isFight = false;
			}
		}  
		else
		{
			DisplayHpBar(false);
			isFight = false;
			d_state = BarrierState.Disposed;
		}
		if(Transverse)
		{
			// Time.time is always above lastMoveTime plus deltaTime one frame later, so this runs
			// every frame after the first.
			if(Time.time > lastMoveTime + Time.deltaTime)
			{
				if(initiateRight == true)
				{
					// Example: distance 3, speed 1.5 and deltaTime 0.1 give 0.15 per frame, so the
					// sweep reaches 3 after 20 frames and flips; the step that reaches a bound is
					// still applied.
					moveDistance += barrierData.speed*Time.deltaTime;
					if(moveDistance >= barrierData.distance)
						initiateRight = false;
					_transform.Translate(barrierData.speed*Time.deltaTime, 0f, 0f);
				}
				else
				{
					moveDistance -= barrierData.speed*Time.deltaTime;
					if(moveDistance <= 0)
						initiateRight = true;
					_transform.Translate(-barrierData.speed*Time.deltaTime, 0f, 0f);
				}
				lastMoveTime = Time.time;
			}
		}
		else
		{
			// Speed eases toward barrierData.speed: with smoothing 2 and deltaTime 0.02, the first
			// frame from 0 toward 4 gives 0.16.
			d_forwardSpeed = Mathf.Lerp(d_forwardSpeed, barrierData.speed, m_speedSmoothing * Time.deltaTime);
			p_runnedLength += d_forwardSpeed*Time.deltaTime;

			Vector3 curVP;
			Quaternion curRotation;
			MapLoop.instance.GetMapPosition(bezierScript, p_runnedLength, out curVP, out curRotation);
			_transform.rotation = curRotation;
			
			if(barrierData.speed < 0)
			{
				_transform.rotation *= Quaternion.AngleAxis(180f, _transform.up);
			}

			// Moving by the change in path position, instead of setting the position, keeps any
			// offset the enemy already had from the path point.
			Vector3 posShift = curVP - p_lastVP;
			p_lastVP = curVP;
			_transform.Translate(posShift, Space.World);
		}
		
		if (isFight)
		{

			isFirst = false;
			StartCoroutine("FireSerialBullet");
		}
	}

	IEnumerator FireSerialBullet()
	{
		// The burst holds up to 100 shots; a shot fires only when weaponCD seconds have passed
		// since the last one, and this is checked every 0.3 seconds.
		int i = 100;
		float st = 0f;
		// The attack animation starts once for the whole burst; after each wait the enemy returns
		// to idle unless it is dying.
		barrierAnimation.OnAttack();
		while (i > 0)
		{
			if (Time.time > st + barrierData.weaponCD)
			{
				m_bulletEffect.SetActive (true);
				GameObject go = Spawner.Spawn(m_bulletPrefab, m_bulletMuzzle.position, m_bulletMuzzle.rotation);
				SpawnerVirtualBullet bullet = go.GetComponent<SpawnerVirtualBullet>();
				WeaponData wd = new WeaponData{ speed = barrierData.weaponInfo, range = barrierData.weaponDistance, damage = barrierData.weaponDamage };
				bullet.dist = 1000f;
				bullet.Config(wd);
				st = Time.time;
				--i;
			}
			yield return new WaitForSeconds(0.3f);

			if (!barrierAnimation.IsDying())
			{
				barrierAnimation.OnIdle();	
			}
			// The muzzle effect is hidden after every 0.3-second wait, whether or not a shot was
			// fired.
			m_bulletEffect.SetActive (false);
		}
	}
}
