/*
 * Shows HP as a slider and an "hp/max" label, which an NGUI color tag turns red below a quarter of
 * max; Update eases the shown value toward GameScore.hp.
 */
using UnityEngine;

[AddComponentMenu("UI/GS Module Hp Energy")]
public class GSModuleHpEnergy : MonoBehaviour
{
	public UILabel m_label;
	public UISlider m_slider;
	public TweenColor m_plusTween;

	private float d_displayHP;
	private float d_hpTimer;
	
	public float m_hpDamping = 2;

	void Start ()
	{
		d_displayHP = GameScore.hp;
		float maxHP = GameScore.maxHp;
		m_slider.value = Mathf.Max(0, d_displayHP/maxHP);
		if(d_displayHP<maxHP * 0.25)
		{
			m_label.text = "[FF2211]" + (int)d_displayHP + "/" + maxHP +"[-]";
		}
		else
		{
			m_label.text = (int)d_displayHP + "/" + maxHP;
		}
	}
	
	void Update()
	{
		float hp = (int)GameScore.hp;
		float maxHp = GameScore.maxHp;
		if ((int)hp != (int)d_displayHP)
		{
			if (Mathf.Abs(d_displayHP - hp) < 0.5f)
			{
				d_displayHP = hp;
			}
			else
			{
				// The lerp factor never drops below 0.1, so each frame closes at least a tenth of
				// the gap: with 100 shown, 60 actual, damping 2 and 60 fps, the factor is 0.1 and
				// the shown value becomes 96.
				d_displayHP = Mathf.Lerp(d_displayHP, hp, Mathf.Max(0.1f, m_hpDamping*Time.deltaTime));
			}
			
			m_slider.value = Mathf.Max(0, d_displayHP/maxHp);
			if(d_displayHP<maxHp*0.25f)
			{
				m_label.text = "[FF2211]" + (int)d_displayHP + "/" + maxHp +"[-]";
			}
			else
			{
				m_label.text = (int)d_displayHP + "/" + maxHp;
			}
		}
	}
}
