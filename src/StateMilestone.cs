/*
 * Shows the mileage milestone path. Each entry activates the object, hides the shared common UI,
 * wires the return button and rebuilds the view. InitPath first paints all eleven path groups as
 * disabled, then lights the groups the user's mileage qualifies for. SetGroup recolors a group's
 * points and reward, makes the reward open a milestone dialog, and shows the effect only on the
 * next reward to claim. Choosing OK in that dialog runs InitPath again, so the path repaints after
 * a claim.
 */
using UnityEngine;

[AddComponentMenu("UI/State Milestone")]
public class StateMilestone : SceneState
{
    private const int PathNumber = 11;
    private GameObject buttonExit;

    public override void OnEnter()
    {
        gameObject.SetActive(true);

        UIStateManager.share.ShowCommon(false);
        Init();
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    void Init()
    {
        buttonExit = GenericHelper.FindChildByName(this.gameObject, "ButtonReturn");
        // Assigning with = replaces any earlier handler, so running Init on every OnEnter does not
        // stack clicks.
        UIEventListener.Get(buttonExit).onClick = (go) =>
        {
            UIStateManager.share.ToStateMainMenu();
        };

        InitPath();
    }

    void InitPath()
    {
        int userMileages = GameDataMng.UserInfo.Mileages;
        for (int i = 0; i < PathNumber; i++ )
        {
            SetGroup(i, false);
        }

        foreach (var one in Database.instance.milestoneConfigDB.MilestoneConfigData)
        {
            // With nothing claimed yet, only the first config met in enumeration order lights up
            // and the loop stops; for example, Mileages 500 lights the first entry whose
            // condition1 is at most 500.
            if (userMileages >= one.Value.condition1 && GameDataMng.UserInfo.MileageList.Count <= 0)
            {
                SetGroup(one.Key, true);
                break;
            }
            else if (userMileages >= one.Value.condition1
                     && (GameDataMng.UserInfo.MileageList.ContainsKey(one.Key - 1)
                         || GameDataMng.UserInfo.MileageList.ContainsKey(one.Key)))
            {
                // Otherwise a met milestone lights when it or the one before it is claimed: with
                // key 2 claimed, groups 2 and 3 light if their condition1 is met.
                SetGroup(one.Key, true);
            }
        }
    }

    void SetGroup(int groupId, bool isEnable)
    {
        GameObject group = GenericHelper.FindChildByName(this.gameObject, "Group" + groupId);
        // Points are named Point plus group plus index, so group 3 looks up Point30 to Point39; a
        // missing group ends the loop at once.
        for (int i = 0; i < 10; i++)
        {
            if (null != group)
            {
                GameObject point = GenericHelper.FindChildByName(group, "Point" + groupId + i);
                if (null != point)
                {
                    point.GetComponent<UISprite>().spriteName = isEnable ? "pointEnable" : "pointDisable";
                }
            }
            else
            {
                break;
            }
        }

        GameObject reward = GenericHelper.FindChildByName(this.gameObject, "Reward" + groupId);
        if (null != reward)
        {
            reward.GetComponent<UISprite>().spriteName = isEnable ? "rewardEnable" : "rewardDisable";
            UIEventListener.Get(reward).onClick = (go) =>
            {
                UIMilestoneContent.Create(gameObject, groupId, (x) =>
                {
                    if (x == MessageBoxData.OK)
                    {
                        InitPath();
                    }
                });
            };

            GameObject receiveFlag = GenericHelper.FindChildByName(reward, "flag");
            receiveFlag.SetActive(isEnable);

            GameObject effect = GenericHelper.FindChildByName(reward, "Effect");
            if (null != effect)
            {
                if (!isEnable) effect.SetActive(false);
                else
                {
                    MilestoneConfig config = Database.instance.milestoneConfigDB.GetMilestoneConfig(groupId);
                    if (GameDataMng.UserInfo.Mileages >= config.condition1 && !GameDataMng.UserInfo.MileageList.ContainsKey(config.id))
                    {
                        // The effect marks the next reward to claim: met and unclaimed, and either
                        // the first (id 0) or one whose predecessor is claimed and whose successor
                        // is not.
                        if (config.id == 0 || (GameDataMng.UserInfo.MileageList.ContainsKey(config.id - 1) && !GameDataMng.UserInfo.MileageList.ContainsKey(config.id + 1)))
                        {
                            effect.SetActive(true);
                        }
                    }
                }
            }
        }
    }
}
