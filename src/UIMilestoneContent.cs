/*
 * Shows a milestone reward dialog in a shared panel found under the parent's scene root. Start
 * fills the condition text and the reward slots from the milestone config, and shows the acquire
 * button only when the milestone can be claimed. Acquiring records the claim, grants the rewards
 * and reports OK; cancel reports Cancel. Either way the helper object is destroyed.
 */
using System;
using UnityEngine;

public class UIMilestoneContent : MonoBehaviour {

    const string conditionName = "累计奔跑{0}米";

    public GameObject mRoot;

    public int mMileageId;

    public static UIMilestoneContent Create(GameObject parent, int MilesageId, Action<int> callback) {
        GameObject go = new GameObject();
        go.name = "MilestoneMessageBox";
        UIMilestoneContent content = go.AddComponent<UIMilestoneContent>();
        content.mRoot = GenericHelper.FindChildByName(parent.transform.root.gameObject, "Panel - MilesContent", true);
        content.mMileageId = MilesageId;
        content.mCallback = callback;
        return content;
    }

    void Start() {
        GameObject reward = GenericHelper.FindChildByName(mRoot, "Reward", true);
        GameObject condition = GenericHelper.FindChildByName(mRoot, "Condition", true);
        GameObject buttonCancel = GenericHelper.FindChildByName(mRoot, "ButtonCancel", true);
        GameObject buttonAcquire = GenericHelper.FindChildByName(mRoot, "ButtonAcquire", true);
        mRoot.SetActive(true);
        buttonAcquire.SetActive(false);
        UIEventListener.Get(buttonCancel).onClick = delegate(GameObject go) {
                mRoot.SetActive(false);
                if (mCallback != null) {
                    mCallback(MessageBoxData.Cancel);
                }
                DestroyMe();
            };

        UIEventListener.Get(buttonAcquire).onClick = OnButtonAcquire;
        MilestoneConfig config = Database.instance.milestoneConfigDB.GetMilestoneConfig(mMileageId);
        if (config != null) {
            GameObject content = GenericHelper.FindChildByName(condition, "Content", true);
            if (content != null) {
                // Formats the running-distance condition with config.condition1 metres.
                content.GetComponent<UILabel>().text = string.Format(conditionName, config.condition1);
            }
            // Fills the slots Item1, Item2 and so on in order; a missing slot is skipped, and the
            // ItemConfig lookup expects every rewardType to exist.
            for (int i = 0; i < config.rewardType.Count; i++) {
                if (reward != null) {
                    GameObject item = GenericHelper.FindChildByName(reward, string.Format("Item{0}", i + 1), true);
                    if (item != null) {
                        GameObject image = GenericHelper.FindChildByName(item, "reward", true);
                        ItemConfig ic = GameDataMng.GameInfo.ItemConfig[config.rewardType[i]];
                        // The sprite name is the item image name, an underscore and the slot
                        // index, so slot 0 of image X uses X_0.
                        image.GetComponent<UISprite>().spriteName = string.Format("{0}_{1}",ic.Image, i);
                        GameObject numberObject = GenericHelper.FindChildByName(item, "number", true);
                        numberObject.GetComponent<UILabel>().text = string.Format("{0}", config.rewardNumber[i]);
                    }

                }
            }

            // Claimable needs enough mileage, no prior claim, and for any id above 0 a claim on
            // the previous id; id 3 therefore needs id 2 claimed first.
            if (GameDataMng.UserInfo.Mileages >= config.condition1 && !GameDataMng.UserInfo.MileageList.ContainsKey(config.id)) {
                if (config.id == 0 || GameDataMng.UserInfo.MileageList.ContainsKey(config.id - 1)) {
                    buttonAcquire.SetActive(true);
                }
            }
        }
    }

    public Action<int> mCallback;

    public void OnButtonAcquire(GameObject go) {
        // The button shows only when this id is unclaimed, so Add does not meet a duplicate key.
        // The timestamp uses the invariant culture so it reads the same on every locale.
        GameDataMng.UserInfo.MileageList.Add(mMileageId, DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        MilestoneConfig config = Database.instance.milestoneConfigDB.GetMilestoneConfig(mMileageId);
        // Grants rewardNumber[i] of rewardType[i] for each pair; the two lists are read as
        // parallel.
        for (int i = 0; i < config.rewardNumber.Count; i++) {
            GameDataMng.UserInfo.AddItem(config.rewardType[i], config.rewardNumber[i]);
        }
        mRoot.SetActive(false);
        if (mCallback != null) {
            mCallback(MessageBoxData.OK);
        }
        DestroyMe();
    }

    public void DestroyMe() {
        Destroy(gameObject);
    }
}
