/*
 * Holds the main menu's UI panels and switches between the screen states built on them. Awake
 * publishes the instance through share. Start calls OnEnter, which builds one state per panel,
 * caches the common resource bar and enters the loading state. Update forwards to OnUpdate every
 * frame. Most To methods switch through ChangeToState from SceneState. The refresh methods act
 * only while their state is current.
 */
using UnityEngine;
using LitJson;
using System.Runtime.Serialization.Formatters.Binary;

public class UIStateManager : SceneState
{
    private static UIStateManager mShare;
    public GameObject panel_Loading;  //Panel - GameLogo Panel - Register Panel - Guide
    public GameObject panel_Account;
    public GameObject panel_Shop;     //Panel - Shop
    public GameObject panel_Mission;     //Panel - Mission
    public GameObject panel_MainMenu;     //Panel - MainMenu
    public GameObject panel_Setting;      //Panel - Setting
    public GameObject panel_Charge;       //Panel - Charge
    public GameObject panel_Equipment;    //Panel - Equipment
    public GameObject panel_Notice;       //Panel - Notice
    public GameObject panel_Character;       //Panel - Character
    public GameObject panel_RoleUpgrade;     //Panel - RoleUpgrade
    public GameObject panel_EItemUpgrade;    //Panel - EItemUpgrade
    public GameObject panel_Milestone;    //Panel - Milestone
    public GameObject Panel_Prepare;      //Panel - PrePare
    public GameObject panel_Stage;       //Panel - Stage
    public GameObject panel_CharacterUpgrade;    //Panel - CharacterUpgrade
    private StateLoading mStateLoading;
    private StateAccount mStateAccount;
    private StateShop mStateShop;
    private StateMission mStateMission;
    private StateMainMenu mStateMainMenu;
    private StateSetting mStateSetting;
    private StateCharge mStateCharge;
    private StateNotice mStateNotice;
    private StateRoleUpgrade mStateRoleUpgrade;
    private StateEItemUpgrade mStateEItemUpgrade;
    private StateMilestone mStateMilestone;
    private StatePrepare mStatePrePare;
    private StateStage mStateStage;
    private StateCharacterUp mStateCharacterUpgrade;
    public GameObject panel_Common;  //Panel - Common
    private UIMainCommon mMainCommon;
    /// <summary>
    /// Set in Awake, so it is null until this object has woken; read it from Start or later.
    /// </summary>
    public static UIStateManager share
    {
        get
        {
            return mShare;
        }
    }

    /// <summary>
    /// 初始化所有状态
    /// </summary>
    private void AddStates()
    {
        // Each panel gets its state component through AddChild; the fields below hold them for the
        // switch methods.
        mStateLoading = AddChild<StateLoading>(panel_Loading);
        mStateAccount = AddChild<StateAccount>(panel_Account);
        mStateShop = AddChild<StateShop>(panel_Shop);
        mStateMission = AddChild<StateMission>(panel_Mission);
        mStateMainMenu = AddChild<StateMainMenu>(panel_MainMenu);
        mStateSetting = AddChild<StateSetting>(panel_Setting);
        mStateCharge = AddChild<StateCharge>(panel_Charge);
        mStateNotice = AddChild<StateNotice>(panel_Notice);
        mStateRoleUpgrade = AddChild<StateRoleUpgrade>(panel_RoleUpgrade);
        mStateEItemUpgrade = AddChild<StateEItemUpgrade>(panel_EItemUpgrade);
        mStateMilestone = AddChild<StateMilestone>(panel_Milestone);
        mStatePrePare = AddChild<StatePrepare>(Panel_Prepare);
        mStateStage = AddChild<StateStage>(panel_Stage);
        mStateCharacterUpgrade = AddChild<StateCharacterUp>(panel_CharacterUpgrade);
    }

    public void ToDailyReward()
    {
        // Makes loading current by assigning mStateCurrent directly, without calling
        // ChangeToState.
        mStateLoading.ToDailyReward();
        mStateCurrent = mStateLoading;
    }
    /// <summary>
    /// 玩家信息界面
    /// </summary>
    public void ToStateAccount()
    {
        ChangeToState(mStateAccount);
    }

    /// <summary>
    /// 任务界面
    /// </summary>
    public void ToStateMission()
    {
        ChangeToState(mStateMission);
    }

    /// <summary>
    /// 主菜单界面
    /// </summary>
    public void ToStateMainMenu()
    {
        ChangeToState(mStateMainMenu);
    }

    /// <summary>
    /// 设置界面
    /// </summary>
    public void ToStateSetting()
    {
        ChangeToState(mStateSetting);
    }

    /// <summary>
    /// 充值界面
    /// </summary>
    public void ToStateCharge(int idx)
    {
        // The state changes first, then idx is passed to the charge state to pick its sub-panel.
        ChangeToState(mStateCharge);
        mStateCharge.SwitchPanel(idx);
    }

    /// <summary>
    /// 通知界面
    /// </summary>
    public void ToStateNotice()
    {
        ChangeToState(mStateNotice);
    }

    /// <summary>
    /// 角色界面
    /// </summary>
    public void ToStateCharacter()
    {
    }

    /// <summary>
    /// 角色升级界面
    /// </summary>
    public void ToStateRoleUpgrade()
    {
        ChangeToState(mStateRoleUpgrade);
    }

    /// <summary>
    /// 装备界面
    /// </summary>
    public void ToStateEItem()
    {

    }

    /// <summary>
    /// 装备升级界面
    /// </summary>
    public void ToStateEItemUpgrade()
    {
        ChangeToState(mStateEItemUpgrade);
    }

    /// <summary>
    /// 商店界面
    /// </summary>
    public void ToStateShop()
    {
        ChangeToState(mStateShop);
    }

    /// <summary>
    /// 里程碑
    /// </summary>
    public void ToStateMilestone()
    {
        ChangeToState(mStateMilestone);
    }

    /// <summary>
    /// 出征界面
    /// </summary>
    public void ToStatePrepare()
    {
        ChangeToState(mStatePrePare);
    }

    /// <summary>
    /// 关卡界面
    /// </summary>
    public void ToStateStage()
    {
        ChangeToState(mStateStage);
    }

    /// <summary>
    /// 显示公共按钮及资源UI界面
    /// </summary>
    /// <param name="enable"></param>
    public void ShowCommon(bool enable = true)
    {
        // mMainCommon is set in OnEnter, so calling this before Start has run would hit a null
        // reference.
        mMainCommon.ShowCommon(enable);
    }

    /// <summary>
    /// 充值
    /// </summary>
    public void RefreshCharge()
    {
        // When another screen is current, the call does nothing.
        if (mStateCurrent == mStateCharge)
            mStateCharge.Refresh();
    }

    public void freshWeapon()
    {
        // Same rule as RefreshCharge: only the current shop screen is refreshed.
        if (mStateCurrent == mStateShop)
            mStateShop.fresh();
    }

    public void ToCharcterUp()
    {
        ChangeToState(mStateCharacterUpgrade);
    }

    public void Reset()
    {
        // Resets the mission and main menu states, then clears GameRuntimeData.
        mStateMission.Reset();
        mStateMainMenu.Reset();
        GameRuntimeData.Clear();
    }
    void Awake()
    {
        mShare = this;
    }
    void Start()
    {
        OnEnter();
    }

    void Update()
    {
        OnUpdate();
    }

    public override void OnEnter()
    {
        // States must exist before ChangeToState uses mStateLoading. Running this from Start means
        // every Awake, including the one setting share, has already run.
        AddStates();
        mMainCommon = panel_Common.GetComponent<UIMainCommon>();
        ChangeToState(mStateLoading);
    }
}
