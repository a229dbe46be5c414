/*
 * Plays a 3-2-1 countdown over a blocking object. StartCountDown shows m_block and the 3 sprite,
 * and each scale tween's finish callback, registered in Start, hides its own sprite and starts the
 * next one. When the 1 tween finishes, the blocker is hidden and the stored callback runs. Each
 * step calls ResetToBeginning before PlayForward so that an already finished tween plays again
 * from its start.
 */
using UnityEngine;

[AddComponentMenu("UI/GS Module Count Down")]
public class GSModuleCountDown : MonoBehaviour
{
	public delegate void CDDelegate();
	public GameObject m_block;

	public UISprite m_label3;
	public TweenScale m_tween3;

	public UISprite m_label2;
	public TweenScale m_tween2;

	public UISprite m_label1;
	public TweenScale m_tween1;

	private CDDelegate d_del = null;
	
	void Start ()
	{
		m_tween3.SetOnFinished(OnTween3);
		m_tween2.SetOnFinished(OnTween2);
		m_tween1.SetOnFinished(OnTween1);
	}
	
	void Update ()
	{
	}

    void OnTween3()
	{
		m_label3.enabled = false;
		m_tween3.enabled = false;
		m_label2.enabled = true;
		m_tween2.enabled = true;
		
		m_tween2.ResetToBeginning();
		m_tween2.PlayForward();
	}
	
	void OnTween2()
	{
		m_label2.enabled = false;
		m_tween2.enabled = false;
		m_label1.enabled = true;
		m_tween1.enabled = true;
		
		m_tween1.ResetToBeginning();
		m_tween1.PlayForward();
	}


	/// <summary>
	/// d_del is not cleared, so it runs again only if StartCountDown is called again.
	/// </summary>
	void OnTween1()
	{
		m_label1.enabled = false;
		m_tween1.enabled = false;
		
		m_block.SetActive(false);
		
		if (d_del != null){
			d_del();
		}
	}
	
	/// <summary>
	/// Any earlier callback is replaced and a running countdown starts again from 3, so starting
	/// again during a countdown only notifies the latest caller, once.
	/// </summary>
	public void StartCountDown(CDDelegate del)
	{
		d_del = del;
		m_block.SetActive(true);
		
		m_label2.enabled = false;
		m_tween2.enabled = false;
		m_label1.enabled = false;
		m_tween1.enabled = false;
		m_label3.enabled = true;
		m_tween3.enabled = true;
		
		m_tween3.ResetToBeginning();
		m_tween3.PlayForward();
	}
}
