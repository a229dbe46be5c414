using UnityEngine;

/// <summary>
/// Destroys its object once m_liveTime seconds of scaled time have passed; a value of zero or less
/// removes it on the first frame.
/// </summary>
public class EffectFire : MonoBehaviour
{
    public float m_liveTime;

	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update () {
        m_liveTime -= Time.deltaTime;
        if (m_liveTime <= 0)
        {
            Destroy(gameObject);
        }

	}
}
