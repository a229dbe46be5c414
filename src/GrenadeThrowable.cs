/*
 * Moves a thrown grenade along an arc. ThrowAway plays the animation and sets the throwing flag.
 * From then on, Update moves the object forward at m_throwSpeed and vertically at m_verticalSpeed,
 * which gravity lowers each frame. A trigger contact tagged Map or Enemy spawns m_pfExplosion, if
 * one is set, and destroys the grenade.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Props/Grenade Throwable")]
public class GrenadeThrowable : MonoBehaviour{	
	
	// 重力
	public float m_gravity = 20f;

	// 飞出速度
	public float m_throwSpeed = 20f;

	// 纵向速度
	public float m_verticalSpeed = 2f;

	// 爆炸图片
	public GameObject m_pfExplosion;

	// 缓存transform
	private Transform _transform;

	// 缓存animation	
	private Animation _animation;	

	// 当前是否丢出手雷
	private bool d_throwing = false;
	
	public Transform pbTransform
	{ 
		get
		{
			return _transform;
		}
	}
	
	static Dictionary<string, int> gt;
	
	void Start () 
	{
		_transform = transform;
		// ThrowAway uses this cached Animation, so Start must have run before a throw.
		_animation = animation;
	}
	
	void Update () 
	{
		if( d_throwing )
		{
			// Example: with speed 2 and gravity 20, the grenade stops rising after 0.1 seconds and
			// then falls faster each frame.
			m_verticalSpeed -= m_gravity * Time.deltaTime;			
	    	// The world-space velocity is converted to local space because Translate moves in
	    	// local space by default.
	    	Vector3 translateValue = _transform.InverseTransformDirection(m_throwSpeed * Vector3.forward + Vector3.up * m_verticalSpeed);           		            
		    _transform.Translate(translateValue * Time.deltaTime);
		}
	}

	// 爆炸动作
	private void Explosion()
	{
		if( m_pfExplosion )
		{
			Instantiate( m_pfExplosion, _transform.position, Quaternion.identity );
		}
	
		Destroy( gameObject );
	}
	
	// 丢弃手雷
	public void ThrowAway()
	{
		// 播放动作
		_animation.Play();
		
		// 标志成投掷状态
		d_throwing = true;
	}

	// 碰撞触发器
	void OnTriggerEnter( Collider other )
	{
		switch( other.tag )
		{
		case "Map":
		case "Enemy":
			Explosion();
			break;
		}
	}	
}
