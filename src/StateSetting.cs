/*
 * Runs the settings screen. The first entry wires the buttons and finds the ID label; every entry
 * then loads the sensitivity slider, the music and sound toggles and the user ID from saved
 * settings. Music changes reach the running manager at once, while the slider value and the sound
 * volume are applied and saved when the player returns. Logging off saves and clears the user
 * data, resets the state manager and opens the account state.
 */
using LitJson;
using UnityEngine;

public class StateSetting : SceneState
{
    public UISlider m_XAxisSensitivity;
    public GameObject returnBtn;
    public GameObject m_buttonMusicOn;
    public GameObject m_buttonMusicOff;
    public GameObject m_buttonVoiceOn;
    public GameObject m_buttonVoiceOff;
    public GameObject m_buttonLogOff;
    bool m_start = false;
    UILabel label_id;

    public override void OnEnter()
    {
        gameObject.SetActive(true);

        UIStateManager.share.ShowCommon(false);
        Start();
        m_XAxisSensitivity.value = GameDataMng.UserSetting.xRate;
        // Each Off button is visible while its setting is enabled; clicking it turns the setting
        // off and hides the button, and clicking On shows it again.
        m_buttonMusicOff.SetActive(GameDataMng.UserSetting.IsMusicEnable());
        m_buttonVoiceOff.SetActive(GameDataMng.UserSetting.IsAudioEnable());
        if (GameDataMng.UserInfo.ID > 0)
        {
            // An ID of zero or below is shown as unregistered.
            label_id.text = "ID:" + GameDataMng.UserInfo.ID;
        }
        else
        {
            label_id.text = "ID:未注册";
        }

    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);

    }

    void Start()
    {
        if (m_start) return;
        m_start = true;
        label_id = GenericHelper.FindChildByName(this.gameObject, "label - id").GetComponent<UILabel>();

        // Start is guarded by m_start, so this += adds OnReturn only once.
        UIEventListener.Get(returnBtn).onClick += OnReturn;
        UIEventListener.Get(m_buttonMusicOn).onClick = OnButtonMusicOn;
        UIEventListener.Get(m_buttonVoiceOn).onClick = OnButtonVoiceOn;
        UIEventListener.Get(m_buttonMusicOff).onClick = OnButtonMusicOff;
        UIEventListener.Get(m_buttonVoiceOff).onClick = OnButtonVoiceOff;
        UIEventListener.Get(m_buttonLogOff).onClick = OnButtonLogOff;
    }

    void OnReturn(GameObject go)
    {
        GameDataMng.UserSetting.SetRate(m_XAxisSensitivity.value);
        // The sound volume is applied to Arsenal only when its instance exists, and all settings
        // are saved before leaving.
        if (Arsenal.instance != null) Arsenal.instance.SetAudioVolume(GameDataMng.UserSetting.AudioVolume);
        GameDataMng.UserSetting.Save();
        mStateParent.ToStateLast();

    }

    void OnButtonMusicOn(GameObject go)
    {
        m_buttonMusicOff.SetActive(true);
        GameDataMng.UserSetting.SetMusic(1.0f);
        SetMusic();
    }

    void OnButtonMusicOff(GameObject go)
    {
        GameDataMng.UserSetting.SetMusic(0.0f);
        SetMusic();
        m_buttonMusicOff.SetActive(false);
    }

    void OnButtonVoiceOn(GameObject go)
    {
        m_buttonVoiceOff.SetActive(true);
        GameDataMng.UserSetting.SetAudio(1.0f);

    }

    void OnButtonVoiceOff(GameObject go)
    {
        GameDataMng.UserSetting.SetAudio(0.0f);
        m_buttonVoiceOff.SetActive(false);
    }

    void OnButtonLogOff(GameObject go)
    {
        GameDataMng.UserInfo.Save();

        // The user info is saved before Reset clears it.
        GameDataMng.UserInfo.Reset();
        UIStateManager.share.Reset();
        UIStateManager.share.ToStateAccount();
    }

    void OnAEChange()
    {

    }

    void SetMusic()
    {
        if (MainMenuManager.instance != null)
        {
            // Music goes to the main menu manager when one exists, otherwise to the shoot manager.
            MainMenuManager.instance.SetAudio(GameDataMng.UserSetting.IsMusicEnable());
        }
        else
        {
            ShootManager.instance.SetAudio(GameDataMng.UserSetting.IsMusicEnable());
        }
        
    }

    void OnBGChange()
    {

    }
}
