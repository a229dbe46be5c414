using UnityEngine;

public class CarSpawn : MonoBehaviour
{
	public GameObject m_egg;
	public float m_spawnInterval;	// 生产间隔
	float d_timer;			// 生产间隔的计时器
	// Use this for initialization
	void Start()
	{
		d_timer = m_spawnInterval;
	}

	// Update is called once per frame
	void Update()
	{
		// Spawns one object every m_spawnInterval seconds at this spawner's position and rotation.
		d_timer -= Time.deltaTime;
		if (d_timer <= 0)
		{
			// Reset to the full interval, so any overshoot of the frame is dropped.
			d_timer = m_spawnInterval;

			Instantiate(m_egg, this.transform.position, this.transform.rotation);

		}
	}
}
