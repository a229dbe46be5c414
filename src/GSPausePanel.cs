/*
 * Pause-menu sensitivity controls. Start loads the stored X rate into a slider and lets the plus
 * and minus buttons nudge it by 0.01. On disable, both slider values are written back to the user
 * settings and saved. GameRuntimeData.currentHaveMessage is set true on enable and false on
 * disable.
 */
using UnityEngine;

[AddComponentMenu("UI/GS Pause Panel")]
public class GSPausePanel : MonoBehaviour 
{
	public UISlider m_xSensitivity;
	public UISlider m_ySensitivity;
	/// <summary>
	/// At 1.0, the multiply in Start and the divide in OnDisable leave the slider value unchanged.
	/// </summary>
	float rate = 1.0f;
	
	void OnEnable()
	{
		GameRuntimeData.currentHaveMessage = true;
	}
	
	void Start()
	{
		// The change handler is empty, so slider moves reach the settings only when the panel is
		// disabled.
		EventDelegate.Add(m_xSensitivity.onChange,OnXAxisChange);
		m_xSensitivity.value = GameDataMng.UserSetting.GetXRateReal();
		GameDataMng.UserSetting.xRate = m_xSensitivity.value * rate;
		
		GameObject buttonPlus = GenericHelper.FindChildByName(m_xSensitivity.transform.parent.gameObject,"ButtonPlus",true);
		UIEventListener.Get(buttonPlus).onClick = OnButtonPlus;
		GameObject buttonMinus = GenericHelper.FindChildByName(m_xSensitivity.transform.parent.gameObject,"ButtonMinus",true);
		UIEventListener.Get(buttonMinus).onClick = OnButtonMinus;
		
		GameRuntimeData.currentHaveMessage = true;
	}

	void OnDisable()
	{
		GameDataMng.UserSetting.xRate = m_xSensitivity.value / rate; 
		// SetRate then overwrites the settings with both slider values before they are saved.
		GameDataMng.UserSetting.SetRate(m_xSensitivity.value,m_ySensitivity.value);
		GameDataMng.UserSetting.Save();
		GameRuntimeData.currentHaveMessage = false;
	}
	void OnXAxisChange()
	{
	}
	
	void OnYAxisChange()
	{
	}
	
	void OnButtonPlus(GameObject go){
		m_xSensitivity.value += 0.01f;
	}
	
	void OnButtonMinus(GameObject go){
		m_xSensitivity.value -= 0.01f;
	}
}
