/*
 * Runs the mission-success panel. Start shows the run's score, gold and star grade, credits the
 * gold, and asks the server for the stage's first-clear reward unless it was already granted. The
 * player then either picks one of three gift cards, which sends a one-draw request, or presses
 * confirm, which draws all three cards and sends a three-draw request. m_rewarded gates both
 * paths, and once it is set, confirm blurs the camera and returns to the main menu. A successful
 * reply plays the card animations, credits the items and switches the confirm caption to restart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("UI/GS MissionSuccess")]
public class GSMissionSuccess : MonoBehaviour
{
    GameObject mGameObject;

    GameObject labelGetAll;
    GameObject objSure;

    GameObject threeStar;
    GameObject twoStar;
    GameObject oneStar;

    GameObject LabelGet;
    GameObject Firstreward;
    static System.Action gv;
    List<GameObject> cards = new List<GameObject>();
    /// <summary>
    /// Set by the first card pick or the first confirm press; afterwards confirm restarts and
    /// further card picks are ignored, so only one draw request is sent per screen, unless the
    /// server answers that the diamonds are too few.
    /// </summary>
    bool m_rewarded;
    Color dimColor = new Color(0.470588235f, 0.470588235f, 0.470588235f);
	/// <summary>
	/// OnEnable runs before Start, so mGameObject is already set when Init searches under it.
	/// </summary>
	void OnEnable()
	{
		mGameObject = gameObject;
	}
    void Start()
    {
        Init();
    }

    void Init()
    {
        GameObject ButtonConfirm = GenericHelper.FindChildByName(mGameObject, "ButtonConfirm", true);
        UIEventListener.Get(ButtonConfirm).onClick = go => { MainBtnCallback(); };

        labelGetAll =  GenericHelper.FindChildByName(ButtonConfirm, "LabelAllgift", true);
        objSure = GenericHelper.FindChildByName(ButtonConfirm, "LabelRestart", true);
        

		GameObject ScoreObj = GenericHelper.FindChildByName(mGameObject, "Score", true);
		ScoreObj.GetComponentInChildren<UILabel>().text = GameScore.score.ToString();
 
        threeStar = GenericHelper.FindChildByName(mGameObject, "ThreeStars", true);
        twoStar = GenericHelper.FindChildByName(mGameObject, "TwoStars", true);
        oneStar = GenericHelper.FindChildByName(mGameObject, "OneStars", true);

        Firstreward = GenericHelper.FindChildByName(mGameObject, "SpriteFirstReward", true);

        LabelGet = GenericHelper.FindChildByName(gameObject, "LabelGetRd", true);
        LabelGet.SetActive(true);

        int stageId = GameDataMng.UserInfo.StageIdSelected;
        // The reward is credited and recorded only after the server answers with success; a failed
        // or unanswered request leaves Firstreward's visibility unchanged.
        if (!GameDataMng.UserInfo.IsStageFirstRewarded(stageId))
		{
            WebRequest req = WebRequestHelper.StageReward(stageId,
            (msg) =>
				{
                    if (Utility.WebSucceed(msg))
                    {
                        GameDataMng.UserInfo.SetStageFirstReward(stageId);
                        AddFistReward();
                        Firstreward.SetActive(true);
                    }
				});

            req.mErrorCallback = () =>
            {

            };
		}
		else
		{
		    Firstreward.SetActive(false);
		}

        GameObject Golden = GenericHelper.FindChildByName(mGameObject, "Golden", true);
        Golden.GetComponentInChildren<UILabel>().text = GameScore.totalGolden.ToString();
        GameDataMng.UserInfo.AddGold(GameScore.totalGolden);

        // Both draw paths walk this list in group order and match the picked group by reference.
        GameObject group1 = GenericHelper.FindChildByName(gameObject, "GiftGroup1", true); cards.Add(group1);
        GameObject group2 = GenericHelper.FindChildByName(gameObject, "GiftGroup2", true); cards.Add(group2);
        GameObject group3 = GenericHelper.FindChildByName(gameObject, "GiftGroup3", true); cards.Add(group3);

        SetState(group1);
        SetState(group2);
        SetState(group3);

		// SetStar shows this run's grade; GetStar's 0 is shown as one star and saved as one.
		// SetStageStar keeps the best star of all runs, so the order of the two calls does not matter.
		SetStar(MissionManager.Share.GetStar());
		GameDataMng.UserInfo.SetStageStar(GameDataMng.UserInfo.StageIdSelected, MissionManager.Share.GetStar());
    }
	
    /// <summary>
    /// Only the Money and Diamond entries of the stage's firstReward map are shown and credited;
    /// other ids are skipped, and a missing one leaves its label's scene text. Example: {Money:
    /// 200, Diamond: 5} shows ×200 and ×5 and adds 200 gold and 5 diamonds.
    /// </summary>
    void AddFistReward()
	{
        GameObject goldLabel = GenericHelper.FindChildByName(Firstreward, "FirstReGold", true);
        GameObject diomondLabel = GenericHelper.FindChildByName(Firstreward, "FirstReDiam", true);
		// The indexer throws if the selected stage has no entry.
		StageConfig config = GameDataMng.GameInfo.StageFiniteConfigs[GameDataMng.UserInfo.StageIdSelected];
		Dictionary<int, int> reward = config.firstReward;
		foreach (KeyValuePair<int, int> kr in reward)
		{
			if(kr.Key == (int)ItemConfig.ItemID.Money)
			{
				goldLabel.GetComponent<UILabel>().text = "×"+kr.Value;
				GameDataMng.UserInfo.AddGold(kr.Value);
			}
			if(kr.Key == (int)ItemConfig.ItemID.Diamond)
			{
				diomondLabel.GetComponent<UILabel>().text = "×"+kr.Value;
				GameDataMng.UserInfo.AddDiamond(kr.Value);		
			}
		}
		
			
	}

    /// <summary>
    /// Leaves straight for MainMenu with normal time scale and a cleared map cache.
    /// Application.LoadLevel takes effect on the next frame, so Revert still runs before the scene
    /// changes.
    /// </summary>
    void OnButtonConfirm()
    {
        mGameObject.SetActive(false);

        Time.timeScale = 1;
        MapManager.Share.DestroyAllMapCache();
        Application.LoadLevel("MainMenu");
        MissionManager.Share.Revert();
    }

	/// <summary>
	/// Ramps up the main camera's blur, then leaves for MainMenu in the same way as
	/// OnButtonConfirm. Unscaled time keeps the ramp moving even when timeScale is 0.
	/// </summary>
	IEnumerator Restart()
	{
        BlurEffect be = Camera.main.GetComponent<BlurEffect>();
		be.enabled = true;
        float blur = be.iterations;
		
		yield return null;
		
		while (true)
		{
            // Each frame closes deltaTime of the gap to 20, and the loop ends once blur passes 10,
            // so iterations is never set above 10. Starting from 0 at 60 fps this takes about 40
            // frames, and starting above 10 it ends at once.
            blur = Mathf.Lerp(blur, 20, Time.unscaledDeltaTime);
            if (blur > 10) break;
            be.iterations = (int)blur;
			yield return null;
		}
		
		Time.timeScale = 1;
		MapManager.Share.DestroyAllMapCache();
		Application.LoadLevel("MainMenu");
		MissionManager.Share.Revert();
	}

    void SetStar(int starGrade)
    {
        switch (starGrade)
        {
            case 1:
                oneStar.SetActive(true);
                twoStar.SetActive(false);
                threeStar.SetActive(false);
                break;
            case 2:
                oneStar.SetActive(false);
                twoStar.SetActive(true);
                threeStar.SetActive(false);
                break;
            case 3:
                oneStar.SetActive(false);
                twoStar.SetActive(false);
                threeStar.SetActive(true);
                break;
            // Unexpected grades are shown as one star and saved as one unless a better star is saved.
            default:
                oneStar.SetActive(true);
                twoStar.SetActive(false);
                threeStar.SetActive(false);
                GameDataMng.UserInfo.SetStageStar(GameDataMng.UserInfo.StageIdSelected, 1);
                break;
        }
    }

    /// <summary>
    /// The lambda captures parent, so each group's button reports its own group.
    /// </summary>
    private void SetState(GameObject parent)
    {
        GameObject child = GenericHelper.FindChildByName(parent, "Button", true);
        UIEventListener.Get(child).onClick = go => { RewardOneCallback(parent); };
    }

    /// <summary>
    /// The picked card draws with config 1001 and its item goes into the request; the others draw
    /// with 1003 only to reveal a prize, and are then dimmed.
    /// </summary>
    private void RewardOneCallback(GameObject obj)
    {
        if (m_rewarded) return;
        m_rewarded = true;

        BagReward totalReward = new BagReward();

        foreach (GameObject c in cards)
        {

            GameObject sp = GenericHelper.FindChildByName(c, "image", true);
            GameObject l = GenericHelper.FindChildByName(c, "number", true);
            GameObject back = GenericHelper.FindChildByName(c, "card1", true);
            if (c == obj)
            {
                totalReward.AddReward(GetReward(c, 1001));
            }
            else
            {
                GetReward(c, 1003);

                back.GetComponent<UISprite>().color = dimColor;
                sp.GetComponent<UISprite>().color = dimColor;
                l.GetComponent<UILabel>().color = dimColor;
            }
        }

        // obj tells the reply handler which card gets the effect.
        GetReward(1, totalReward, obj);
    }
    /// <summary>
    /// Utility.Draw returns the amount and writes the item id through ref. If that id has a
    /// non-null ItemConfig, the card shows the item's image and amount and a one-item BagReward is
    /// returned; otherwise the card is left untouched and null is returned.
    /// </summary>
    private BagReward GetReward(GameObject parent,int config)
    {
        GameObject card = GenericHelper.FindChildByName(parent, "image", true);
        GameObject cardNumber = GenericHelper.FindChildByName(parent, "number", true);
        int itemId = 0;
        int value = Utility.Draw(config, ref itemId);
        ItemConfig icf;
        if (GameDataMng.GameInfo.ItemConfig.TryGetValue(itemId, out icf))
        {
            if (icf != null)
            {
                card.GetComponent<UISprite>().spriteName = icf.Image;
                cardNumber.GetComponent<UILabel>().text = value.ToString();
                BagReward reward=new BagReward();
                reward.AddItem(itemId, value);
               return reward;

            }
        }

        return null;
        
    }

    /// <summary>
    /// The delay counts scaled time; a delay of 0 or less activates the effect in the frame the
    /// coroutine starts.
    /// </summary>
    IEnumerator PlayAnimation(GameObject obj, float time)
    {
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
        }
        GenericHelper.FindChildByName(obj, "effect", true).SetActive(true);
    }
    /// <summary>
    /// cnt is 1 for a pick and 3 for confirm. On success every card animates, and the effect shows
    /// after one second on all cards for 3 or only on obj for 1. A three-draw also takes 10
    /// diamonds locally, and the reward is added before the caption switches.
    /// </summary>
    private void GetReward(int cnt, BagReward reward,GameObject obj)
    {
        WebRequest request = WebRequestHelper.Draw(cnt, reward.GetDiamond(), (msg) =>
        {
            if (Utility.WebSucceed(msg))
            {
                if (cnt == 3)
                {
                    foreach (GameObject c in cards)
                    {
                        Animation animation = c.GetComponent<Animation>();
                        animation.Play();
                        StartCoroutine(PlayAnimation(c, 1));
                    }
                    GameDataMng.UserInfo.UseDiamond(10);
                }
                else if(cnt == 1)
                {
                    foreach (GameObject c in cards)
                    {

                        Animation animation = c.GetComponent<Animation>();
                        animation.Play();
                        if (c == obj)
                        {
                            StartCoroutine(PlayAnimation(c, 1));

                        }

                    }
                }

                GameDataMng.UserInfo.AddReward(reward);
                ChangeLabelState();
            }
            else
            {
                // Other errors only log and leave m_rewarded set, so the next confirm press leaves
                // for the menu.
                int ret = Utility.GetWebError(msg);
                Debug.Log("error = " + ret);
                // Error 100 is shown as "not enough diamonds" and clears m_rewarded, so the
                // player can pick one card as the message asks.
                if (ret == (int)WebError.NotEnoughDiamond) 
                {
                    m_rewarded = false;
                    UIMessageBox.Create(this.gameObject,new MessageBoxData(){ body="您的钻石不足，请选择一个宝箱抽奖", Single = true},null);
                }
            }
        });

        // Retry resends the same request, so the same cnt and reward reach the success handler;
        // giving up only swaps the caption and credits nothing.
        request.mErrorCallback = () =>
        {
            UIMessageBox.Create(this.gameObject, new MessageBoxData() { body = "您的网络未连接，请连接后重试", OKString = "重试", NoString = "放弃" },
            (n) =>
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

    /// <summary>
    /// Once a request has been sent, even one still unanswered, a press starts the return.
    /// Otherwise all three cards draw with config 1003 and go out as one three-draw with no picked
    /// card.
    /// </summary>
    private void MainBtnCallback()
    {
		if (m_rewarded)
		{
			StartCoroutine(Restart());
			return;
		}
        m_rewarded = true;
        BagReward totalReward = new BagReward();
        
       


        foreach (GameObject c in cards)
        {
            totalReward.AddReward(GetReward(c, 1003));
        
        }
       GetReward(3, totalReward,null);

    }

    /// <summary>
    /// Runs after a successful draw or after a declined network retry.
    /// </summary>
    private void ChangeLabelState()
    {
        objSure.SetActive(true);
        labelGetAll.SetActive(false);
        LabelGet.SetActive(false);
    }
}
