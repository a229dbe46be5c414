using UnityEngine;

[AddComponentMenu("General/Auto Hide")]
public class AutoHide : MonoBehaviour
{
	public float m_lifeTime = 0.5f;

	private float d_spawnTime;

	void OnEnable ()
	{
		d_spawnTime = Time.time;
	}

	// Update is called once per frame
	void Update ()
	{
		// This uses scaled time, so a paused game also pauses hiding; re-enabling restarts the
		// timer.
		if (Time.time > d_spawnTime + m_lifeTime) {
			gameObject.SetActive (false); // This needed for NGUI buttons
		}
	}
}
