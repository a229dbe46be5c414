using UnityEngine;

[AddComponentMenu("Props/Grenade")]
public class Grenade : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void  OnTriggerEnter ( Collider other )
	{
        // Pickup: destroyed as soon as a Player-tagged collider enters.
        if ( string.Compare( other.tag, "Player" ) == 0 )
		{
			Destroy( gameObject );
		}
	}
}
