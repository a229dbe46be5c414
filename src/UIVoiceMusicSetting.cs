/*
 * Makes one toggle switch music and sound effects on or off together. On start and on every enable
 * it applies the stored volume and shows the toggle checked only when both are off. Each click
 * flips both settings, saves them, and reapplies music and volume.
 */
using UnityEngine;

public class UIVoiceMusicSetting : MonoBehaviour {


    void Start()
    {
        if (Arsenal.instance != null)
        {
            Arsenal.instance.SetAudioVolume(GameDataMng.UserSetting.AudioVolume);
           
        }
        if (!GameDataMng.UserSetting.IsMusicEnable() && !GameDataMng.UserSetting.IsAudioEnable())
        {
            GetComponent<UIToggle>().value = true;
        }
        else
        {
            GetComponent<UIToggle>().value = false;
        }
        // Assigning with = means the repeat runs from OnEnable replace the handler instead of
        // stacking it.
        UIEventListener.Get(gameObject).onClick = OnButtonTurn;
    }
    void Update()
    {
    }

    void OnEnable()
    {
        Start();
    }

    void OnButtonTurn(GameObject go)
    {
        // When only one of music and audio is on, neither branch matches and a click changes
        // nothing.
        if (GameDataMng.UserSetting.IsMusicEnable() && GameDataMng.UserSetting.IsAudioEnable())
        {
            GameDataMng.UserSetting.SetMusic(0);
            SetMusic();
            GameDataMng.UserSetting.SetAudio(0);
            GameDataMng.UserSetting.Save();
            if (Arsenal.instance != null)
            {
                Arsenal.instance.SetAudioVolume(GameDataMng.UserSetting.AudioVolume);
            }
        }
        else if (!GameDataMng.UserSetting.IsMusicEnable() && !GameDataMng.UserSetting.IsAudioEnable())
        {
            GameDataMng.UserSetting.SetMusic(1);
            SetMusic();
            GameDataMng.UserSetting.SetAudio(1);
            GameDataMng.UserSetting.Save();
            if (Arsenal.instance != null)
            {
                Arsenal.instance.SetAudioVolume(GameDataMng.UserSetting.AudioVolume);
            }
        }

      
    }

    /// <summary>
    /// Music goes to the main menu manager when one exists, otherwise to the shoot manager.
    /// </summary>
    void SetMusic()
    {
        if (MainMenuManager.instance != null)
        {
            MainMenuManager.instance.SetAudio(GameDataMng.UserSetting.IsMusicEnable());
        }
        else
        {
            ShootManager.instance.SetAudio(GameDataMng.UserSetting.IsMusicEnable());
        }
    }
}
