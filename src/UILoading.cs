/*
 * Runs the startup screens. When MainMenuManager.isLoading is set, a partner logo fades in; after
 * three seconds of Update time it is replaced by a start button on panelTemp, and pressing that
 * hides this object and opens accountPanel. Otherwise the main scene is shown at once.
 * ToDailyReward moves the main scene out of view and fills the weekly sign-in panels from the
 * login records and the reward config. OnSignin grants today's reward and then switches to the
 * notice scene.
 */
using System;
using UnityEngine;


public class UILoading : MonoBehaviour {

	public GameObject root;
	public GameObject cooperationLogo;
	public GameObject mainScene;
	public GameObject signinScene;
	public GameObject noticeScene;
	public GameObject accountPanel;
	public GameObject panelTemp;
	public GameObject buttonSignin;

	[SerializeField] private TweenAlpha m_tweenLoading;

	LoginInfo todayInfo;

	float d_loadingTime;
	/// <summary>
	/// Update adds time only while this is true. LoadingProgress clears it, so the switch happens
	/// just once.
	/// </summary>
	bool isLogoShow = true;

	// Use this for initialization
	void Start () {

		if (MainMenuManager.isLoading)
		{
			isLogoShow = true;
			LoadingCooperationLogo();
		}
		else
		{
			root.SetActive(false);
			mainScene.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
	  	if (isLogoShow)
		{
			d_loadingTime += Time.deltaTime;

			// Time.deltaTime adds up frame by frame until the total passes three seconds.
			if (d_loadingTime > 3.0f)
			{
				LoadingProgress();
			}
		}
	}

	void LoadingCooperationLogo()
	{

		iTween.FadeTo(cooperationLogo, 1.0f, 1.0f);
		cooperationLogo.SetActive(true);

	}

	void LoadingProgress()
	{
		isLogoShow = false;
		d_loadingTime = 0;
		panelTemp.SetActive(true);
		// Hides the progress parts, so only the start sprite can be clicked.
		GenericHelper.FindChildByName(panelTemp, "Slider", true).SetActive(false);
		GenericHelper.FindChildByName(panelTemp, "SpriteLoading", true).SetActive(false);
		GameObject go = GenericHelper.FindChildByName(panelTemp, "SpriteStart", true);
		go.SetActive(true);
		UIEventListener.Get(go).onClick = OnStart;

		cooperationLogo.SetActive(false);
	
	}

	private void OnStart(GameObject go){

		// After hiding the panel, resets its children to the loading layout for the next time it
		// is shown.
		panelTemp.SetActive(false);
		ToLoadingPanel();
		GenericHelper.FindChildByName(panelTemp, "Slider", true).SetActive(true);
		GenericHelper.FindChildByName(panelTemp, "SpriteStart", true).SetActive(false);
		GenericHelper.FindChildByName(panelTemp, "SpriteLoading", true).SetActive(true);
	}

	public void ToDailyReward()
	{

		Vector3 position = mainScene.transform.position;
		// Moves the main scene 10000 units along x and y in zero time, and lowers its 3D camera's
		// depth so the sign-in scene renders over it.
		Vector3 newposition = new Vector3(position.x + 10000, position.y + 10000, 0);
		iTween.MoveTo(mainScene, iTween.Hash("position", newposition, "time", 0.0f, "islocal", true));
		GameObject camera = GenericHelper.FindChildByName(mainScene, "3dCamera", true);
		camera.GetComponent<Camera>().depth = -1;


		signinScene.SetActive(true);
		FillLoginReward();
		UIEventListener.Get(buttonSignin).onClick = OnSignin;
	}

	void FillLoginReward(){

		// Once the current time passes the end of the week of the last login, the login records
		// are cleared so a new week starts.
		if (Utility.GetCurrent() > Utility.WeekEndTime(GameDataMng.UserInfo.LastLoginTime)) {
			GameDataMng.UserInfo.ClearLoginInfos();
		}
		int day = Utility.GetDayOfWeek(Utility.GetCurrent());
		MyDebug.LogError("sign day = " + day);
		foreach (var keyValuePair in GameDataMng.UserInfo.loginInfos) {
			int id = keyValuePair.Key;
			GameObject panel = GenericHelper.FindChildByName(signinScene, "Day" + id, true);
			GameObject mask = GenericHelper.FindChildByName(panel, "mask", true);
			GameObject image = GenericHelper.FindChildByName(panel, "image", true);
			GameObject number = GenericHelper.FindChildByName(panel, "number", true);
			GameObject flag = GenericHelper.FindChildByName(panel, "flag", true);


			// The day index splits the panels. For example, on day 3, Day1 and Day2 are masked,
			// Day3 is today's unmasked record, and later days show neither mask nor flag.
			if (id < day) {
				flag.SetActive(!keyValuePair.Value.CanGet());
				mask.SetActive(true);
			}
			else if (id == day) {
				todayInfo = keyValuePair.Value;
				flag.SetActive(!keyValuePair.Value.CanGet());
				mask.SetActive(false);
			}
			else {
				mask.SetActive(false);
				flag.SetActive(false);
			}

			LoginRewordConfig reward;
			if (GameDataMng.GameInfo.LoginRewardConfig.TryGetValue(id, out reward)) {
				if (reward != null) {
                    ItemConfig item;
                    // If the reward item has no config entry, its image is hidden but its count is
                    // still shown.
                    if (GameDataMng.GameInfo.ItemConfig.TryGetValue(reward.ItemID, out item) && item != null) {
						image.GetComponent<UISprite>().spriteName = item.Image;
					}
					else {
						image.SetActive(false);
					}
					number.GetComponent<UILabel>().text = "x" + reward.Num;
				}
			}
			
		}

	}
	
	void ToLoadingPanel()
	{
		gameObject.SetActive(false);
		accountPanel.SetActive(true);
	}

	void OnSignin(GameObject go)
	{
		// todayInfo stays null when no login record matches today's index. That case gets the same
		// message as an already claimed day.
		if ( todayInfo == null ||!todayInfo.CanGet()) {
			//说明已经登陆
            MessageBoxData data = new MessageBoxData() { body = "今日已签到", Single = true };
            UIMessageBox.Create(root.transform.parent.gameObject, data, (n) =>
				{
                    if (n == MessageBoxData.OK)
                    {
						ToSceneNotice();
                    }
				});
		}
		else {
			LoginRewordConfig reward;
			// If there is no reward config for the day, the day is not marked as signed, but the
			// flow still moves on to the notice scene.
			if (GameDataMng.GameInfo.LoginRewardConfig.TryGetValue(todayInfo.Day, out reward)) {
				if (reward != null) {
					GameDataMng.UserInfo.SignIn(todayInfo.Day);
					GameDataMng.UserInfo.AddItem(reward.ItemID, reward.Num);
				}
			}
			ToSceneNotice();
		}
	}

	void ToSceneNotice()
	{
		signinScene.SetActive(false);
		// Also hides the sign-in scene's parent, so none of the sign-in layer stays on screen.
		signinScene.transform.parent.gameObject.SetActive(false);
		mainScene.SetActive(true);
		noticeScene.SetActive(true);
	}

}
