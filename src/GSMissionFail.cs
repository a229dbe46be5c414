/*
 * Handles the mission-failed panel. Start finds the Restart, MainMenu and Settings buttons by
 * child name and binds their click handlers. Restart charges energy before starting the blur-load
 * coroutine. If energy is short, it shows a single-button message box whose callback goes to the
 * main menu. Settings swaps this panel for the m_setting object.
 */
using System;
using UnityEngine;

/// <summary>
/// 任务失败界面逻辑
/// </summary>
[AddComponentMenu("UI/GS MissionFail")]
public class GSMissionFail : MonoBehaviour
{
    private GameObject mGameObject;
    public GameObject m_setting;

    // Use this for initialization
    void Start()
    {
       
        mGameObject = gameObject;       
        Init();
    }

    //初始化所有对象
    private void Init()
    {
        GameObject restartBtn = GenericHelper.FindChildByName(mGameObject, "Button - Restart", true);
        GameObject returnToMainBtn = GenericHelper.FindChildByName(mGameObject, "Button - MainMenu", true);
        GameObject SettingBtn = GenericHelper.FindChildByName(mGameObject, "Button - Settings", true);

        UIEventListener.Get(restartBtn).onClick = this.OnButtonRestart;
        UIEventListener.Get(returnToMainBtn).onClick = this.OnButtonMainMenu;
        UIEventListener.Get(SettingBtn).onClick = this.OnButtonSetting;
    }

    void OnButtonRestart(GameObject go)
    {
        // Example: on a boss stage with 3 energy, 3 < 5, so the message box appears and nothing is
        // charged.
        int energy = UIStageMission.isBossStage ? 5 : 1;
        if (GameDataMng.UserInfo.Energy < energy)
        {
            UIMessageBox.Create(this.gameObject, new MessageBoxData
            {
                body = "您的体力不足",
                Single = true
            }, (n) =>
            {
                this.OnButtonMainMenu(null);
            }
            );
            return;
        }
        // Energy is spent only after the check passes, and before the reload coroutine starts.
        GameDataMng.UserInfo.UseEnergy(energy);
        StartCoroutine(MyBlurEffect.MyBlurLoad());
    }

    void OnButtonSetting(GameObject go)
    {
        m_setting.SetActive(true);
        // The settings panel is shown before this panel is deactivated, so one of the two is
        // always visible.
        this.gameObject.SetActive(false);
    }

    void OnButtonMainMenu(GameObject go)
    {
        StartCoroutine(MyBlurEffect.BlurLoadmainMenu());
    }
}
