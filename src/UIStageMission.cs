/*
 * Shows a stage's mission popup on an existing panel and reports the player's choice. Create
 * builds a host object, finds the panel under the parent's root, and stores the stage id and
 * callback. Start then fills the remaining-tries label, condition lines, energy cost and
 * first-clear rewards, and wires both buttons. Cancel or Acquire hides the panel, passes
 * MessageBoxData.Cancel or OK to the callback, and destroys the host. Acquire also records the
 * stage as selected. Start sets the static isBossStage flag from the first condition.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

public class UIStageMission : MonoBehaviour
{
    public GameObject mRoot;
    public int mStageId;
    public System.Action<int> mCallback;
    StageMissionInfo playStageInfo;
    public static bool isBossStage = false;
    public static UIStageMission Create(GameObject parent, int stageId, Action<int> callback)
    {
        var topWindow = new GameObject();
        topWindow.name = "StageMissionMessageBox";
        UIStageMission obj = topWindow.AddComponent<UIStageMission>();
        obj.mRoot = GenericHelper.FindChildByName(parent.transform.root.gameObject, "Panel - StageMission");
        obj.mStageId = stageId;
        obj.mCallback = callback;

        return obj;
    }

    void Start()
    {
        GameObject goReward = GenericHelper.FindChildByName(mRoot, "Reward");
        GameObject goCondition = GenericHelper.FindChildByName(mRoot, "Condition");
        GameObject goCancel = GenericHelper.FindChildByName(mRoot, "ButtonCancel");
        GameObject goAcquire = GenericHelper.FindChildByName(mRoot, "ButtonAcquire");
        GameObject goEnergy = GenericHelper.FindChildByName(mRoot, "LabelEnergy");
        GameObject goName = GenericHelper.FindChildByName(mRoot, "Name");
        GameObject goCondition1 = GenericHelper.FindChildByName(goCondition , "Label1");
        GameObject goCondition2 = GenericHelper.FindChildByName(goCondition, "Label2");
        GameObject goCondition3 = GenericHelper.FindChildByName(goCondition , "Label3");
        GameObject goTimes = GenericHelper.FindChildByName(mRoot, "LabelTimes");
        // Labels 2 and 3 start visible; the condition loop below hides the ones it does not need.
        goCondition2.SetActive(true);
        goCondition3.SetActive(true);
        GameObject goReward1 = GenericHelper.FindChildByName(goReward, "Label1");
        GameObject goReward2 = GenericHelper.FindChildByName(goReward, "Label2");

        goTimes.GetComponent<UILabel>().text = string.Format("今日剩余 {0} 次", GameDataMng.UserInfo.StageMissionTimes(mStageId));

        playStageInfo = GameDataMng.UserInfo.GetStageMissionInfo(mStageId);
        // The acquire button is shown only when the stage info's locked value equals 1.
        if (playStageInfo.locked == 1)
        {
            goAcquire.SetActive(true);
        }
        else
        {
            goAcquire.SetActive(false);
        }

        StageMissionDB stageMissionDB = GameDataMng.GameInfo.StageMissionConfigs[mStageId];
        List<StageMissionConfig> conditions = stageMissionDB.stageMission;
        // Up to three conditions fill labels 1 to 3, and any beyond the third get no label. The
        // first condition decides the boss flag: a positive time gives a ×5 energy label,
        // otherwise ×1.
        for (int i = 0; i < conditions.Count; i++)
        {
            if (i == 0)
            {
                goCondition1.GetComponent<UILabel>().text = conditions[i].description;
                if (conditions[i].time > 0)
                {
                    isBossStage = true;
                    goEnergy.GetComponent<UILabel>().text = "×5";
                }
                else
                {
                    isBossStage = false;
                    goEnergy.GetComponent<UILabel>().text = "×1";
                }
            }
            else if (i == 1)
            {
                goCondition2.GetComponent<UILabel>().text = conditions[i].description;
            }
            else if (i == 2)
            {
                goCondition3.GetComponent<UILabel>().text = conditions[i].description;
            }

            // With one condition the loop breaks after its first pass, hiding labels 2 and 3. With
            // two, label 3 is hidden. With none, the loop never runs and both stay visible.
            if (conditions.Count == 1)
            {
                goCondition2.SetActive(false);
                goCondition3.SetActive(false);
                break;
            }
            else if (conditions.Count == 2)
            {
                goCondition3.SetActive(false);
            }
        }

        StageConfig stageConfig = GameDataMng.GameInfo.StageFiniteConfigs[mStageId];
        Dictionary<int, int> reward = stageConfig.firstReward;
        // Only reward keys 1 and 2 are shown. A missing key leaves its label text as it was.
        foreach (var kvp in reward)
        {
            if (kvp.Key == 1)
            {
                goReward1.GetComponent<UILabel>().text = "×" + kvp.Value.ToString();
            }
            if (kvp.Key == 2)
            {
                goReward2.GetComponent<UILabel>().text = "×" + kvp.Value.ToString();
            }
        }

        mRoot.SetActive(true);

        UIEventListener.Get(goCancel).onClick = go =>
        {
            mRoot.SetActive(false);
            if (mCallback != null)
                mCallback(MessageBoxData.Cancel);
            DestroyMe();
        };

        UIEventListener.Get(goAcquire).onClick = OnButtonAcquire;
        goName.GetComponentInChildren<UILabel>().text = string.Format("第{0}关", mStageId);
    }

    /// <summary>
    /// Strips every digit from str and inserts num where the first digit was. For example, ("Kill
    /// 25 foes", 3) gives "Kill 3 foes". With no digit, num goes at the front.
    /// </summary>
    string StrNum(string str, int num)
    {
        int index = 0;
        for (int i = 0; i < str.Length; i++)
        {
            if ('0' <= str[i] && str[i] <= '9')
            {
                index = i;
                break;
            }
        }

        var replaceStr = Regex.Replace(str, @"\d", string.Empty);
        replaceStr = replaceStr.Insert(index, num.ToString());
        return replaceStr;
    }

    public void OnButtonAcquire(GameObject go)
    {
        // The stage is recorded before the callback runs, so the callback can already read the
        // selection.
        GameDataMng.UserInfo.StageIdSelected = mStageId;
        mRoot.SetActive(false);
        if (mCallback != null)
            mCallback(MessageBoxData.OK);
        DestroyMe();
    }

    public void DestroyMe()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
