using UnityEngine;

public class RocketLauncher : MonoBehaviour {
	public GameObject m_rocket;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void  OnTriggerEnter ( Collider other )
	{
		// Every entry by a Player-tagged collider spawns another rocket at the launcher's position
		// and rotation.
		if ( string.Compare( other.tag, "Player" ) == 0 )
		{
			Instantiate( m_rocket, transform.position, transform.rotation);
		}
	}
}
