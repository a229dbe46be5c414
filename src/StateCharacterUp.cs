/*
 * Drives the role detail screen: on each entry it finds UI children by name, wires button clicks,
 * fills the stat labels and bars for the role in GameRuntimeData.currentSelectPeople, spawns that
 * role's model with its selected weapon, and builds a row of five outfit entries. Every purchase
 * path (level up, jump to max level, buy a locked role) changes the RoleInfo and then calls
 * SetAllProps again to redraw the panel from it. Gold spends are applied locally, while diamond
 * spends go through WebRequestHelper and only change the role inside the reply callback. OnLeave
 * destroys the spawned model and outfit entries, which the next OnEnter builds again.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using LitJson;


public class StateCharacterUp : SceneState
{
    /// <summary>
    /// Found from the scene root rather than under this object, so it is shown in OnEnter and
    /// hidden in OnLeave alongside this panel.
    /// </summary>
    GameObject MainBackground;

    /// <summary>
    /// Outfit entries cloned in InitClothesList; index 0 is the starting outfit, and OnSelectState
    /// compares the clicked object against these entries.
    /// </summary>
    List<GameObject> clothesList = new List<GameObject>();

    /// <summary>
    /// Stat rows looked up in SetAllProps: Prop1 holds HP, Prop2 armor, Prop3 the score bonus and
    /// Prop4 the experience bonus.
    /// </summary>
    GameObject Prop1;
    GameObject Prop2;
    GameObject Prop3;
    GameObject Prop4;

    GameObject buttonReturn;
    GameObject buttonUpgrade;
    GameObject buttonMax;
    GameObject buttonBuyRole;

    GameObject MaxPicture;
    GameObject roleIntr;
    GameObject roleAllSlider;

    GameObject spritePrice;
    GameObject labelPrice;
    GameObject maskOne;
    GameObject maskTwo;

    GameObject characterPiot;
    GameObject uiCharater;

    /// <summary>
    /// Standby clip names indexed by WeaponData.typeId in ShowCharater, so typeId has to be 0, 1 or
    /// 2.
    /// </summary>
    readonly string[] ANIMATION_NAME = {
        "SH_Standby",
        "BH_Standby",
        "SPH_Standby"
    };

    /// <summary>
    /// Weapon instances kept so ClearWeapon can destroy them before new ones are attached.
    /// </summary>
    private GameObject weaponLeft;
    private GameObject weaponRight;

    private GameObject objGrid;
    private GameObject objTemplate;

    /// <summary>
    /// Tint written to the material of the first skinned mesh on the role model and of the first
    /// mesh on each attached weapon.
    /// </summary>
    private Color color = new Color(0.5882353f, 0.5882353f, 0.5882353f);
    /// <summary>
    /// Layer given to the spawned model and its weapons through GenericHelper.SetLayer.
    /// </summary>
    private string layer = "ModelUI";

    /// <summary>
    /// Guards Init so its body runs once; OnEnter calls init directly instead, so the screen is
    /// rebuilt on every entry.
    /// </summary>
    private bool m_start = false;

    /// <summary>
    /// Intro texts indexed directly by the selected role id in SetAllProps, so only ids 0 to 2 have
    /// an entry.
    /// </summary>
    readonly string[] roleInfor = { "合金战队队长，坚毅忠诚的面孔衬托着他钢铁般强悍的身躯。碾压是他对待敌人的唯一方式。",
    "战队中的萝莉美女，身材娇小但是非常灵活敏捷。平时喜欢抛飞吻，可是听说被她抛过飞吻的人再也有活着出现。",
    "合金战队的先锋战士。性格开朗，是一个非常阳光的大男孩可一拿起枪就立刻变得沉着冷静甚至有点可怕。"};

    /// <summary>
    /// init runs on every entry, so the model, weapons and outfit row always match whichever role
    /// is selected at that moment.
    /// </summary>
    public override void OnEnter()
    {
        gameObject.SetActive(true);
        init();   
        MainBackground.SetActive(true);
    }

    /// <summary>
    /// Destroying the model and outfit entries here pairs with init creating them afresh on each
    /// entry; without it old entries would pile up in the grid.
    /// </summary>
    public override void OnLeave()
    {
        MainBackground.SetActive(false);
        gameObject.SetActive(false);

        // The weapons are attached under hand objects inside this model, so they are destroyed
        // with it.
        GameObject.Destroy(uiCharater);

        clearClothList();
    }

    void Init()
    {
        if (m_start)
            return;

        m_start = true;

        init();
    }

    /// <summary>
    /// Looks up every control by name, hides both outfit masks, wires clicks, then fills the stats,
    /// spawns the model and builds the outfit row. The lookups must come first because SetAllProps
    /// and the click handlers read these fields.
    /// </summary>
    void init()
    {
        MainBackground = GenericHelper.FindChildByName(gameObject.transform.root.gameObject, "RoleInfoBG", true);

        buttonReturn = GenericHelper.FindChildByName(gameObject, "Button - Return", true);
        buttonUpgrade = GenericHelper.FindChildByName(gameObject, "ButtonUpgrade", true);
        buttonMax = GenericHelper.FindChildByName(gameObject, "ButtonMAX", true);

        MaxPicture = GenericHelper.FindChildByName(gameObject, "SpriteMAX", true);
        roleIntr = GenericHelper.FindChildByName(gameObject, "roleIntrLabel", true);

        buttonBuyRole = GenericHelper.FindChildByName(gameObject, "Button - RoleBuy", true);
        roleAllSlider = GenericHelper.FindChildByName(gameObject, "UnlockHide", true);
        maskOne = GenericHelper.FindChildByName(gameObject, "SpriteMask", true);
        maskTwo = GenericHelper.FindChildByName(gameObject, "LabelExpect", true);
        // Masks start hidden; OnSelectState shows them only when an outfit other than the first is
        // picked.
        maskOne.SetActive(false);
        maskTwo.SetActive(false);
        // Plain assignment replaces any earlier handler, so re-running init on each entry does not
        // stack click callbacks.
        UIEventListener.Get(buttonReturn).onClick = OnReturnCharacter;
        UIEventListener.Get(buttonUpgrade).onClick = OnButtonUpgrade;
        UIEventListener.Get(buttonMax).onClick = OnButtonRoleMax;
        UIEventListener.Get(buttonBuyRole).onClick = OnBuyRole;

        SetAllProps();

        InitCharacterModel();

        InitClothesList();
    }


    /// <summary>
    /// Redraws the whole panel from the current RoleInfo and is called again after every successful
    /// purchase. It first restores the unlocked-role layout, then narrows it: the upgrade button
    /// hides at max level, the MAX button and MAX picture swap according to isMaxValue, and a
    /// locked role finally switches to the buy button with its price.
    /// </summary>
    void SetAllProps()
    {
        buttonUpgrade.SetActive(true);
        buttonMax.SetActive(true);
        
        roleAllSlider.SetActive(true);
        buttonBuyRole.SetActive(false);

        int playerId = GameRuntimeData.currentSelectPeople;

        RoleInfo playerOne = GameDataMng.UserInfo.GetOneRoleInfo(playerId);

        // Role 2 is exempt from the unlock requirement, as in OnBuyRole, so the hint only shows
        // for other locked roles.
        if (playerId != 2 && !playerOne.IsUnLock()) {
            roleIntr.GetComponent<UILabel>().text = "至少拥有一个满级角色才可以解锁"; 
            roleIntr.SetActive(true);
        } else {
            roleIntr.SetActive(false);
        }

        // Hidden once the role is at max level; nothing later in this method shows it again.
        buttonUpgrade.SetActive(!playerOne.IsMaxLevel());

        // The MAX button shows the same cost that OnButtonRoleMax checks against diamonds and
        // sends to the server.
        GenericHelper.FindChildByName(buttonMax, "Label", true).GetComponent<UILabel>().text = playerOne.GetMaxCost().ToString();


        // Container of the level labels, the four stat rows and their progress bars.
        GameObject prob = GenericHelper.FindChildByName(gameObject, "Item", true);
        GenericHelper.FindChildByName(gameObject, "roleName", true).GetComponent<UILabel>().text = playerOne.GetNameUI();

        GenericHelper.FindChildByName(gameObject, "roleIntroduceLabel", true).GetComponent<UILabel>().text = roleInfor[playerId];

        // Below max level the MAX button stays and the MAX picture hides; at max level the two
        // swap.
        if (!isMaxValue()) {

            GenericHelper.FindChildByName(prob, "LabelMaxLevel", true).GetComponent<UILabel>().text = "/" + playerOne.GetMaxLevel();
            GenericHelper.FindChildByName(prob, "LabelCurrentLevel", true).GetComponent<UILabel>().text = "LV" + playerOne.Level;

            MaxPicture.SetActive(false);
            buttonMax.SetActive(true);
        } else {
            GenericHelper.FindChildByName(prob, "LabelMaxLevel", true).GetComponent<UILabel>().text = "/" + playerOne.GetMaxLevel();
            GenericHelper.FindChildByName(prob, "LabelCurrentLevel", true).GetComponent<UILabel>().text = "LV" + playerOne.Level;

            MaxPicture.SetActive(true);
            buttonMax.SetActive(false);
        }


        // A locked role shows no max suffix, and its current-level label reads LV plus the max
        // level, e.g. LV10 when GetMaxLevel returns 10.
        if (!playerOne.IsUnLock()) {
            GenericHelper.FindChildByName(prob, "LabelMaxLevel", true).GetComponent<UILabel>().text = string.Empty;
            GenericHelper.FindChildByName(prob, "LabelCurrentLevel", true).GetComponent<UILabel>().text = "LV" + playerOne.GetMaxLevel();
        }

        // Each stat row gets the current value in LabelOld and the maximum after a slash in
        // LabelNew, and its bar gets current divided by maximum, e.g. 40 HP of 80 shows 40 and /80
        // with the bar at 0.5.
        Prop4 = GenericHelper.FindChildByName(prob, "Prop4", true);
        if (!isMaxValue()) {
            // The F1 format keeps one decimal, so a bonus of 12.34 is shown as 12.3%.
            SetProps(Prop4, playerOne.GetExpAdd().ToString("F1") + "%", "/" + playerOne.GetExpAddMax() + "%"
                .ToString(CultureInfo.InvariantCulture));
                
        } else {
            SetProps(Prop4, playerOne.GetExpAdd().ToString("F1") + "%", "/" + playerOne.GetExpAddMax() + "%"
                .ToString(CultureInfo.InvariantCulture));
        }
            
        GenericHelper.FindChildByName(prob, "Progress Bar4", true).GetComponent<UISlider>().value = playerOne.GetExpAdd() / playerOne.GetExpAddMax();

        Prop2 = GenericHelper.FindChildByName(prob, "Prop2", true);
        if (!isMaxValue()) {
            SetProps(Prop2, playerOne.GetArmor().ToString(CultureInfo.InvariantCulture),
                "/" + playerOne.GetArmorMax().ToString(CultureInfo.InvariantCulture));
        } else {
            SetProps(Prop2, playerOne.GetArmor().ToString(CultureInfo.InvariantCulture),
                "/" + playerOne.GetArmorMax().ToString(CultureInfo.InvariantCulture));
        }    
       
        // The float casts make this a fractional ratio rather than whole-number division.
        GenericHelper.FindChildByName(prob, "Progress Bar2", true).GetComponent<UISlider>().value = (float)playerOne.GetArmor() / (float)playerOne.GetArmorMax();

        Prop1 = GenericHelper.FindChildByName(prob, "Prop1", true);
        if (!isMaxValue()) {
            SetProps(Prop1, playerOne.GetHp().ToString(CultureInfo.InvariantCulture),
                "/" + playerOne.GetHpMax().ToString(CultureInfo.InvariantCulture));
        } else {
            SetProps(Prop1, playerOne.GetHp().ToString(CultureInfo.InvariantCulture),
                "/" + playerOne.GetHpMax().ToString(CultureInfo.InvariantCulture));
        }
      
        GenericHelper.FindChildByName(prob, "Progress Bar1", true).GetComponent<UISlider>().value = (float)playerOne.GetHp() / (float)playerOne.GetHpMax();
        Prop3 = GenericHelper.FindChildByName(prob, "Prop3", true);
        if (!isMaxValue()) {
            SetProps(Prop3, playerOne.GetScoreAdd().ToString()+"%", "/" + playerOne.GetScoreAddMax() + "%"
                .ToString(CultureInfo.InvariantCulture));
        } else {
            SetProps(Prop3, playerOne.GetScoreAdd().ToString(CultureInfo.InvariantCulture) + "%",
                "/" + playerOne.GetScoreAddMax() + "%".ToString(CultureInfo.InvariantCulture));
        }
       
        GenericHelper.FindChildByName(prob, "Progress Bar3", true).GetComponent<UISlider>().value = playerOne.GetScoreAdd() / playerOne.GetScoreAddMax();

        int itemId;
        int amount;
        GameObject spriteUpgrade = GenericHelper.FindChildByName(buttonUpgrade, "Sprite", true);
        GameObject labelUpgrade = GenericHelper.FindChildByName(buttonUpgrade, "Label", true);

        // Fills the upgrade button with the cost item's sprite and amount; an item id missing from
        // ItemConfig only logs an error and leaves the button's previous sprite and text.
        playerOne.GetUpgradePrice(out itemId, out amount);

        ItemConfig item;
        if (GameDataMng.GameInfo.ItemConfig.TryGetValue(itemId, out item) && item != null)
        {
            spriteUpgrade.GetComponent<UISprite>().spriteName = item.Image;
            labelUpgrade.GetComponent<UILabel>().text = amount.ToString();
        }
        else
        {
            Debug.LogError("cannot find item by id: " + itemId);
        }

        // Locked roles swap the upgrade layout for the buy button; a diamond price above zero is
        // shown first, otherwise the gold price, the same choice OnBuyRole makes when paying.
        if (!playerOne.IsUnLock())
        {
            buttonUpgrade.SetActive(false);
            buttonMax.SetActive(false);
            buttonBuyRole.SetActive(true);
            roleAllSlider.SetActive(false);

            spriteUpgrade = GenericHelper.FindChildByName(buttonBuyRole, "Sprite", true);
            labelUpgrade = GenericHelper.FindChildByName(buttonBuyRole, "Labelcost", true);
            if (playerOne.GetPriceDiamond() > 0) {
                spriteUpgrade.GetComponent<UISprite>().spriteName = "diamond";
                labelUpgrade.GetComponent<UILabel>().text = playerOne.GetPriceDiamond().ToString();
            } else {
                spriteUpgrade.GetComponent<UISprite>().spriteName = "money"; 
                labelUpgrade.GetComponent<UILabel>().text = playerOne.GetPriceGold().ToString();
            }
        }
    }

    /// <summary>
    /// Writes the two strings to the LabelOld and LabelNew children of one stat row; SetAllProps
    /// passes the current value and the slash-prefixed maximum.
    /// </summary>
    void SetProps(GameObject prop, string oldValue, string newValue)
    {
        GameObject labelOld;
        labelOld = GenericHelper.FindChildByName(prop, "LabelOld", true);
        labelOld.GetComponent<UILabel>().text = oldValue;

        GameObject labelNew;
        labelNew = GenericHelper.FindChildByName(prop, "LabelNew", true);
        labelNew.GetComponent<UILabel>().text = newValue;
    }

    /// <summary>
    /// Fetches the selected role again and reports whether its level has reached or passed the
    /// maximum, e.g. level 10 of 10 gives true.
    /// </summary>
    bool isMaxValue()
    {
        RoleInfo playerOne = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);
        return playerOne.Level >= playerOne.GetMaxLevel();
    }

    /// <summary>
    /// Pays for one level with the item GetUpgradePrice names. Gold is checked and spent locally
    /// before AddOneLevel; diamonds are checked locally but spent by the server, and the level only
    /// rises in the success callback. An item id that is neither gold nor diamond leaves enough
    /// false and matches no prompt, so the click does nothing.
    /// </summary>
    void OnButtonUpgrade(GameObject go)
    {
        RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);

        int itemId;
        int amount;

        roleInfo.GetUpgradePrice(out itemId, out amount);

        ItemConfig item;
        if (GameDataMng.GameInfo.ItemConfig.TryGetValue(itemId, out item) && item != null) 
        {
            bool enough = false;

            //1 for 金币, 2 for 钻石
            if (itemId == (int)ItemConfig.ItemID.Money)
            {
                enough = GameDataMng.UserInfo.Gold >= amount;
            }
            else if (itemId == (int)ItemConfig.ItemID.Diamond)
            {
                enough = GameDataMng.UserInfo.Diamond >= amount;
            }

            // Short funds open a prompt whose OK button leads to the charge screen for that
            // currency.
            if (!enough) 
            {
                if (itemId == (int)ItemConfig.ItemID.Money)
                {
                    createInforTalkLabel("金币不足，是否去购买金币？", 1);
                }
                else if (itemId == (int)ItemConfig.ItemID.Diamond)
                {
                    createInforTalkLabel("钻石不足，是否去购买钻石？", 2);
                }
            }
            else
            {
                if (itemId == (int)ItemConfig.ItemID.Money)
                {
                    // Gold is deducted before the level rises; SetAllProps then shows the next
                    // level's price.
                    GameDataMng.UserInfo.UseGold(amount);

                    roleInfo.AddOneLevel();

                    UIStateManager.share.ShowCommon(true);
                    SetAllProps();
                }
                else if (itemId == (int)ItemConfig.ItemID.Diamond)
                {
                    // Sends the role id, level, amount and stored upgrade item and price; nothing
                    // changes locally until the reply arrives.
                    WebRequestHelper.RoleUpgrade(roleInfo.ID, roleInfo.Level, amount, roleInfo.UpgradeItem, roleInfo.UpgradePrice, (JsonData msg) =>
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
                                if (error == (int)WebError.NotEnoughDiamond)
                                {
                                    Utility.NotEnoughDiamond(gameObject);
                                }
                                else if (error == (int)WebError.InfoError)
                                {
                                    // On InfoError the reply carries level, UpgradeItem and
                                    // UpgradePrice, which overwrite the local role; the panel is
                                    // redrawn once the message box closes.
                                    int level = (int)msg["level"];
                                    int upgradeItem = (int)msg["UpgradeItem"];
                                    int upgradePrice = (int)msg["UpgradePrice"];

                                    roleInfo.UpgradeItem = upgradeItem;
                                    roleInfo.UpgradePrice = upgradePrice;
                                    roleInfo.Level = level;

                                    UIMessageBox.Create(gameObject, new MessageBoxData { body = "您的角色信息有误", Single = true }, (int n) =>
                                    {
                                        SetAllProps();
                                    });
                                }
                                else if (error == (int)WebError.NotUnlock)
                                {
                                    // The server reports the role as not unlocked, so it is locked
                                    // locally and the screen returns.
                                    OnErrorUnlock(roleInfo);
                                }
                            }
                        }
                    );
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
        mStateParent.ToStateLast();
    }

    /// <summary>
    /// The diamond comparison here is only a local pre-check; the server reply decides, and on
    /// success the role jumps straight to GetMaxLevel. Too few diamonds before sending opens the
    /// buy-diamonds prompt instead.
    /// </summary>
    void OnButtonRoleMax(GameObject go)
    {
        RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);

        if (GameDataMng.UserInfo.Diamond >= roleInfo.GetMaxCost()) {
            
            WebRequestHelper.RoleUpgradeToMax(roleInfo.ID, roleInfo.GetMaxCost(), (JsonData msg) =>
                {
                    if (Utility.WebSucceed(msg))
                    {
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
                        } else if (error == (int)WebError.NotUnlock) {
                            OnErrorUnlock(roleInfo);
                        }
                    }
                }
            );
        } else { 
            createInforTalkLabel("钻石不足，是否去购买钻石？", 2);
        }
    }

    /// <summary>
    /// Buying any role other than id 2 needs at least one role already at max level. A diamond
    /// price above zero is paid through the server, otherwise gold is spent locally; either way the
    /// role is added at level 1 and the panel redrawn.
    /// </summary>
    void OnBuyRole(GameObject go)
    {
        int playerId = GameRuntimeData.currentSelectPeople; 
        RoleInfo playOne = GameDataMng.UserInfo.GetOneRoleInfo(playerId);
        if (playerId != 2 && !IsOneRoleMax())
        {
            UIMessageBox.Create(gameObject, new MessageBoxData { body = "没满足解锁条件哦", Single = true }, null);
			return;
		} 

        if (playOne.GetPriceDiamond() > 0) {

            if (GameDataMng.UserInfo.Diamond >= playOne.GetPriceDiamond()) {
                WebRequestHelper.RoleBuy(playOne.ID, playOne.GetPriceDiamond(), (JsonData msg) =>
                        {
                            if (Utility.WebSucceed(msg))
                            {
                                // Only after server success is the role added and set to level 1.
                                GameDataMng.UserInfo.AddCharacter(playOne);
                                playOne.Level = 1;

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
                            }
                        }
                );
            } else {
                createInforTalkLabel("钻石不足，是否去购买钻石？", 2);
            }
        } else { 
            if (GameDataMng.UserInfo.Gold >= playOne.GetPriceGold()) {
                // Gold is spent before the role is added, with no server round trip.
                GameDataMng.UserInfo.UseGold(playOne.GetPriceGold());
                GameDataMng.UserInfo.AddCharacter(playOne);
                playOne.Level = 1;

                UIStateManager.share.ShowCommon(true);

                SetAllProps();
            } else {
                createInforTalkLabel("金币不足，是否去购买金币？", 1);
            }
        }
    }

    /// <summary>
    /// Marks the role locked locally, then leaves the screen when the message box closes, whichever
    /// button closed it.
    /// </summary>
    void OnErrorUnlock(RoleInfo roleInfo)
    {
        roleInfo.Lock();

        UIMessageBox.Create(gameObject, new MessageBoxData { body = "请先解锁该角色" }, (int n) =>
            {
                OnReturnCharacter(null);
            }
        );
    }

    /// <summary>
    /// Walks every entry of userRoles and stops at the first role at max level; an empty collection
    /// gives false.
    /// </summary>
    bool IsOneRoleMax()
    {
        var enumerator = GameDataMng.UserInfo.userRoles.GetEnumerator();

        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.IsMaxLevel())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Loads the role's prefab from Resources by GetUIName and instantiates it under RolePiot;
    /// uiCharater must exist before ShowCharater and ShowWeapon run, since both search inside it.
    /// </summary>
    void InitCharacterModel()
    {
        RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);
        GameObject character = Resources.Load<GameObject>(roleInfo.GetUIName());
        characterPiot = GenericHelper.FindChildByName(gameObject, "RolePiot", true);
        // Clears any rotation left on the pivot so each new model starts facing the same way.
        characterPiot.transform.rotation = Quaternion.identity;
        uiCharater = NGUITools.AddChild(characterPiot, character);

        ShowCharater();
        ShowWeapon();
    }

    /// <summary>
    /// Plays the standby clip for the selected weapon's type, moves the model to the UI layer and
    /// tints the first skinned mesh found.
    /// </summary>
    void ShowCharater()
    {
        GameObject model = GenericHelper.FindChildByName(uiCharater, "Model", true);
        Animation anim = model.GetComponent<Animation>();

        //Update avatar.
        WeaponData weaponData = GameRuntimeData.GetPlayerWeaponSelected();
        if (weaponData != null) {
            anim.Play(ANIMATION_NAME[weaponData.typeId]);
        }

        GenericHelper.SetLayer(uiCharater, layer);
        SkinnedMeshRenderer meshGos = uiCharater.GetComponentInChildren<SkinnedMeshRenderer>();
        meshGos.material.color = color;
    }

    /// <summary>
    /// Removes earlier weapons first so repeated calls keep at most one per hand; the same prefab
    /// goes to the main hand and, when offHand is set, to the off hand as well.
    /// </summary>
    void ShowWeapon()
    {
        WeaponData weaponData = GameRuntimeData.GetPlayerWeaponSelected();

        ClearWeapon();

        // With no selected weapon the hands stay empty, as ShowCharater keeps the default animation.
        if (weaponData == null)
            return;
        GameObject prefab = Resources.Load<GameObject>(weaponData.prefabUI);
        ShowOneWeapon(prefab, ref weaponRight, "main_hand");

        if (weaponData.offHand)
        {
            ShowOneWeapon(prefab, ref weaponLeft, "off_hand");
        }
    }

    /// <summary>
    /// Attaches a copy of the prefab under the named hand's weaponScale child; the ref parameter
    /// stores the instance in weaponLeft or weaponRight so ClearWeapon can find it later.
    /// </summary>
    private void ShowOneWeapon(GameObject prefab, ref GameObject weapon, string name)
    {
        GameObject hand = GenericHelper.FindChildByName(uiCharater, name, true);
        GameObject wp = GenericHelper.FindChildByName(hand, "weaponScale", true);

        weapon = NGUITools.AddChild(wp, prefab);
        GenericHelper.SetLayer(weapon, layer);

        MeshRenderer meshGos = weapon.GetComponentInChildren<MeshRenderer>();
        meshGos.material.color = color;
    }

    /// <summary>
    /// Unity's object test is false for null and for already destroyed objects, so a weapon
    /// destroyed along with its model is skipped.
    /// </summary>
    private void ClearWeapon()
    {
        if (weaponLeft)
        {
            GameObject.Destroy(weaponLeft);
        }

        if (weaponRight)
        {
            GameObject.Destroy(weaponRight);
        }
    }

    /// <summary>
    /// Clones Template_Item five times into the grid: the first entry is selected and titled as the
    /// starting outfit, the rest show their SuitMask with an empty title. Setting repositionNow
    /// asks UIGrid to lay the new children out.
    /// </summary>
    void InitClothesList()
    {
        objGrid = GenericHelper.FindChildByName(gameObject, "UIGrid", true);
        objTemplate = GenericHelper.FindChildByName(objGrid, "Template_Item", true);

        clothesList.Clear();
        for (int i = 0; i < 5; i++)
        {
            GameObject clothesItem = NGUITools.AddChild(objGrid, objTemplate);

            GameObject select = GenericHelper.FindChildByName(clothesItem, "Spriteselect", true);
            GameObject labelpart = GenericHelper.FindChildByName(clothesItem, "ShopName", true);
            GameObject titlelabel = GenericHelper.FindChildByName(labelpart, "Label", true);
            GameObject clotheMask = GenericHelper.FindChildByName(clothesItem, "SuitMask", true);
            select.SetActive(false);
            if (i == 0)
            {
                select.SetActive(true);
                titlelabel.GetComponent<UILabel>().text = "初始套装";
            }
            else
            {
                clotheMask.SetActive(true);
                titlelabel.GetComponent<UILabel>().text = string.Empty;
            }
            
            clothesItem.SetActive(true);
            clothesList.Add(clothesItem);
        }

        objGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Highlights only the entry equal to go and clears the rest; both panel masks show for any
    /// entry but the first, e.g. clicking the third entry turns them on.
    /// </summary>
    void OnSelectState(GameObject go)
    {
        for (int i = 0; i < clothesList.Count; i++)
        {
            GameObject select = GenericHelper.FindChildByName(clothesList[i], "Spriteselect", true);
            if (clothesList[i] == go)
            {
                select.SetActive(true);
                maskOne.SetActive(i == 0 ? false : true);
                maskTwo.SetActive(i == 0 ? false : true);
            }
            else
            {
                select.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Destroys every cloned entry and empties the list so the next init does not leave old entries
    /// in the grid.
    /// </summary>
    void clearClothList()
    {
        for (int i = 0; i < clothesList.Count; i++)
        {
            GameObject.Destroy(clothesList[i]);
        }

        clothesList.Clear();
    }

    /// <summary>
    /// Opens a message box with str; only the OK button acts, sending type 1 or 2 to ToStateCharge,
    /// the same numbers StateCharge uses for its gold and diamond tabs. Any other type or button
    /// just closes the box.
    /// </summary>
    public void createInforTalkLabel(string str, int type)
    {

        MessageBoxData data = new MessageBoxData {
            body = str 
        };

        UIMessageBox.Create(gameObject, data, (int n) =>
            {
                if (n == MessageBoxData.OK)
                {
                    if (type == 1)
                    {
                        UIStateManager.share.ToStateCharge(1);
                    }
                    else if (type == 2)
                    {
                        UIStateManager.share.ToStateCharge(2);
                    }
                }
            });
    }
}
