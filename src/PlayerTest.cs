/*
 * Runs a run clip on layer 1 and a fire clip on the higher layer 5, and each button release
 * toggles one of them on or off.
 */
using UnityEngine;

public class PlayerTest : MonoBehaviour
{
	public Transform fusionPoint;
	private bool run=true;
	private bool fire=true;
	public AnimationClip animRun;
	public AnimationClip animFire;

	void Start() 
	{
		animation[animRun.name].layer = 1;
		animation[animRun.name].weight = 1;
		
		animation[animRun.name].enabled = true;
		
		animation[animFire.name].layer = 5;
	 	animation[animFire.name].weight = 1;
		animation[animFire.name].blendMode = AnimationBlendMode.Blend;
		// Limits the fire clip to fusionPoint and the transforms below it, so the run clip keeps
		// driving the rest.
		animation[animFire.name].AddMixingTransform(fusionPoint);
		animation[animFire.name].enabled = true;
	}
	void Update()
	{
		if(Input.GetButtonUp("Fire"))
		{
			run = !run;
			animation[animRun.name].enabled=run;
		}
		if(Input.GetButtonUp("Projectile"))
		{
			fire = !fire;
			animation[animFire.name].enabled=fire;
		}
	}
}
