/*
 * Sets up layered clips at start: idle, start and die share the top layer with only idle running,
 * a full-body run sits lowest, and an upper run limited to the fusionPoint hierarchy sits between.
 * Button releases cross-fade the top layer to start or die.
 */
using UnityEngine;

public class PlayerTest2 : MonoBehaviour
{
	public Transform fusionPoint;
	public AnimationClip animIdle;
	public AnimationClip animStart;
	public AnimationClip animDie;
	public AnimationClip animComRun;
	public AnimationClip animUpRun;

	void Start() 
	{
		animation[animIdle.name].layer = 5;
		animation[animIdle.name].weight = 1;
		animation[animIdle.name].enabled = true;
		
		animation[animStart.name].layer = 5;
		animation[animStart.name].weight = 1;
		animation[animStart.name].enabled = false;
		
		animation[animDie.name].layer = 5;
		animation[animDie.name].weight = 1;
		animation[animDie.name].enabled = false;
		
		animation[animComRun.name].layer = 1;
		animation[animComRun.name].weight = 1;
		animation[animComRun.name].enabled = true;
		

		animation[animUpRun.name].layer = 3; // important to set the unused mixing clips in higher layers if not set previously by the slower animations
		animation[animUpRun.name].weight = 1;
		animation[animUpRun.name].blendMode = AnimationBlendMode.Blend;
		animation[animUpRun.name].AddMixingTransform(fusionPoint);
		animation[animUpRun.name].enabled = true;

	}
	void Update()
	{
		if(Input.GetButtonUp("Fire"))
		{
			// CrossFade's default mode fades out the other clips on the same layer, so idle gives
			// way to the start clip here.
			animation.CrossFade(animStart.name);
		}
		if(Input.GetButtonUp("Projectile"))
		{
			animation.CrossFade(animDie.name);
		}
	}

}
