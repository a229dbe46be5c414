/*
 * Shows a cooperation logo for about three seconds while MainMenuManager.isLoading is set, then
 * moves on to the account state; otherwise it goes straight to the main menu. ToDailyReward opens
 * a sign-in calendar separately. FillLoginReward marks each day as done, current or pending, and
 * stores the current day in todayInfo and getFlag. OnSignin then uses both to send the sign-in and
 * grant that day's reward.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateLoading : SceneState
{		
	public GameObject myCooperationLogo;
	public GameObject signinScene;
	public GameObject buttonSignin;
	
	public iTween.EaseType ease = iTween.EaseType.spring;
	
	private UITempLoading progressBarScene;
	
	private TweenAlpha m_tweenLoading;
	private float d_loadingTime = 0f;
	GameObject btn_full;
	LoginInfo todayInfo;
	GameObject getFlag;
	
	/// <summary>
	/// Update only counts time while this is true, and LoadingProgress clears it, so the switch
	/// happens once per logo showing.
	/// </summary>
	bool isLogoShow = true;

	public override void OnEnter()
	{
		Init();
	}
	
	public override void OnLeave()
	{
		gameObject.SetActive(false);
	}
	
	private void Init() {
		if (MainMenuManager.isLoading) {
			gameObject.SetActive(true);
			isLogoShow = true;
			LoadingCooperationLogo();
			UIStateManager.share.ShowCommon (false);
		} 
		else 
			UIStateManager.share.ToStateMainMenu();
	}
	
	void Update() {
		if (isLogoShow) {
			// Time accumulates per frame. Once past 3 seconds, LoadingProgress resets the timer
			// and hides the logo.
			d_loadingTime += Time.deltaTime;
			if (d_loadingTime > 3f) {
				LoadingProgress();

			}
		}
	}
	
	private void LoadingCooperationLogo() {
		myCooperationLogo.SetActive(true);
	}
	
	private void LoadingProgress()
	{
		ToAccount();
		isLogoShow = false;
		d_loadingTime = 0f;
		UIStateManager.share.ToStateAccount();
		myCooperationLogo.SetActive(false);
	}
	
	public void ToDailyReward() {
		gameObject.SetActive(true);
		signinScene.SetActive(true);
		FillLoginReward();
		btn_full = GenericHelper.FindChildByName(signinScene, "ButtonAll", true);
		UIEventListener.Get(btn_full).onClick = delegate(GameObject go) {
			ToMainMenu();
		};
		
		
		// This is true once the current time has passed the end of the day of LastLoginTime. While
		// still inside that day, the day's flag and ButtonAll are shown and the sign-in button is
		// hidden.
		bool gotoday = (Utility.GetCurrent() > Utility.TodayEndTime(GameDataMng.UserInfo.LastLoginTime));
		
		if (todayInfo != null && !gotoday) {
			getFlag.SetActive(true);
			btn_full.SetActive(true);
			buttonSignin.SetActive(false);
		}
		else {
			btn_full.SetActive(false);
			buttonSignin.SetActive(true);
		}
			
		UIEventListener.Get(buttonSignin).onClick = OnSignin;
	}
	
	private void FillLoginReward() {
		// On the same day as the last login, the index steps back one so that the highlighted day
		// is the one already signed, with 0 wrapping to 6. For example, SignInDays 3 gives index
		// 2: keys below 3 are flagged and masked, key 3 is current, and higher keys are pending.
		int index = GameDataMng.UserInfo.SignInDays;
		
		bool gotoday = (Utility.GetCurrent() > Utility.TodayEndTime(GameDataMng.UserInfo.LastLoginTime));
		if (!gotoday) {
			if (index == 0) index = 6; 
			else  index--;
		}

		foreach (KeyValuePair<int, LoginInfo> kv in GameDataMng.UserInfo.loginInfos) {
			int i = kv.Key;
			GameObject day = GenericHelper.FindChildByName(signinScene, "Day" + i, true);
			GameObject dayMask = GenericHelper.FindChildByName(day, "mask", true);
			GameObject dayImage = GenericHelper.FindChildByName(day, "image", true);
			GameObject dayNumber = GenericHelper.FindChildByName(day, "number", true);
			GameObject dayFlag = GenericHelper.FindChildByName(day, "flag", true);
			GameObject daySelect = GenericHelper.FindChildByName(day, "Select", true);
			GameObject dayEffect = GenericHelper.FindChildByName(day, "effect", true);

			if (i < index + 1) {
				dayFlag.SetActive(true);
				dayMask.SetActive(true);
				daySelect.SetActive(false);
				dayEffect.SetActive(false);
			} else if (i == index + 1) {
				todayInfo = kv.Value;
				dayFlag.SetActive(!gotoday);
				dayMask.SetActive(false);
				daySelect.SetActive(true);
				dayEffect.SetActive(true);
				getFlag = dayFlag;
			} else {
				dayFlag.SetActive(false);
				dayMask.SetActive(false);
				daySelect.SetActive(false);
				dayEffect.SetActive(true);
			}
				
			
			LoginRewordConfig config;
			// A missing item config hides the day's image. A missing reward config leaves the
			// image and number as they were.
			if (GameDataMng.GameInfo.LoginRewardConfig.TryGetValue(i, out config) && config != null) {
				ItemConfig reward;
				if (GameDataMng.GameInfo.ItemConfig.TryGetValue(config.ItemID, out reward) && reward != null) {
					dayImage.GetComponent<UISprite>().spriteName = reward.Image;
				} else {
					dayImage.SetActive(false);
				}
				dayNumber.GetComponent<UILabel>().text = "x" + config.Num;
			}
		}
	}
	
	private void ToAccount() {
		UIStateManager.share.ToStateAccount();
	}
	
	/// <summary>
	/// Needs todayInfo and getFlag from an earlier FillLoginReward. The button is hidden at once
	/// and not shown again here. Every message box, and the reward popup's Init callback, ends at
	/// ToMainMenu.
	/// </summary>
	private void OnSignin(GameObject go) {
		LoginRewordConfig reward;
		buttonSignin.SetActive(false);
		if (GameDataMng.GameInfo.LoginRewardConfig.TryGetValue(todayInfo.Day, out reward) && reward != null) {
			System.Action signinFailed = delegate() {
				UIMessageBox.Create(gameObject, new MessageBoxData { body = "签到失败", Single = true },
					delegate(int n) {
					ToMainMenu();
				});
			};
			// On success the day is recorded, the item is added and the day's flag is shown before
			// the reward popup opens.
			WebRequest request = WebRequestHelper.Register(delegate (LitJson.JsonData msg) {
				if (Utility.WebSucceed(msg)) {
					GameDataMng.UserInfo.SignIn(todayInfo.Day);
					GameDataMng.UserInfo.AddItem(reward.ItemID, reward.Num);
					getFlag.SetActive(true);
					RewardShow rs = RewardShow.Create(signinScene);
					rs.Init(ToMainMenu);
					rs.AddItem(reward.ItemID, reward.Num);
		            rs.ShowReward();
		            
				} else {
					int ret = Utility.GetWebError(msg);
		            Debug.Log("error = " + ret);
		            // Server error 103 means today's sign-in has already been done; any other error
		            // says the sign-in failed. Both boxes go on to the main menu.
		            if (ret == (int)WebError.SignedIn) {
						UIMessageBox.Create(gameObject, new MessageBoxData { body = "今日已签到", Single = true },  
							delegate(int n) { 
							ToMainMenu();
						});
					} else {
						signinFailed();
					}
				}
			});
			// No answer (no network) fails the sign-in the same way.
			request.mErrorCallback = signinFailed;
		} else {
			UIMessageBox.Create(gameObject, new MessageBoxData { body = "签到信息有误", Single = true },  
							delegate(int n) { 
							ToMainMenu();
						});
		}
	}
	
	private void ToMainMenu() {
		UIStateManager.share.ToStateMainMenu();
	}
}
