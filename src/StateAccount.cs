/*
 * Runs the account login screen. On entry it wires the panel's controls once, puts the last
 * account in the input field and fills a dropdown of past accounts. Enter loads or creates the
 * user's local data and sends a sign-in request. A success reply moves to the notice state. A
 * failed reply or a network error shows a dialog whose choices can lead into the game without the
 * server. Every path into the game records the account in the login history first.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class StateAccount : SceneState
{
    private GameObject loginPanel;
    private UIInput accountInput_l;
    private List<List<string>> nameList;
    private UIPopupList popupList;

    /// <summary>
    /// Set by Start so the lookups and handlers are wired only on the first OnEnter.
    /// </summary>
    private bool m_init = false;

    void Awake()
    {
        loginPanel = this.gameObject;
    }
    public override void OnEnter()
    {
        UIStateManager.share.ShowCommon(false);
        gameObject.SetActive(true);
        loginPanel.SetActive(true);
        // Start is called here as well as by Unity; m_init makes any later call return at once,
        // and the fields it sets must exist before FillInfoByLast uses them.
        Start();
        FillInfoByLast();
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }
    void Start()
    {
        if (m_init)
        {
            return;
        }

        m_init = true;

        // Nickname table the dice button draws random names from.
        nameList = GenericHelper.ReadCSV("documents/nicknames");

        GameObject btnDice = GenericHelper.FindChildByName(this.gameObject,"btnDice",true);
        GameObject btnEnter = GenericHelper.FindChildByName(loginPanel, "btnEnter", true);
        GameObject inputAccount = GenericHelper.FindChildByName(loginPanel, "InputAccount", true);
        GameObject popupListObj = GenericHelper.FindChildByName(loginPanel,"Popup List",true);
        GameObject arrow = GenericHelper.FindChildByName(loginPanel, "arrow", true);

        accountInput_l = inputAccount.GetComponent<UIInput>();
        popupList = popupListObj.GetComponent<UIPopupList>();
        // Picking a past account copies it into the input field.
        popupList.onSelectionChange = new UIPopupList.LegacyEvent((str) => { accountInput_l.value = str; });

        UIEventListener.Get(btnEnter).onClick = (go) => { Login(accountInput_l.value); };

        UIEventListener.Get(btnDice).onClick = (go) => { accountInput_l.value = Utility.GetRandomName(nameList); };

        UIEventListener.Get(arrow).onClick = (go) => { popupList.Show(); };
    }
    void FillInfoByLast()
    {
        // Clearing the dropdown first keeps repeated entries from adding the same history twice.
        accountInput_l.value = LoginHistory.Instance().GetInfo();
        List<string> accounts = LoginHistory.Instance().accounts;
        popupList.Clear();
        for(int i =0 ; i < accounts.Count ; i ++)
        {
            // The cap below tests the history index, not the number of items added, so empty
            // entries among the first ten reduce how many names appear.
            if(!string.IsNullOrEmpty(accounts[i]))
            {
                //list 10个历史记录
                if(i >=10)
                    break;
                popupList.AddItem(accounts[i]);
            }
        }
    }
    void Login(string account)
    {
        // A null or empty account shows a one-button prompt and goes no further.
        if (string.IsNullOrEmpty(account))
        {
            //输入名字提示			
            MessageBoxData data = new MessageBoxData();
            data.body = "请输入账号";
            data.Single = true;
            UIMessageBox.Create(this.gameObject, data, (n) => { return; });
            return;
        }

        LoginCallback(account);
    }
    void LoginCallback(string account)
    {
        // Whether a save file exists for this account name decides between loading its data and
        // starting a new UserInfo.
        string path = GameSaveLoadMng.getSavePath(Utility.GetAccountPath(account));
        if (File.Exists(path))
        {
            GameDataMng.UserInfo = UserInfo.Load(account);
        }
        else
        {
            Debug.LogWarning("cannot find account file : " + path);
            GameDataMng.UserInfo = new UserInfo(account);
        }

        // The request is kept in a local so the error dialog can resend this same request.
        WebRequest loginRequest = WebRequestHelper.SignIn(GameDataMng.UserInfo.ToString(), LoginCallback);
        loginRequest.mErrorCallback = () =>
        {
            MessageBoxData data = new MessageBoxData();
            data.body = "您的网络未连接，登录失败。\n您可以连上网络重新登录或者直接进入游戏，但是无法获得完整的游戏体验。\n" + ServerURL.instance.Url;
            data.NoString = "直接游戏";
            data.OKString = "重试";
            UIMessageBox.Create(this.gameObject, data, (n) => 
            {
                // OK resends the request; any other choice enters the game without the server.
                if(n == MessageBoxData.OK)
                    loginRequest.Resend();
                else
                    LoginGame(false);
            });
        };
    }
    void LoginCallback(LitJson.JsonData msg)
    {
        // Only the exact string Succeed counts as success.
        string result = (string)msg["result"];
        if (result == "Succeed")
        {
            LoginGame(true);
        }
        else
        {
            MessageBoxData data = new MessageBoxData();
            data.body = "登录失败。\n您可以选择重新登录或者直接进入游戏，但是无法获得完整的游戏体验。";
            data.NoString = "直接游戏";
            data.OKString = "重试";
            // Only the cancel choice is acted on here, entering the game without the server.
            UIMessageBox.Create(this.gameObject, data, (n) => { if(n == MessageBoxData.Cancel) {LoginGame(false); }  });
        }
    }
    /// <summary>
    /// isWeb true means the server accepted the sign-in and leads to the notice state; false goes
    /// to the main menu. The account is stored as last used before switching, and this panel is
    /// hidden last.
    /// </summary>
    void LoginGame(bool isWeb = false)
    {
        LoginHistory.Instance().SetInfo(GameDataMng.UserInfo.Account);
        if (isWeb)
        {
            UIStateManager.share.ToStateNotice();
        }
        else
        {
            UIStateManager.share.ToStateMainMenu();
        }
        OnLeave();
    }
}
