/*
 * A button with a cooldown overlay: DidClicked disables it and starts a timer of m_cd seconds, and
 * Update counts the timer down. Setting onClick only installs the click listener, so the handler
 * must call DidClicked itself.
 */
using UnityEngine;

[AddComponentMenu("UI/Cooldown Button")]
public class UICooldownButton : MonoBehaviour
{
	public UIButton m_button;
	public UISprite m_cdSprite;
	public UILabel m_cdLabel;

	public float m_cd = 60.0f;
	float d_cdTimer = 0;
	bool d_cooldown = false;
	public UIEventListener.VoidDelegate onClick{
		set{
			UIEventListener.Get(gameObject).onClick = value;
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(d_cooldown)
		{
			d_cdTimer -= Time.deltaTime;
			// The label shows whole seconds truncated, so 59.7 shows 59, and the fill shrinks from
			// 1 toward 0.
			m_cdLabel.text = "" + Mathf.Max(0, (int)d_cdTimer);
			m_cdSprite.fillAmount = Mathf.Max(0,d_cdTimer/m_cd);
			// Once the timer drops below zero, the overlay is hidden and the button is enabled
			// again.
			if(d_cdTimer < 0)
			{
				m_cdSprite.enabled = false;
				m_cdLabel.enabled = false;
				m_button.isEnabled = true;
				d_cooldown = false;				
			}
		}
	}

	public void DidClicked()
	{
		m_button.isEnabled = false;
		d_cdTimer = m_cd;
		m_cdSprite.enabled = true;
		m_cdLabel.enabled = true;
		m_cdSprite.fillAmount = 1f;
		m_cdLabel.text = "" + (int)d_cdTimer;
		d_cooldown = true;
	}
}
