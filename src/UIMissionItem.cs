/*
 * Shows one mission row: a progress bar and count, a reward icon and amount, and either a claim
 * button or a done flag. Init fills the row from a MissionInfo and shows the done view when the
 * last claim time is today. Update watches for that state to change. The button asks the server
 * for the reward, then either applies it locally or reports why it could not.
 */
using System;
using UnityEngine;

class UIMissionItem : MonoBehaviour
{
    private MissionInfo missionInfo;

    private UILabel cdLabel;
    private GameObject rewardBtn;
    private UISlider conSlider;
    private UILabel contentLabel;
    private UILabel numberLabel;
    private UILabel timeLabel;
    private UISprite imageSprite;
    private GameObject getFlag;

    private bool lastState;
    private bool m_start;

    void Start()
    {
        // Init calls Start itself so the widgets exist before data is shown; this flag turns
        // Unity's later call into a no-op.
        if (m_start)
        {
            return;
        }

        m_start = true;

        var trans = transform;

        cdLabel = GenericHelper.FindChildByName(trans.gameObject, "MissionNumber", true).GetComponent<UILabel>();
        conSlider = GenericHelper.FindChildByName(trans.gameObject, "Foreward1", true).GetComponent<UISlider>();
        contentLabel = GenericHelper.FindChildByName(trans.gameObject, "MissionContent", true).GetComponent<UILabel>();
        numberLabel = GenericHelper.FindChildByName(trans.gameObject, "RewardNumber", true).GetComponent<UILabel>();
        imageSprite = GenericHelper.FindChildByName(trans.gameObject, "RewardImage", true).GetComponent<UISprite>();
        timeLabel = GenericHelper.FindChildByName(trans.gameObject, "MissionTime", true).GetComponent<UILabel>();
        timeLabel.gameObject.SetActive(false);

        getFlag = GenericHelper.FindChildByName(trans.gameObject, "underway", true);
        rewardBtn = GenericHelper.FindChildByName(trans.gameObject, "Button", true);

        UIEventListener.Get(rewardBtn).onClick = GetReward;
    }

    public void Init(MissionInfo missionInfo)
    {
        Start();

        this.missionInfo = missionInfo;

        contentLabel.text = missionInfo.GetDesc();
        numberLabel.text = missionInfo.GetRewardNum().ToString();

        ItemConfig itemConfig;
        if (GameDataMng.GameInfo.ItemConfig.TryGetValue(missionInfo.GetRewardId(), out itemConfig) && itemConfig != null)
        {
            imageSprite.spriteName = itemConfig.Image;
        }
        else
        {
            imageSprite.spriteName = string.Empty;
        }

        // lastState records whether LastTime falls on today. Init reaches ShowPart only when it
        // does not, so it passes false.
        lastState = Utility.IsToday(missionInfo.LastTime);

        if (lastState)
        {
            ShowFull();
        }
        else
        {
            ShowPart(lastState);
        }
    }

    void ShowFull()
    {
        conSlider.value = 1f;
        cdLabel.text = GetTarget(missionInfo.GetTarget()) + "/" + GetTarget(missionInfo.GetTarget());

        rewardBtn.SetActive(false);
        getFlag.SetActive(true);
    }

    void ShowPart(bool isToday)
    {
        // Completion over target gives the bar's fill; for example, 300 of 1000 gives 0.3.
        conSlider.value = (float)missionInfo.Completion / (float)missionInfo.GetTarget();
        cdLabel.text = GetTarget(missionInfo.Completion) + "/" + GetTarget(missionInfo.GetTarget());
        // The claim button appears only when the target is reached and the reward hasn't been
        // claimed today. The done flag shows only for today.
        rewardBtn.SetActive(isToday == false && (missionInfo.Completion >= missionInfo.GetTarget()));
        getFlag.SetActive(isToday);
    }

    string GetTarget(int target)
    {
        // Targets over 1000 show as whole kilometres by integer division: 2500 shows as 2Km, while
        // exactly 1000 shows as 1000.
        if (target > 1000)
            return target / 1000 + "Km";
        else
            return target.ToString();
    }

    void Update()
    {
        var thisState = Utility.IsToday(missionInfo.LastTime);
        // Only a change from not-today to today redraws the row, switching it to the done state
        // without the button. Other changes leave the view as it is.
        if (!lastState && thisState)
        {
            ShowPart(true);
        }

        lastState = thisState;
    }

    void GetReward(GameObject go)
    {
        WebRequest request = WebRequestHelper.GetMissionReward(missionInfo.ID, msg =>
        {
            // LastTime is read from every reply, including failed ones, so the already-claimed
            // case can store the server's time.
            int lastTime = (int)msg["LastTime"];
            if (Utility.WebSucceed(msg))
            {
                missionInfo.Complete(lastTime);

                conSlider.value = 0f;
                // On success, the reward is also added to the local user data straight away.
                GameDataMng.UserInfo.AddItem(missionInfo.GetRewardId(), missionInfo.GetRewardNum());
                UIStateManager.share.ShowCommon(true);
                lastState = Utility.IsToday(missionInfo.LastTime);
            }
            else
            {
                var err = Utility.GetWebError(msg);
                Debug.Log("error = " + err);
                // An already-claimed reply stores the server's claim time and tells the player.
                // Other errors are only logged.
                if (err == (int)WebError.RewardGot)
                {
                    missionInfo.LastTime = lastTime;
                    UIMessageBox.Create(gameObject, new MessageBoxData()
                    { body = "奖励已经领取，请明天再来", Single = true }, null);
                }
            }

            // The row is shown as finished once the reward is taken today (claimed now or before);
            // after any other failure it keeps its reward button for a retry.
            if (Utility.IsToday(missionInfo.LastTime))
                ShowFull();
        });

        // On a network failure the box offers a retry, which resends the same request, so the
        // reply handler above runs again.
        request.mErrorCallback = () =>
        {
            UIMessageBox.Create(gameObject, new MessageBoxData() { body = "您的网络未连接，无法领奖，请检查您的网络后重试", OKString = "重试" }, n =>
            {
                if (n == MessageBoxData.OK)
                {
                    request.Resend();
                }
            });
        };
    }
}
