/*
 * Shows item rewards one at a time in a popup loaded from a prefab. Callers Create it, may Init a
 * close callback, AddItem entries, then call ShowReward. Each click on the mask shows the next
 * entry, and the click after the last entry closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardShow : MonoBehaviour
{
    public class RewardInfo_Show
    {
        public string ItemIcon;
        public string Name;
        public int Count;
    }

    private GameObject mMainObj;
    private GameObject mBtnMask;
    private UILabel mLabelDesc;
    private UISprite mSpriteItem;
    private Action mCallback;
    private int mIndex;
    private List<RewardInfo_Show> mRewardInfo = new List<RewardInfo_Show>();

    /// <summary>
    /// Loads the prefab from Resources and adds the component at runtime, so the UI fields stay
    /// unset until ShowReward calls CreateUI.
    /// </summary>
    public static RewardShow Create(GameObject parent)
    {
        GameObject obj = Resources.Load<GameObject>("UI/Prefab/ui_rewardShow");
        GameObject go = NGUITools.AddChild(parent, obj);
        RewardShow rw = go.AddComponent<RewardShow>();
        return rw;
    }

    private void CreateUI()
    {
        mBtnMask = GenericHelper.FindChildByName(this.gameObject, "Mask", true);
        mMainObj = GenericHelper.FindChildByName(this.gameObject, "MainObj", true);
        GameObject obj = GenericHelper.FindChildByName(mMainObj, "Panel_Item", true);
        mLabelDesc = GenericHelper.FindChildWidgetByName<UILabel>(obj, "Desc", true);
        mSpriteItem = GenericHelper.FindChildWidgetByName<UISprite>(obj, "ItemIcon", true);
    }

    public void Init(Action callback)
    {
        mCallback = callback;
    }

    /// <summary>
    /// IDs with no item config are skipped, so the list can be shorter than the reward.
    /// </summary>
    public void AddItem(int id, int count)
    {
        ItemConfig item = GameDataMng.GameInfo.FindItem(id);
        if (item != null)
        {
            RewardInfo_Show info = new RewardInfo_Show
            {
                ItemIcon = item.Image,
                Name = item.Name,
                Count = count,
            };
            mRewardInfo.Add(info);
        }
    }

    private void AddRewardInfo(BagReward reward)
    {
        if (reward.Items.Count > 0)
        {
            foreach (KeyValuePair<int, int> kvp in reward.Items)
            {
                AddItem(kvp.Key, kvp.Value);
            }
        }
    }

    /// <summary>
    /// mIndex points at the next entry to show. With two entries, ShowReward shows entry 0, the
    /// first click shows entry 1, and the second click closes the popup.
    /// </summary>
    private void OnBtnMask(GameObject go)
    {
        if (mIndex >= mRewardInfo.Count)
        {
            OnLeave();
            return;
        }
        SetRewardInfo(mRewardInfo[mIndex++]);
    }

    private void OnLeave()
    {
        // Destroy takes effect at the end of the frame, so the callback still runs from a live
        // object.
        UnityEngine.Object.Destroy(this.gameObject);
        if (mCallback != null)
        {
            mCallback();
        }
    }

    private void SetRewardInfo(RewardInfo_Show info)
    {
        string desc = string.Empty;
        mMainObj.SetActive(true);
        mLabelDesc.text = string.Format("{0} x{1}", info.Name, info.Count) + desc;
        mSpriteItem.gameObject.SetActive(true);
        mSpriteItem.spriteName = info.ItemIcon;
    }

    /// <summary>
    /// Needs at least one entry: it indexes the list directly, so an empty list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void ShowReward()
    {
        CreateUI();
        mMainObj.SetActive(true);
        UIEventListener.Get(mBtnMask).onClick = OnBtnMask;
        SetRewardInfo(mRewardInfo[mIndex++]);
    }
}
