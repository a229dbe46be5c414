/*
 * Offers the player's current vehicle, "Motor" or the other flying one, when the panel is enabled.
 * If the free flag for that vehicle is already 1, it shows a buy button priced at 20 or 30
 * diamonds and a 5-second countdown. Otherwise it grants the vehicle free at once and sets the
 * flag, so the next offer must be bought. Hide destroys the vehicle unless a button cleared
 * isAutoDestroy first, and then sets isAutoDestroy back to true.
 */
using UnityEngine;


[AddComponentMenu("GS/GS Vehicle")]

public class GSVehicle : MonoBehaviour
{
	private GameObject mGameObject;
	private GameObject NumberGO;
	private GameObject buttonBuy;
	private float countNumber;
	void Start()
	{

	}


	void OnEnable()
	{
		mGameObject = gameObject;
		// 5 is both the Invoke delay for Hide and the first digit the countdown shows.
		countNumber = 5.0f;
		if (PlayerShoot.instance.VehicleName == "Motor") {
			if(GameDataMng.UserInfo.freeMotorFlag == 1){
				Show();
				InitChargeFree();
				// Hide runs after five seconds unless a button hides the panel first. Hide also
				// cancels this pending Invoke.
				Invoke("Hide",countNumber);
				Count();
			}else{
				Show();
				OnButtonFree();							//不适用倒计时
			}
		} 
		else {
			if(GameDataMng.UserInfo.freeFlyingFlag == 1){
				Show();
				InitChargeFree();
				Invoke("Hide",countNumber);
				Count();
			}else{
				Show();
				OnButtonFree();							//不适用倒计时
			}
		}
	}

	private bool isAutoDestroy = true;
	void OnButtonFree(){
		PlayerShoot.instance.OnDropVehicle();
		if(PlayerShoot.instance.VehicleName == "Motor"){
			GameDataMng.UserInfo.freeMotorFlag = 1;
		}else{
			GameDataMng.UserInfo.freeFlyingFlag = 1;
		}
		isAutoDestroy = false;
		Hide();
	}

	void OnButtonBuy(GameObject go)
	{
		// Purchases below 20 diamonds are ignored. The check reads Diamond while the 20 is added
		// to DiamondDelay.
		if(GameDataMng.UserInfo.Diamond < 20){
			return;
		}
		GameDataMng.UserInfo.DiamondDelay += 20;
		PlayerShoot.instance.OnDropVehicle();
		isAutoDestroy = false;
		Hide();
	}
	void OnButtonBuyFly(GameObject go)
	{
		if(GameDataMng.UserInfo.Diamond < 30){
			return;
		}
		GameDataMng.UserInfo.DiamondDelay += 30;
		PlayerShoot.instance.OnDropVehicle();
		isAutoDestroy = false;
		Hide();
	}
	
	
	void Count()
	{
		if (NumberGO == null) {
			NumberGO = GenericHelper.FindChildByName (mGameObject, "Number",true);
		}
		
		// Once the count has gone below zero, no new countdown tween is started.
		if (countNumber<0f) {
			return;
				}
			// Loops a one-second scale-up of the digit. Each loop start calls CountMinu on this
			// object, so each second shows the next number.
			iTween.ScaleTo (NumberGO, iTween.Hash ("scale", Vector3.one, "time", 1.0f,"local",true,"onstarttarget",gameObject,"onstart","CountMinu","looptype",iTween.LoopType.loop,"easetype",iTween.EaseType.easeOutExpo));
			}
	void CountMinu()
	{
		NumberGO.transform.localScale = Vector3.zero;
		// The name is taken before the decrement, so 5.0 gives "005" and leaves 4. Shrinking to
		// zero first makes each digit grow in again.
		NumberGO.GetComponent<UISprite> ().spriteName = "00" + countNumber--;
	}

	void Hide()
	{
		// mGameObject is null until OnEnable first assigns it.
		if (mGameObject != null) {
			mGameObject.SetActive (false);
		}
		CancelInvoke ();
		if (isAutoDestroy) {
			PlayerShoot.instance.DestroyVehicle ();				//倒计时到结束销毁
		}
		isAutoDestroy = true;
	}

	void Show()
	{
		if (mGameObject != null) {
			NumberGO = GenericHelper.FindChildByName (mGameObject, "Number",true);
			buttonBuy = GenericHelper.FindChildByName (mGameObject,"ButtonBuy",true);
			mGameObject.SetActive (true);
			GameObject go = GenericHelper.FindChildByName (mGameObject, "Vehicle",true);
			go.GetComponent<UISprite> ().spriteName = PlayerShoot.instance.VehicleName;
			// The prompt wording is picked from the vehicle name, using one string for "Motor" and
			// another for anything else.
			string temp = PlayerShoot.instance.VehicleName == "Motor" ? "摩托车" : "飞翼";
			temp = string.Format ("是否愿意购买{0}", temp);
			GameObject goLabel = GenericHelper.FindChildByName (mGameObject, "Label",true);
			goLabel.GetComponent<UILabel> ().text = temp;
		}
	}

	void InitChargeFree(){
		GameObject goLabelCharge = GenericHelper.FindChildByName (buttonBuy, "LabelNumber",true);
		if (PlayerShoot.instance.VehicleName == "Motor") {
			if(GameDataMng.UserInfo.freeMotorFlag == 1){
				goLabelCharge.GetComponent<UILabel>().text = "20";
				buttonBuy.SetActive(true);
				if(GameDataMng.UserInfo.Diamond < 20){
					// The button is greyed out when diamonds are short. OnButtonBuy and
					// OnButtonBuyFly still check the balance themselves.
					buttonBuy.GetComponent<UIButton>().isEnabled = false;
				}
				UIEventListener.Get (buttonBuy).onClick = OnButtonBuy;
			}
		}else{
			if(GameDataMng.UserInfo.freeFlyingFlag == 1){
				goLabelCharge.GetComponent<UILabel>().text = "30";
				buttonBuy.SetActive(true);
				if(GameDataMng.UserInfo.Diamond < 30){
					buttonBuy.GetComponent<UIButton>().isEnabled = false;
				}
				UIEventListener.Get (buttonBuy).onClick = OnButtonBuyFly;
			}
		}
	}
}
