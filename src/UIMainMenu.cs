/*
 * Builds the main menu screen and moves between its panels. On first activation it fills a friend
 * ranking list and wires the buttons; on every activation it refreshes the currency labels and
 * places three character models holding the selected weapon. Entering the prepare panel rebuilds a
 * purchasable item list, and buying an item goes through a UIMessageBox confirmation that deducts
 * gold and refreshes the owned counts. The start button loads the fight scene asynchronously
 * behind a progress bar. Most other buttons hide root and show another panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static SkillDB;

[AddComponentMenu("UI/Main Menu")]
public class UIMainMenu : MonoBehaviour {

    /// <summary>
    /// Template for the owned-count label; InitItemList and UpdateItemList replace its "0" with the
    /// count, so a count of 12 puts "12" where the "0" was.
    /// </summary>
    const string numberOfItem = "已拥有0个";

	/// <summary>
	/// Set in Start, so instance returns null until the first Start or OnEnable has run.
	/// </summary>
	static UIMainMenu s_share = null;
	
	public static bool s_firstLoding = true;
	
	/// <summary>
	/// One model per slot, created once and reused across enables; a slot whose model was destroyed
	/// by OnDestroy compares equal to null under Unity and is rebuilt.
	/// </summary>
	private readonly GameObject[] d_characterModel = new GameObject[3];

	/// <summary>
	/// Resource paths, index-aligned with d_characterModel and the Player_1..Player_3 pivots;
	/// initCharacter also uses each path as the key for looking up the role info.
	/// </summary>
	private readonly string[] d_characterName = new string[] { "Prefabs/Players/Character",
			"Prefabs/Players/CharacterYing", "Prefabs/Players/CharacterHui" };
	
	public GameObject m_enterMission;
    public GameObject m_enterPrepare;
	public GameObject m_enterShop;
	public GameObject m_enterSettings;
    public GameObject m_ButtonNotice;
	public GameObject m_BtnExp;
	public GameObject m_myEquipment;
	
	public GameObject m_panelEquipment;
	public GameObject m_panelShop;
	public GameObject m_panelCharge;
	public GameObject m_panelSettings;
	public GameObject m_panelMain;
    public GameObject m_panelPrepare;
	public GameObject m_panelMission;
    public GameObject m_panelCharacter;
    public GameObject m_panelNotice;
    public GameObject pivot;
    public GameObject root;
	public GameObject m_BtnGold;
	public GameObject m_BtnDiamond;
	
	public TweenAlpha m_tweenLoading;
	public UISlider m_sliderLoading;
	
	public GameObject m_buyRole;
    /// <summary>
    /// Indexed by the selected weapon's typeId, so typeId must be 0, 1 or 2.
    /// </summary>
    private readonly string[] characterAnimations = new string[] { "SH_Standby", "BH_Standby", "SPH_Standby" };
    private GameObject weapon;
    private GameObject leftWeapon;
    private bool m_start = false;
    /// <summary>
    /// Maps each instantiated item row to its skill id; OnButtonBuy finds the clicked row here and
    /// UpdateItemList rewrites every row's owned count.
    /// </summary>
    private Dictionary<GameObject, SkillEnum> itemGameObjectList = new Dictionary<GameObject, SkillEnum>();
    public static UIMainMenu instance {
	    get { return s_share; }
	}
	
    /// <summary>
    /// OnEnable calls Start before Unity does, so the m_start flag keeps the friend list from being
    /// built twice and the handlers from being wired twice.
    /// </summary>
    void Start() {
        if (m_start) {
            return;
        }
        m_start = true;
        s_share = this;
        MainMenuManager.isLoading = false;
        m_panelMain.SetActive(true);
        m_panelPrepare.SetActive(false);
        InitFriendList();
        InitButtonEvent();
    }
    void OnEnable() {
        Start();
        m_BtnExp.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.Exp.ToString();
        m_BtnGold.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.Gold.ToString();
        m_BtnDiamond.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.Diamond.ToString();
        // Stops any earlier initCharacter (and any running LoadNewScene) before placing the models
        // again.
        StopAllCoroutines();
        StartCoroutine(initCharacter());
    }
    void OnDisable() {
        this.StopAllCoroutines();
    }
    void InitButtonEvent() {
        UIEventListener.Get(m_enterMission).onClick = OnEnterMission;
        UIEventListener.Get(m_enterShop).onClick = OnEnterShop;
        UIEventListener.Get(m_enterPrepare).onClick = OnEnterPrepare;
        UIEventListener.Get(m_ButtonNotice).onClick = OnEnterNotice;
        // The settings handler is added with += rather than assigned, so it must be wired only
        // once; the m_start guard ensures that.
        UIEventListener.Get(m_enterSettings).onClick += this.OnEnterSettings;
        UIEventListener.Get(m_myEquipment).onClick = OnMyEquipment;
        UIEventListener.Get(m_BtnExp).onClick = OnEnterCharge;
        UIEventListener.Get(m_BtnGold).onClick = OnEnterCharge;
        UIEventListener.Get(m_BtnDiamond).onClick = OnEnterCharge;
        UIEventListener.Get(m_buyRole).onClick = OnbuyRole;
    }
    private readonly string[] friendName = new string[]{ "甜甜MM", "蝙蝠侠", "森爷很浪漫", "魔鬼二大爷", "我是醉了",
            "叫我太后","灵灵","阿明的儿媳","馨儿","我是姐姐"};

    /// <summary>
    /// Builds ten fixed rows from the hidden Template_Item; friendName must hold at least ten
    /// entries.
    /// </summary>
    void InitFriendList() {
        GameObject grid = GenericHelper.FindChildByName(m_panelMain, "Grid", true);
        GameObject template = GenericHelper.FindChildByName(grid, "Template_Item", true);

        for (int i = 0; i < 10; i++) {
            GameObject go = NGUITools.AddChild(grid, template);
            go.SetActive(true);
            GameObject sprite = GenericHelper.FindChildByName(go, "Medal", true);
            // Row i uses the sprite "girl" plus i+1, giving girl1 to girl10.
            sprite.GetComponent<UISprite>().spriteName = string.Format("{0}{1}", "girl", i+1);
            GameObject nicknameObj = GenericHelper.FindChildByName(go, "Name", true);
            nicknameObj.GetComponent<UILabel>().text = friendName[i];
            GameObject rankObj = GenericHelper.FindChildByName(go, "PeopleNo", true);
            rankObj.GetComponent<UILabel>().text = (i + 1).ToString();
            GameObject scoreObj = GenericHelper.FindChildByName(go, "Number", true);
            // Random.Range with ints excludes its maximum, so row i scores between 100000 - 1000i
            // - 999 and 100000 - 1000i - 100; for i = 2 that is 97001 to 97900.
            scoreObj.GetComponent<UILabel>().text = (100000 - i * 1000 - Random.Range(100, 1000)).ToString();
        }
        // Asks the UIGrid to lay out the newly added children.
        grid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Adds one row per item from GameRuntimeData. It expects itemGameObjectList to be empty, which
    /// ClearList ensures, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    void InitItemList() {
        GameObject grid = GenericHelper.FindChildByName(m_panelPrepare, "Grid", true);
        GameObject template = GenericHelper.FindChildByName(grid, "Template_Item", true);

        List<SkillData> itemList = GameRuntimeData.GetAllItems();
        for (int i = 0; i < itemList.Count; i++) {
            GameObject go = NGUITools.AddChild(grid, template);
            go.SetActive(true);
            GameObject name = GenericHelper.FindChildByName(go, "Name", true);
            name.GetComponent<UILabel>().text = itemList[i].showName;
            GameObject content = GenericHelper.FindChildByName(go, "Content", true);
            content.GetComponent<UILabel>().text = itemList[i].showIntroduction;
            GameObject image = GenericHelper.FindChildByName(go, "Image", true);
            image.GetComponent<UISprite>().spriteName = itemList[i].name;
            GameObject number = GenericHelper.FindChildByName(go, "Number", true);
            number.GetComponent<UILabel>().text = itemList[i].buyCoin.ToString();
            GameObject buttonItem = GenericHelper.FindChildByName(go, "ButtonItem", true);
            // Every row's button shares one handler, which tells the rows apart by the button's
            // parent.
            UIEventListener.Get(buttonItem).onClick = OnButtonBuy;
            GameObject playerNumber = GenericHelper.FindChildByName(go, "PlayerNumber", true);
            playerNumber.GetComponent<UILabel>().text = numberOfItem.Replace("0", GameRuntimeData.GetPlayerSkill(itemList[i].id).ToString());
            itemGameObjectList.Add(go, itemList[i].id);
        }
        grid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Looks up the skill for the clicked row, then checks gold and the holding limit before asking
    /// for confirmation. Gold and the item count change only when the user presses OK and the limit
    /// has not been reached.
    /// </summary>
    void OnButtonBuy(GameObject go) {
        SkillEnum type;
        // ButtonItem must be a direct child of the row object that InitItemList registered;
        // otherwise the lookup fails and nothing happens.
        if (itemGameObjectList.TryGetValue(go.transform.parent.gameObject, out type)) {
            SkillData data;
            if (Database.instance.skillDB.skillData.TryGetValue(type, out data)) {
                if (GameDataMng.UserInfo.Gold >= data.buyCoin) {
                    MessageBoxData md = new MessageBoxData();
                    md.body = "确认购买";
                    GameObject camera = GenericHelper.FindChildByName(root, "3dCamera", true);
                    // Lowers the 3D camera while the box is shown; the callback puts it back to 0
                    // whatever button is pressed.
                    camera.GetComponent<Camera>().depth = -1;
                    bool canBuy = true;
                    int num = GameDataMng.UserInfo.GetItemNum(type);
                    // At the limit the box still opens but only reports the maximum: with hold 5
                    // and 5 owned, canBuy is false and OK does nothing.
                    if (num >= data.hold) {
                        md.body = string.Format("道具数量已经达到最大值({0})", data.hold);
                        canBuy = false;
                    }
                    // The closure captures type, data, canBuy and camera from this call and runs
                    // when the box closes with OK (1) or Cancel (0).
                    UIMessageBox.Create(root.transform.parent.gameObject, md, (n) => {
                        if (n == MessageBoxData.OK && canBuy) {
                            GameDataMng.UserInfo.AddItem((int)type);
                            GameDataMng.UserInfo.UseGold((int)data.buyCoin);
                            m_BtnGold.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.Gold.ToString();
                            UpdateItemList();
                        }
                        camera.GetComponent<Camera>().depth = 0;
                    });
                } else {
                    // A single-button notice; the callback is empty because nothing changes.
                    MessageBoxData md = new MessageBoxData();
                    md.body = "金币不足";
                    md.Single = true;
                    UIMessageBox.Create(root.transform.parent.gameObject, md, (n) => {
                    });
                }
                
            }
        }        
    }
    /// <summary>
    /// For each slot it loads the character prefab, marks locked roles, creates the model if
    /// needed, plays the stance for the selected weapon type and replaces the hand weapons.
    /// </summary>
    IEnumerator initCharacter() {
        for (int i = 0; i < d_characterModel.Length; i++) {
            GameObject prefab = Resources.Load<GameObject>(d_characterName[i]);
            GameObject heroPositon = GenericHelper.FindChildByName(pivot, "Player_" + (i + 1), true);
            RoleInfo playOne = GameDataMng.UserInfo.GetOneRoleInfoByName(d_characterName[i]);
            // IsLock 0 means the role is not yet unlocked and shows the locked marker; nothing
            // here hides the marker again.
            if(playOne.IsLock == 0)
                GenericHelper.FindChildByName(heroPositon, "locked", true).SetActive(true);

            // Models are reused across enables; the weapons of the last run are removed from the
            // hands before the selected one is added, and weapon and leftWeapon keep the last made.
            if (d_characterModel[i] == null)
                d_characterModel[i] = NGUITools.AddChild(heroPositon, prefab);

            GameObject model = GenericHelper.FindChildByName(d_characterModel[i], "Model", true);
            Animation animation = model.GetComponent<Animation>();
            // The same selected weapon is given to all three models; with none selected, the
            // models keep whatever animation and weapons they already have.
            WeaponData wd = GameRuntimeData.GetPlayerWeaponSelected();
            if (wd != null) {
                animation.Play(characterAnimations[wd.typeId]);
                bool isBoth = wd.offHand;
                GameObject weaponPrefab = Resources.Load<GameObject>(wd.prefabUI);
                GameObject rightHand = GenericHelper.FindChildByName(d_characterModel[i], "main_hand", true);
                rightHand = GenericHelper.FindChildByName(rightHand, "weaponScale", true);
                GameObject leftHand = GenericHelper.FindChildByName(d_characterModel[i], "off_hand", true);
                leftHand = GenericHelper.FindChildByName(leftHand, "weaponScale", true);
                if (rightHand != null) {
                    // Only the weaponScale node under each hand is searched; a model without
                    // main_hand or off_hand skips that hand.
                    foreach (Transform old in rightHand.transform) Destroy(old.gameObject);
                    weapon = NGUITools.AddChild(rightHand, weaponPrefab);
                }
                if (leftHand != null) {
                    foreach (Transform old in leftHand.transform) Destroy(old.gameObject);
                    if (isBoth) {
                        leftHand.SetActive(true);
                        leftWeapon = NGUITools.AddChild(leftHand, weaponPrefab);
                    }
                    else {
                        // A one-handed weapon hides the off-hand weaponScale node, so a later
                        // dual weapon can show it again.
                        leftHand.SetActive(false);
                    }
                }
            }
        }
        // The only yield; it comes after all models are placed, so the wait delays nothing.
        yield return new WaitForSeconds(2f);
        
    }
    /// <summary>
    /// Rewrites the three currency labels every frame, so changes made elsewhere show up without a
    /// callback.
    /// </summary>
    void Update() {
        m_BtnExp.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.Exp.ToString();
        m_BtnGold.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.Gold.ToString();
        m_BtnDiamond.GetComponentInChildren<UILabel>().text = GameDataMng.UserInfo.Diamond.ToString();
    }
    float progressValue = 0;
    /// <summary>
    /// Advances the bar by 0.01 each call; from 0 it takes about 100 calls to pass 1.
    /// </summary>
    void SetProgress() {
        progressValue = progressValue + 0.01f;
        tempLoading.setProgress(progressValue);
    }
   
    void OnEnterMission(GameObject go) {
        root.SetActive(false);
	    m_panelMission.SetActive(true);
    }
	
	void OnEnterShop(GameObject go) {
        root.SetActive(false);
		m_panelShop.SetActive(true);
	}
	
	void OnEnterSettings(GameObject go) {
        root.SetActive(false);
		m_panelSettings.SetActive(true);
	}
	
	void OnEnterAchievement(GameObject go) {
	}
	
	void OnEnterPrepare(GameObject go) {
        m_panelMain.SetActive(false);
		m_panelPrepare.SetActive(true);
		
		GameObject returnMainBtn = GenericHelper.FindChildByName(m_panelPrepare, "ButtonReturn", true);
		UIEventListener.Get(returnMainBtn).onClick = OnReturnMain;
		
		GameObject startFightBtn = GenericHelper.FindChildByName(m_panelPrepare, "ButtonStart", true);
		UIEventListener.Get(startFightBtn).onClick = OnStartFight;

        ClearList();
        InitItemList();
	}

    void ClearList() {
        foreach (KeyValuePair<GameObject, SkillEnum> go in itemGameObjectList) {
            if (go.Key != null) {
                Destroy(go.Key);
            }
        }
        itemGameObjectList.Clear();
    }

    void UpdateItemList() {
        foreach (KeyValuePair<GameObject, SkillEnum> go in itemGameObjectList) {
            GameObject playerNumber = GenericHelper.FindChildByName(go.Key, "PlayerNumber", true);
            playerNumber.GetComponent<UILabel>().text = numberOfItem.Replace("0", GameRuntimeData.GetPlayerSkill(go.Value).ToString());
        }
    }

    void OnEnterCharacter(GameObject go) {
        root.SetActive(false);
        m_panelCharacter.SetActive(true);
    }

    void OnEnterNotice(GameObject go) {
        root.SetActive(false);

        m_panelNotice.SetActive(true);

    }
    /// <summary>
    /// Lowers the camera, sets the mission and starts loading; the scene switch happens inside
    /// LoadNewScene.
    /// </summary>
    void OnStartFight(GameObject go) {
        GameObject camera = GenericHelper.FindChildByName(root, "3dCamera", true);
        camera.GetComponent<Camera>().depth = -1;
        GameRuntimeData.SetMission("Fight", 1);
        StartCoroutine(LoadNewScene());
    }
    private AsyncOperation ao;
    
    /// <summary>
    /// Shows a loading overlay that survives the scene change, fills the bar while the scene loads
    /// in the background, then lets the new scene activate.
    /// </summary>
    IEnumerator LoadNewScene() {        
        tempLoading = UITempLoading.create(root.transform.parent.gameObject);
        tempLoading.root.SetActive(true); 
        GenericHelper.FindChildByName(tempLoading.root, "HejinSprite", true).SetActive(false);
        DontDestroyOnLoad(tempLoading);
        ao = Application.LoadLevelAsync("ShootLevel_2_1");
        // While activation is held back, Unity's load progress stops at 0.9, so the first loop
        // follows the real load and the second fills the remaining part.
        ao.allowSceneActivation = false;        
        if (ao.progress < 0.9f) {
            // One step per frame while the bar is behind the load; ao.progress is read again on
            // each check.
            while (progressValue < ao.progress) {
                SetProgress();
                yield return new WaitForEndOfFrame();
            }
        }        
        // Tops the bar up to 1 at 0.01 per frame, about ten frames from 0.9.
        while (progressValue < 1f) {
            SetProgress();
            yield return new WaitForEndOfFrame();
        }        
        ao.allowSceneActivation = true;
        tempLoading.root.SetActive(false);
        tempLoading.DestoryMe();
        root.SetActive(false);
    }
	
	/// <summary>
	/// Turning root off and on again runs OnDisable and OnEnable on the enabled components beneath
	/// it before the main panel is shown.
	/// </summary>
	void OnReturnMain(GameObject go) {
        root.SetActive(false);
        root.SetActive(true);
        m_panelPrepare.SetActive(false);
        m_panelMain.SetActive(true);
    }
	
	/// <summary>
	/// Calls OnDestroy directly to remove the models and weapons; the next OnEnable rebuilds the
	/// models.
	/// </summary>
	void OnMyEquipment(GameObject go) {
        root.SetActive(false);
        OnDestroy();
        m_panelEquipment.SetActive(true);
	}
	
	public void ShowConfirm(string text, UIEventListener.VoidDelegate del) {
	}
    private PlayerData m_playerUpgradeData;
    /// <summary>
    /// Only ShowUpgrade sets this; nothing in this class reads it.
    /// </summary>
    public PlayerData playerUpgradeData
    {
        get { return m_playerUpgradeData; }
        set { m_playerUpgradeData = value; }
    }
	public void ShowUpgrade(PlayerData pd) {
	    playerUpgradeData = pd;
	}
	
	public void ShowWeapon() {
	}
	
	public void ShowWeaponDefault() {
	}
	
    private WeaponData m_weaponUpgradeData;
    public WeaponData weaponUpgradeData
    {
        get { return m_weaponUpgradeData; }
        set { m_weaponUpgradeData = value; }
    }
	public void ShowWeaponUpgrade(WeaponData wd) {
		weaponUpgradeData = wd;
	}

	/// <summary>
	/// The exp, gold and diamond buttons all open the charge panel.
	/// </summary>
	void OnEnterCharge(GameObject go) {
		root.SetActive(false);
		m_panelCharge.SetActive(true);
	}

    /// <summary>
    /// Destroys the three models and the last right-hand and off-hand weapons that were created.
    /// Unity also calls this when the component is destroyed.
    /// </summary>
    void OnDestroy() {
        foreach (GameObject go in d_characterModel) {
            if (go != null)
                Destroy(go);
        }
        if (weapon != null) {
            Destroy(weapon);
        }
        if (leftWeapon != null) {
            Destroy(leftWeapon);
        }
    }

    private UITempLoading tempLoading;

    /// <summary>
    /// Unlocks the currently selected role after confirmation, when its IsLock is 0.
    /// </summary>
    void OnbuyRole(GameObject go) {
        int characterId = GameRuntimeData.currentSelectPeople;
        RoleInfo playOne = GameDataMng.UserInfo.GetOneRoleInfo(characterId);
        if (playOne.IsLock == 0) {
            MessageBoxData md = new MessageBoxData();
            md.body = "解锁角色";
            UIMessageBox.Create(root.transform.parent.gameObject, md, (n) => {
                if (n == MessageBoxData.OK) {
                    // The role's pivot is searched under this object's parent rather than under
                    // pivot, using characterId + 1 to match the Player_1..Player_3 names.
                    GameObject heroPositon = GenericHelper.FindChildByName(this.transform.parent.gameObject, "Player_" + (characterId + 1), true);
                    GenericHelper.FindChildByName(heroPositon, "locked", true).SetActive(false);
                    playOne.IsLock = 1;
                    GameDataMng.UserInfo.AddCharacter(playOne);
                }
            });
        }
    }
}
