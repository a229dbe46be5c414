/*
 * Settings panel with a sensitivity slider and music and voice toggles. Awake wires the buttons
 * and loads the current values. Each "Off" button is active while its setting is enabled: On
 * handlers activate it and Off handlers hide it. Returning hides the panel and reopens either the
 * final or the main scene, depending on GSPanelMain.instance.IsStageFail. It then stores the
 * slider as both rates and saves.
 */
using UnityEngine;

[AddComponentMenu("UI/MM Settings Panel")]
public class MMSettingsPanel : MonoBehaviour 
{
	public UISlider m_XAxisSensitivity;
	public GameObject mainScene;
	public GameObject finalScene;
	public GameObject returnBtn;
	public GameObject m_buttonMusicOn;
	public GameObject m_buttonMusicOff;
	public GameObject m_buttonVoiceOn;
	public GameObject m_buttonVoiceOff;

	void Awake (){
		// The return handler is added with +=, keeping earlier listeners. The toggles replace
		// theirs with =.
		UIEventListener.Get(returnBtn).onClick += OnReturn;
		UIEventListener.Get(m_buttonMusicOn).onClick = OnButtonMusicOn;
		UIEventListener.Get(m_buttonVoiceOn).onClick = OnButtonVoiceOn;
		UIEventListener.Get(m_buttonMusicOff).onClick = OnButtonMusicOff;
		UIEventListener.Get(m_buttonVoiceOff).onClick = OnButtonVoiceOff;
			
			m_XAxisSensitivity.value = GameDataMng.UserSetting.xRate;
		
		m_buttonMusicOff.SetActive(GameDataMng.UserSetting.IsMusicEnable());
		m_buttonVoiceOff.SetActive(GameDataMng.UserSetting.IsAudioEnable());
	}
	
	void Update () {
	
	}
	
	void OnDisable()
	{
	}
	
	void OnReturn(GameObject go){
		gameObject.SetActive(false);
		if(GSPanelMain.instance.IsStageFail){
			finalScene.SetActive(true);
		}else{
			mainScene.SetActive(true);
		}
		// The single slider's value is stored as both the X and the Y rate.
		GameDataMng.UserSetting.SetRate(m_XAxisSensitivity.value,m_XAxisSensitivity.value);
		// Arsenal may be absent, and then the volume is only saved.
		if(Arsenal.instance != null){
			Arsenal.instance.SetAudioVolume(GameDataMng.UserSetting.AudioVolume);
		}
		GameDataMng.UserSetting.Save();
	}
	void OnButtonMusicOn(GameObject go){
		m_buttonMusicOff.SetActive(true);
		GameDataMng.UserSetting.SetMusic(1f);
		SetMusic();	
	}
	
	void OnButtonMusicOff(GameObject go){
		GameDataMng.UserSetting.SetMusic(0f);
		SetMusic();
		m_buttonMusicOff.SetActive(false);
	}
	
	void OnButtonVoiceOn(GameObject go)
	{
		m_buttonVoiceOff.SetActive(true);
		// The voice toggles change only the stored setting. The volume reaches Arsenal when the
		// panel returns.
		GameDataMng.UserSetting.SetAudio(1f);
	}
	
	void OnButtonVoiceOff(GameObject go)
	{
		GameDataMng.UserSetting.SetAudio(0f);
		m_buttonVoiceOff.SetActive(false);
	}
	void OnAEChange(){
	}
	
	void SetMusic(){
		// Music goes to MainMenuManager when it exists, otherwise to ShootManager.
		if(MainMenuManager.instance != null){
			MainMenuManager.instance.SetAudio(GameDataMng.UserSetting.IsMusicEnable());
		}else{
			ShootManager.instance.SetAudio(GameDataMng.UserSetting.IsMusicEnable());
		}
	}
	
	void OnBGChange(){
	}
}
