/*
 * Shows and upgrades the role selected in GameRuntimeData.currentSelectPeople. Every entry wires
 * the return, upgrade and max buttons and calls SetAllProps. SetAllProps reads the role's RoleInfo
 * to fill the name, picture, level, four stat rows with sliders, the max-upgrade cost and the
 * price of the next upgrade. An upgrade paid in gold is applied locally, while diamond upgrades
 * and upgrade-to-max go through a web request and change the level only when the reply reports
 * success. After each successful change SetAllProps runs again; on failure the code prompts for
 * diamonds, loads the role's data from the reply, or relocks the role.
 */
using System;
using System.Globalization;
using UnityEngine;

public class StateRoleUpgrade : SceneState
{
    GameObject Prop1;
    GameObject Prop2;
    GameObject Prop3;
    GameObject Prop4;
    GameObject buttonReturn;
    GameObject buttonUpgrade;
    GameObject buttonMax;
    GameObject MaxPicture;

    bool m_start = false;

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        // Calls init rather than the guarded Init, so the buttons are rewired and every stat is
        // refreshed on each entry.
        init();

    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    void Init()
    {
        if (m_start) return;
        m_start = true;
        init();
    }

    void init()
    {
        buttonReturn = GenericHelper.FindChildByName(this.gameObject, "ButtonReturn");
        buttonUpgrade = GenericHelper.FindChildByName(this.gameObject, "ButtonUpgrade");
        buttonMax = GenericHelper.FindChildByName(this.gameObject, "ButtonMAX");
        MaxPicture = GenericHelper.FindChildByName(this.gameObject, "SpriteMAX");

        UIEventListener.Get(buttonReturn).onClick = OnReturnCharacter;
        UIEventListener.Get(buttonUpgrade).onClick = OnButtonUpgrade;
        UIEventListener.Get(buttonMax).onClick = OnButtonRoleMax;

        SetAllProps();
    }

    void SetAllProps()
    {
        RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);
        // At max level the upgrade button is hidden; further down the max button is hidden as well
        // and the MAX sprite is shown.
        buttonUpgrade.SetActive(!roleInfo.IsMaxLevel());

        // The max button's label shows the diamond cost of going straight to max level.
        GenericHelper.FindChildByName(buttonMax, "Label").GetComponent<UILabel>().text = roleInfo.GetMaxCost().ToString();

        GameObject ElementSet = GenericHelper.FindChildByName(this.gameObject, "Item");
        // The role name label sits under the same parent as Item, so it is looked up from Item's
        // parent.
        GenericHelper.FindChildByName(ElementSet.transform.parent.gameObject, "LabelRoleName").GetComponent<UILabel>().text = roleInfo.GetNameUI();
        GenericHelper.FindChildByName(ElementSet, "Picture").GetComponent<UISprite>().spriteName = roleInfo.GetName();
        if (!isMaxValue())
        {
            // The level labels read, for example, "LV3" and "/10" for level 3 of 10.
            GenericHelper.FindChildByName(ElementSet, "LabelMaxLevel").GetComponent<UILabel>().text = "/" + roleInfo.GetMaxLevel();
            GenericHelper.FindChildByName(ElementSet, "LabelCurrentLevel").GetComponent<UILabel>().text = "LV" + roleInfo.Level;

            MaxPicture.SetActive(false);
            buttonMax.SetActive(true);
        }
        else
        {
            GenericHelper.FindChildByName(ElementSet, "LabelMaxLevel").GetComponent<UILabel>().text = "/" + roleInfo.GetMaxLevel();
            GenericHelper.FindChildByName(ElementSet, "LabelCurrentLevel").GetComponent<UILabel>().text = "LV" + roleInfo.Level;

            MaxPicture.SetActive(true);
            buttonMax.SetActive(false);
        }

        Prop4 = GenericHelper.FindChildByName(ElementSet, "Prop4");
        if (!isMaxValue())
        {
            // F1 formats the bonus with one decimal, so 12.5 shows as "12.5%" beside "/max%".
            SetProps(Prop4, roleInfo.GetExpAdd().ToString("F1") + "%", "/" + roleInfo.GetExpAddMax() + ("%").ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            SetProps(Prop4, roleInfo.GetExpAdd().ToString("F1") + "%", "/" + roleInfo.GetExpAddMax() + ("%").ToString(CultureInfo.InvariantCulture));
        }
        GenericHelper.FindChildByName(ElementSet, "Progress Bar4").GetComponent<UISlider>().value = roleInfo.GetExpAdd() / roleInfo.GetExpAddMax();

        Prop2 = GenericHelper.FindChildByName(ElementSet, "Prop2");
        if (!isMaxValue())
        {
            SetProps(Prop2, roleInfo.GetArmor().ToString(CultureInfo.InvariantCulture), "/" + roleInfo.GetArmorMax().ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            SetProps(Prop2, roleInfo.GetArmor().ToString(CultureInfo.InvariantCulture), "/" + roleInfo.GetArmorMax().ToString(CultureInfo.InvariantCulture));
        }
        // Casting the max to float keeps the division fractional: armor 30 of 120 gives a slider
        // value of 0.25.
        GenericHelper.FindChildByName(ElementSet, "Progress Bar2").GetComponent<UISlider>().value = roleInfo.GetArmor() / (float)roleInfo.GetArmorMax();

        Prop1 = GenericHelper.FindChildByName(ElementSet, "Prop1");
        if (!isMaxValue())
        {
            SetProps(Prop1, roleInfo.GetHp().ToString(CultureInfo.InvariantCulture), "/" + roleInfo.GetHpMax().ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            SetProps(Prop1, roleInfo.GetHp().ToString(CultureInfo.InvariantCulture), "/" + roleInfo.GetHpMax().ToString(CultureInfo.InvariantCulture));
        }
        GenericHelper.FindChildByName(ElementSet, "Progress Bar1").GetComponent<UISlider>().value = roleInfo.GetHp() / (float)roleInfo.GetHpMax();

        Prop3 = GenericHelper.FindChildByName(ElementSet, "Prop3");
        if (!isMaxValue())
        {
            SetProps(Prop3, roleInfo.GetScoreAdd() + "%", "/" + roleInfo.GetScoreAddMax() + ("%").ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            SetProps(Prop3, roleInfo.GetScoreAdd().ToString(CultureInfo.InvariantCulture) + "%", "/" + roleInfo.GetScoreAddMax() + ("%").ToString(CultureInfo.InvariantCulture));
        }
        GenericHelper.FindChildByName(ElementSet, "Progress Bar3").GetComponent<UISlider>().value = roleInfo.GetScoreAdd() / roleInfo.GetScoreAddMax();

        int itemId, price;
        GameObject priceIcon = GenericHelper.FindChildByName(buttonUpgrade, "Sprite");
        GameObject priceLabel = GenericHelper.FindChildByName(buttonUpgrade, "Label");
        // The upgrade price comes as an item id and an amount. The id picks the currency icon from
        // ItemConfig; an unknown id only logs an error and leaves the old icon and price in place.
        roleInfo.GetUpgradePrice(out itemId, out price);
        ItemConfig itemConfig;
        if (GameDataMng.GameInfo.ItemConfig.TryGetValue(itemId, out itemConfig) && itemConfig != null)
        {
            priceIcon.GetComponent<UISprite>().spriteName = itemConfig.Image;
            priceLabel.GetComponent<UILabel>().text = price.ToString();
        }
        else
        {
            Debug.LogError("cannot find item by id: " + itemId);
        }
    }

    void SetProps(GameObject prop, string oldValue, string newValue)
    {
        // Each stat row holds LabelOld for the current value and LabelNew for the "/max" text
        // passed in.
        GameObject oldLabel = GenericHelper.FindChildByName(prop, "LabelOld");
        oldLabel.GetComponent<UILabel>().text = oldValue;
        GameObject newLabel = GenericHelper.FindChildByName(prop, "LabelNew");
        newLabel.GetComponent<UILabel>().text = newValue;
    }

    bool isMaxValue()
    {
        RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);
        // Reads the selected role again on each call; a level at or above GetMaxLevel counts as
        // maxed.
        return roleInfo.Level >= roleInfo.GetMaxLevel();
    }

    /// <summary>
    /// 升级
    /// </summary>
    void OnButtonUpgrade(GameObject go)
    {
        // The price is read again here rather than taken from the labels, so it matches the role's
        // current level.
        RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);
        int itemId, price;
        roleInfo.GetUpgradePrice(out itemId, out price);
        ItemConfig itemConfig;
        if (GameDataMng.GameInfo.ItemConfig.TryGetValue(itemId, out itemConfig) && itemConfig != null)
        {
            //检查消耗品
            bool enoughtItem = false;
            // Only gold and diamond costs are checked; any other item id leaves enoughtItem false
            // and shows the shortage message.
            if (itemId == (int)ItemConfig.ItemID.Money)
            {
                enoughtItem = GameDataMng.UserInfo.Gold >= price;
            }
            else if (itemId == (int)ItemConfig.ItemID.Diamond)
            {
                enoughtItem = GameDataMng.UserInfo.Diamond >= price;
            }
            if (!enoughtItem)
            {
                MessageBoxData data = new MessageBoxData();
                data.body = itemConfig.Name + "不足";
                data.Single = true;
                // The shortage message box is parented to the clicked button's parent, and its
                // callback does nothing.
                UIMessageBox.Create(go.transform.parent.gameObject, data, (n) =>
                {

                });
            }
            else
            {
                if (itemId == (int)ItemConfig.ItemID.Money)
                {
                    // Gold upgrades skip the server: the gold is spent, a level is added, and both
                    // the common UI and this screen are refreshed.
                    GameDataMng.UserInfo.UseGold(price);
                    roleInfo.AddOneLevel();
                    UIStateManager.share.ShowCommon(true);
                    SetAllProps();
                }
                else if (itemId == (int)ItemConfig.ItemID.Diamond)
                {
                    // Sends the role's id, current level and stored upgrade item and price; the
                    // local level changes only in the success branch.
                    WebRequestHelper.RoleUpgrade(roleInfo.ID, roleInfo.Level, price, roleInfo.UpgradeItem, roleInfo.UpgradePrice, (msg) =>
                    {
                        if (Utility.WebSucceed(msg))
                        {
                            roleInfo.AddOneLevel();
                            UIStateManager.share.ShowCommon(true);
                            SetAllProps();
                        }
                        else
                        {
                            int error = Utility.GetWebError(msg);
                            Debug.Log("error = " + error);
                            // A diamond shortage reported by the server opens the shared
                            // not-enough-diamond prompt on this screen.
                            if (error == (int)WebError.NotEnoughDiamond)
                            {
                                Utility.NotEnoughDiamond(gameObject);
                            }
                            else if (error == (int)WebError.InfoError)
                            {
                                // On InfoError the reply carries the server's level, UpgradeItem
                                // and UpgradePrice, which overwrite the local role; the screen
                                // refreshes when the message box closes.
                                int level = (int)msg["level"];
                                int UpgradeItem = (int)msg["UpgradeItem"];
                                int UpgradePrice = (int)msg["UpgradePrice"];

                                roleInfo.UpgradeItem = UpgradeItem;
                                roleInfo.UpgradePrice = UpgradePrice;
                                roleInfo.Level = level;

                                MessageBoxData data = new MessageBoxData();
                                data.body = "您的角色信息有误";
                                data.Single = true;
                                UIMessageBox.Create(this.gameObject, data, (n) =>
                                {
                                    SetAllProps();
                                });
                            }
                            else if (error == (int)WebError.NotUnlock)
                            {
                                OnErrorUnlock(roleInfo);
                            }
                        }
                    });
                }
            }
        }
        else
        {
            Debug.LogError("Cannot find item by id " + itemId);
        }
    }

    void OnReturnCharacter(GameObject go)
    {
        // Returns to whichever state was active before this one.
        mStateParent.ToStateLast();
    }

    void OnButtonRoleMax(GameObject go)
    {
        RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);
        // Diamonds are checked locally first; if there are too few, the player goes to the charge
        // state and no request is sent.
        if (GameDataMng.UserInfo.Diamond >= roleInfo.GetMaxCost())
        {
            WebRequestHelper.RoleUpgradeToMax(roleInfo.ID, roleInfo.GetMaxCost(), (msg) =>
             {
                 if (Utility.WebSucceed(msg))
                 {
                     // Success sets the level straight to GetMaxLevel instead of adding levels one
                     // at a time.
                     roleInfo.Level = roleInfo.GetMaxLevel();
                     UIStateManager.share.ShowCommon(true);
                     SetAllProps();
                 }
                 else
                 {
                     int error = Utility.GetWebError(msg);
                     Debug.Log("error = " + error);
                     if (error == (int)WebError.NotEnoughDiamond)
                     {
                         Utility.NotEnoughDiamond(gameObject);
                     }
                     else if (error == (int)WebError.NotUnlock)
                     {
                         OnErrorUnlock(roleInfo);
                     }
                 }
             });
        }
        else
        {
            UIStateManager.share.ToStateCharge(2);
        }
    }

    private void OnErrorUnlock(RoleInfo roleInfo)
    {
        // A NotUnlock reply relocks the role locally, and closing the message returns to the
        // previous state through OnReturnCharacter.
        roleInfo.Lock();
        MessageBoxData data = new MessageBoxData();
        data.body = "请先解锁该角色";
        UIMessageBox.Create(this.gameObject, data, (n) =>
        {
            OnReturnCharacter(null);
        });
    }

}
