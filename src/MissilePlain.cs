/*
 * A boss missile that stays idle until fire() detaches it. From then on, each frame it slides
 * sideways to a randomly chosen lane, eases to a fixed height and flies forward at 8 units per
 * second in its own space. It destroys itself after 5 seconds, or when playDie is called, which
 * may spawn an explosion first.
 */
using UnityEngine;

[AddComponentMenu("Boss/Missile")]
public class MissilePlain : MonoBehaviour
{
	//爆炸粒子
	public GameObject m_exploEffect;

	//引用对象
	private Animation myAnimation;
	private Transform myTransform;

	private bool d_isFired = false;
	private float d_targetRoad = 0;
	private bool d_yTrans = false;
	private bool d_xTrans = false;
	private Vector3 d_moveVelocity = Vector3.zero;
	private float[] c_road = new float[] { -1.5f, 0.0f, 1.5f };
	private float d_liveTime = 5f;

	//对象
	public bool isFired { get { return d_isFired; } }

	//初始化
	void Start()
	{
		myAnimation = animation;
		myTransform = transform;
	}

	void Update()
	{
		if (d_isFired)
		{
			if (d_xTrans)
			{
				// Sideways speed equals the remaining gap; while the gap is under 3 it is raised
				// by half and capped at 3, and it snaps once under 0.1. For example, a gap of 1.5
				// moves at 2.25 per second and a gap of 2.5 at 3.
				d_moveVelocity.x = d_targetRoad - myTransform.position.x;
				if (Mathf.Abs(d_moveVelocity.x) < 0.1f)
				{
					myTransform.Translate(d_moveVelocity.x, 0, 0);
					d_xTrans = false;
				}
				else
				{
					if (Mathf.Abs(d_moveVelocity.x) < 3)
					{
						d_moveVelocity.x *= 1.5f;
						if (Mathf.Abs(d_moveVelocity.x) > 3)
						{
							d_moveVelocity.x = d_moveVelocity.x > 0 ? 3 : -3;
						}
					}
					myTransform.Translate(d_moveVelocity.x * Time.deltaTime, 0, 0);
				}
			}

			if (d_yTrans)
			{
				// Rise speed equals the remaining distance to height 1.35, so the missile slows as
				// it nears and snaps within 0.1.
				d_moveVelocity.y = 1.35f - myTransform.position.y;
				if (Mathf.Abs(d_moveVelocity.y) < 0.1f)
				{
					myTransform.Translate(0, d_moveVelocity.y, 0);
					d_yTrans = false;
				}
				else
				{
					myTransform.Translate(0, d_moveVelocity.y * Time.deltaTime, 0);
				}
			}

			myTransform.Translate(0, 0, d_moveVelocity.z * Time.deltaTime);

			d_liveTime -= Time.deltaTime;
			if (d_liveTime <= 0)
				Destroy(gameObject);
		}
	}

	//开火销毁对象
	public void playDie()
	{
		
		if (m_exploEffect)
		{
			Object.Instantiate(m_exploEffect, myTransform.position, myTransform.rotation);
		}
		Destroy(gameObject);
	}

	//射击该对象启动
	public void fire()
	{
		// This relies on Start having already cached the transform and animation.
		myTransform.parent = null;
		gameObject.layer = 10;
		myTransform.rotation = Quaternion.Euler(0, myTransform.eulerAngles.y, 0);
		myAnimation.Play();

		// A generator seeded from tenths of seconds since startup picks one of the three lanes.
		d_targetRoad = c_road[new System.Random((int)(Time.realtimeSinceStartup * 10)).Next(3)];

		d_moveVelocity.x = 0;
		d_moveVelocity.y = 0;
		d_moveVelocity.z = 8f;

		d_xTrans = true;
		d_yTrans = true;

		d_isFired = true;
	}
}
