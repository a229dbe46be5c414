using UnityEngine;

public class PlayerTest3 : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	    if(Input.GetButtonUp("Fire"))
		{
		    // Play stops other clips on this layer by default.
		    animation.Play("Idle");
		}
		if(Input.GetButtonUp("Projectile"))
		{
		    animation.Play("Attack");
		}

	}
}
