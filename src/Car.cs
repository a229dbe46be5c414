using UnityEngine;

public class Car : MonoBehaviour
{
	public float m_speed;
	public float m_liveTime;	// 生存时间
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Moves along its own forward axis, so the speed follows the spawn rotation.
		this.transform.Translate(Vector3.forward * m_speed * Time.deltaTime, transform);
		m_liveTime -= Time.deltaTime;
		// Destroys itself once its life time runs out.
		if (m_liveTime <= 0)
		{
			Destroy(gameObject);
		}
	}
}
