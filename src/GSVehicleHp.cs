/*
 * Drains GameScore.vehicleArmor each frame at deOilPer per second and shows the remaining fraction
 * on the slider. Once armor reaches zero it calls GSPanelMain.instance.OnShowRoleHp.
 */
using UnityEngine;

[AddComponentMenu("UI/GS VehicleHp")]
public class GSVehicleHp : MonoBehaviour
{
	private GameObject mGameObject;
	// Use this for initialization
	void Start ()
	{
		mGameObject = gameObject;
		mGameObject.GetComponent<UISlider> ().value = 1;
	}

	void OnEnable ()
	{
		// On first activation OnEnable runs before Start has cached mGameObject, so the reset is
		// skipped then.
		if (mGameObject!=null) {
			mGameObject.GetComponent<UISlider> ().value = 1;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		GameScore.vehicleArmor -= GameScore.deOilPer*Time.deltaTime;
		// Armor 50 of a 100 maximum shows 0.5.
		mGameObject.GetComponent<UISlider> ().value = GameScore.vehicleArmor/GameScore.vehicleArmorMax;
		if (GameScore.vehicleArmor<=0) {
			// Called on every frame while armor stays at or below zero and this object is active.
			GSPanelMain.instance.OnShowRoleHp();
		}
	}
}
