/*
 * Drives the result screen after a run. Update counts the displayed score up to
 * GameScore.totalScore. Three gift cards offer either one free pick or, for 10 diamonds, the
 * rewards of all three. Start finds the buttons and labels by name and wires their click handlers.
 * Picks go through a server draw request, and only on success are the animations played and the
 * rewards added. Once m_rewarded is set, the main-menu and get-all buttons switch to going to the
 * main menu and restarting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateFinal : SceneState
{
	/// <summary>
	/// This is static, so it is shared by every instance; OnEnable resets it to 0 before each
	/// count-up.
	/// </summary>
	private static int iScore;
	private bool isFinal; /*true为结算期间*/

	private bool m_rewarded;
	private GameObject m_mileageInFinal;

	private GameObject labelMObj;
	private GameObject labelGObj;
	private GameObject labelROnj;
	private GameObject labelAObj;
	private List<GameObject> cards = new List<GameObject>();
	private Color Color = new Color(120/255f, 120/255f, 120/255f);
	private UIButton btnRestart;

	private AudioSource _gameOverAudio;

	private GameObject buttonRestart;
	private GameObject btnMainObj;
	private GameObject btnResObj;
	private GameObject LabelGet;

	void OnEnable(){
		isFinal = true;
		iScore = 0;
	}

	void Update() {
		if (isFinal) {
			// The step per frame is 2 * (total / 200) + 2. A total of 1000 gives i = 5 and steps
			// of 12, reaching the total in about 84 frames. The last frame shows the exact total,
			// padded to six digits by D6.
			int i = GameScore.totalScore / 200;
			if (iScore < GameScore.totalScore) {
				m_mileageInFinal.GetComponent<UILabel> ().text = iScore.ToString ("D6");
				iScore = iScore + 2 * i + 2;
			} else {
				m_mileageInFinal.GetComponent<UILabel> ().text = GameScore.totalScore.ToString ("D6");
				isFinal = false;
				_gameOverAudio.Stop ();
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		//播放音效
		_gameOverAudio = gameObject.GetComponent<AudioSource> ();
		if (_gameOverAudio != null) {
			_gameOverAudio.volume = GameDataMng.UserSetting.AudioVolume;
			_gameOverAudio.Play ();
		}
		btnMainObj = GenericHelper.FindChildByName(gameObject, "Button - MainMenu");
		btnMainObj.SetActive(false);
		labelMObj = GenericHelper.FindChildByName(btnMainObj, "LabelMm");
		labelGObj = GenericHelper.FindChildByName(btnMainObj, "LabelGift");
		btnResObj = GenericHelper.FindChildByName(gameObject, "Button - GetAll");
		btnResObj.SetActive(true);
		labelROnj = GenericHelper.FindChildByName(btnResObj, "LabelRestart");
		labelAObj = GenericHelper.FindChildByName(btnResObj, "LabelAllgift");
		btnRestart = btnResObj.GetComponent<UIButton>();
		buttonRestart = GenericHelper.FindChildByName(gameObject, "Button - Restart");
		buttonRestart.SetActive(false);
		LabelGet = GenericHelper.FindChildByName(gameObject, "LabelGetRd");
		LabelGet.SetActive(true);
		GameObject group1 = GenericHelper.FindChildByName(gameObject, "GiftGroup1");
		GameObject group2 = GenericHelper.FindChildByName(gameObject, "GiftGroup2");
		GameObject group3 = GenericHelper.FindChildByName(gameObject, "GiftGroup3");
		m_mileageInFinal = GenericHelper.FindChildByName (gameObject, "Label - Mileage");
		labelMObj.SetActive(false);
		labelGObj.SetActive(true);
		labelROnj.SetActive(false);
		labelAObj.SetActive(true);
		UIEventListener.Get(btnMainObj).onClick = delegate(GameObject go)
		{
			MainBtnCallback();
		};
		UIEventListener.Get(btnResObj).onClick = delegate(GameObject gp)
		{
			ResBtnCallback();
		};
		UIEventListener.Get(buttonRestart).onClick = delegate (GameObject gp)
		{
			ToRestart();
		};

		// The get-all draw costs 10 diamonds, so the button starts disabled when the player has
		// fewer.
		if (GameDataMng.UserInfo.Diamond < 10)
		{
			btnRestart.isEnabled = false;
		}

		cards.Add(group1);
		cards.Add(group2);
		cards.Add(group3);
		SetState(group1);
		SetState(group2);
		SetState(group3);
	}

	void SetState(GameObject parent)
	{
		GameObject btn = GenericHelper.FindChildByName (parent, "Button");
		UIEventListener.Get(btn).onClick = delegate(GameObject go)
		{
			RewardOneCallback(parent);
		};
	}

	BagReward GetReward(GameObject parent, int config)
	{
		GameObject image = GenericHelper.FindChildByName(parent, "image");
		GameObject number = GenericHelper.FindChildByName(parent, "number");
		int itemid = 0;
		// The return value is the item count, and itemid is set through ref. The card is filled in
		// only when that id exists in the item table; otherwise null is returned and the card is
		// left as it was.
		int count = Utility.Draw(config, ref itemid);
		ItemConfig c;
		if (GameDataMng.GameInfo.ItemConfig.TryGetValue(itemid, out c) && c != null)
		{
			image.GetComponent<UISprite>().spriteName = c.Image;
			number.GetComponent<UILabel>().text = count.ToString();
			BagReward tempreward = new BagReward();
			tempreward.AddItem(itemid, count);
			return tempreward;
		}
		return null;
	}

	void MainBtnCallback()
	{
		// On the first press, before any reward, one random card is filled from draw config 1002
		// on this client only, with no server request, and the labels switch. Any later press goes
		// to the main menu.
		if (m_rewarded)
		{
			StartCoroutine(MyBlurEffect.BlurLoadmainMenu());
		}
		else
		{
			m_rewarded = true;
			int rank = Random.Range(0, 3);
			GetReward(cards[rank], 1002);
			btnRestart.isEnabled = true;
			ChangeLabelState();
		}
	}
	
	//翻牌
	void RewardOneCallback(GameObject obj)		
	{
		if (m_rewarded)
		{
			return;
		}
		m_rewarded = true;
		BagReward tempreward = new BagReward();
		// The chosen card draws from config 1001, and only its reward is collected. The other two
		// show a config 1003 draw, are greyed out, and are not credited.
		foreach (GameObject g in cards)
		{			
			GameObject image = GenericHelper.FindChildByName(g, "image");
			GameObject number = GenericHelper.FindChildByName(g, "number");
			GameObject card = GenericHelper.FindChildByName(g, "card1");
			if (g == obj)
			{
				tempreward.AddReward(GetReward(g, 1001));
			}
			else
			{
				GetReward(g, 1003);				
				card.GetComponent<UISprite>().color = Color;
				image.GetComponent<UISprite>().color = Color;
				number.GetComponent<UILabel>().color = Color;
			}			
		}		
		GetReward(1, tempreward, obj);
	}
	
	void ResBtnCallback()
	{
		if (m_rewarded)
		{
			ToRestart();
		}
		else
		{
			// Disabled while the paid draw is sent, so a repeated tap cannot pay for a second one.
			btnRestart.isEnabled = false;
			BagReward tempreward = new BagReward();		
			foreach (GameObject g in cards)
			{			
				// All three cards draw from config 1003, and all three rewards are collected into
				// one request.
				tempreward.AddReward(GetReward(g, 1003));
			}
			GetReward(3, tempreward, null);
		}
	}

	IEnumerator PlayAnimation(GameObject obj,float time)
	{
		if(time>0)
			yield return new WaitForSeconds(time);
		GenericHelper.FindChildByName(obj,"effect").SetActive(true);
	}
	
	void GetReward(int cnt, BagReward reward, GameObject obj)
	{
		// cnt is 1 for a single pick and 3 for get-all, and reward.GetDiamond() is sent along with
		// it. The branches below run only when the server reply arrives.
		WebRequest request = WebRequestHelper.Draw(cnt, reward.GetDiamond(), delegate (LitJson.JsonData msg)
		{
			if (Utility.WebSucceed(msg))
			{
				if (cnt == 3)
				{
					foreach (GameObject g in cards)
					{
						Animation animation = g.GetComponent<Animation>();
						animation.Play();
						StartCoroutine(PlayAnimation(g, 1));
					}
					// The 10 diamonds are deducted locally only after the server has accepted the
					// get-all draw.
					GameDataMng.UserInfo.UseDiamond(10);
				}
				else if (cnt == 1)
				{
					foreach (GameObject g in cards)
					{
						Animation animation = g.GetComponent<Animation>();
						animation.Play();
						if (g == obj)
						{
							StartCoroutine(PlayAnimation(g, 1));
						}
					}
				}
				GameDataMng.UserInfo.AddReward(reward);
				ChangeLabelState();
			}
			else
			{
				int error = Utility.GetWebError(msg);
				Debug.Log("error = " + error);
				if (error == (int)WebError.NotEnoughDiamond)
				{
					UIMessageBox.Create(gameObject, new MessageBoxData()
					{
						body = "您的钻石不足，请选择一个宝箱抽奖",
						Single = true
					}, null);
				}
			}
		});
		// On a network failure the player may resend the same request. Giving up instead switches
		// the labels and sets m_rewarded without crediting anything.
		request.mErrorCallback = delegate ()
		{
			UIMessageBox.Create(gameObject, new MessageBoxData()
			{
				body = "您的网络未连接，请连接后重试",
				OKString = "重试",
				NoString = "放弃"
			},
			delegate(int n)
			{
				if (n == MessageBoxData.OK)
				{
					request.Resend();
				}
				else
				{
					ChangeLabelState();
				}
			});
		};
	}
        
    void ToRestart()
    {
        // With no energy, closing the box calls MainBtnCallback. This code is reached only after
        // m_rewarded is set, so that call goes to the main menu.
        if (GameDataMng.UserInfo.Energy < 1)
        {
            UIMessageBox.Create(gameObject, new MessageBoxData()
            {
                body = "您的体力不足",
                Single = true
            },
            delegate (int n)
            {
                MainBtnCallback();
            });
        }
        else
        {
            GameDataMng.UserInfo.UseEnergy();
            StartCoroutine(MyBlurEffect.MyBlurLoad());
        }
    }
	
	void ChangeLabelState()
	{
		// This also sets m_rewarded, so every path that reaches here makes further card taps do
		// nothing.
		m_rewarded = true;
		btnMainObj.SetActive(true);
		buttonRestart.SetActive(true);
		btnResObj.SetActive(false);
		LabelGet.SetActive(false);
		labelMObj.SetActive(true);
		labelGObj.SetActive(false);
		labelROnj.SetActive(true);
		labelAObj.SetActive(false);
	}
}
