/*
 * Runs a 3-2-1 countdown by chaining three scale tweens and then a fade on "Panel - Dead", and
 * calls a stored delegate at the end. Each tween's finish callback hides its own sprite and starts
 * the next step: OnTween3, then OnTween2, then OnTween1, then OnDeadTween. Every callback returns
 * early once Stop has set stop. Start caches the children, plays the game-over audio and starts
 * the countdown with a delegate that hides the dead panel and calls GSPanelMain.instance.OnFinal.
 * Each later enable restarts the first tween and clears stop.
 */
using UnityEngine;

[AddComponentMenu("UI/Panel Relive")]
public class GSPanelRelive  : MonoBehaviour
{
	private UISprite m_SpriteThree;
	private TweenScale m_tweenThree;
	private UISprite m_SpriteTwo;
	private TweenScale m_tweenTwo;
	private UISprite m_SpriteOne;
	private TweenScale m_tweenOne;
	private TweenAlpha m_deadAlpha;
	private AudioSource _gameOverAudio;
	
	void Start()
	{
		_gameOverAudio = gameObject.GetComponent<AudioSource>();
		if (_gameOverAudio != null)
		{
			// The clip volume follows the user's audio setting at the moment Start runs.
			_gameOverAudio.volume = GameDataMng.UserSetting.AudioVolume;
			_gameOverAudio.Play();	
		}

		GameObject numberThree = GenericHelper.FindChildByName(gameObject,"NumberThree",true);
		GameObject numberTwo = GenericHelper.FindChildByName(gameObject,"NumberTwo",true);
		GameObject numberOne = GenericHelper.FindChildByName(gameObject,"NumberOne",true);
		GameObject panelDead = GenericHelper.FindChildByName(gameObject,"Panel - Dead",true);
		m_tweenThree = numberThree.GetComponent<TweenScale>();
		m_tweenTwo = numberTwo.GetComponent<TweenScale>();
		m_tweenOne = numberOne.GetComponent<TweenScale>();
		m_deadAlpha = panelDead.GetComponent<TweenAlpha>();
		
		m_SpriteThree = numberThree.GetComponent<UISprite>();
		m_SpriteTwo = numberTwo.GetComponent<UISprite>();
		m_SpriteOne = numberOne.GetComponent<UISprite>();
		m_tweenThree.SetOnFinished(OnTween3);
		m_tweenTwo.SetOnFinished(OnTween2);
		m_tweenOne.SetOnFinished(OnTween1);
		m_deadAlpha.SetOnFinished(OnDeadTween);
		
		// The first tween was already started by OnEnable. This call rewinds and replays it while
		// storing the end-of-countdown callback.
		StartCountDown(delegate(){
			panelDead.SetActive(false);
			GSPanelMain.instance.OnFinal();
		});
	}
	
	void InitObject()
	{
		GameObject numberThree = GenericHelper.FindChildByName(gameObject,"NumberThree",true);
		GameObject numberTwo = GenericHelper.FindChildByName(gameObject,"NumberTwo",true);
		GameObject numberOne = GenericHelper.FindChildByName(gameObject,"NumberOne",true);
		GameObject panelDead = GenericHelper.FindChildByName(gameObject,"Panel - Dead",true);
		m_tweenThree = numberThree.GetComponent<TweenScale>();
		m_tweenTwo = numberTwo.GetComponent<TweenScale>();
		m_tweenOne = numberOne.GetComponent<TweenScale>();
		m_deadAlpha = panelDead.GetComponent<TweenAlpha>();
		
		m_SpriteThree = numberThree.GetComponent<UISprite>();
		m_SpriteTwo = numberTwo.GetComponent<UISprite>();
		m_SpriteOne = numberOne.GetComponent<UISprite>();
	}
	
	void OnEnable()
	{
		stop = false;
		// On first activation OnEnable runs before Start, so it looks up the children itself
		// instead of relying on Start's lookups.
		InitObject();
		m_SpriteThree.enabled = true;
		m_tweenThree.enabled = true;
		m_tweenThree.ResetToBeginning();
		m_tweenThree.PlayForward();
		
		// Only NumberThree is visible at first. The other sprites and tweens stay off until the
		// chain reaches them.
		m_SpriteTwo.enabled = false;
		
		m_tweenTwo.enabled= false;
		
		m_SpriteOne.enabled = false;
		
		m_tweenOne.enabled = false;
		
		m_deadAlpha.enabled = false;
		m_deadAlpha.ResetToBeginning();
		
	}
	
	/// <summary>
	/// Parameterless callback run when the dead-panel fade completes.
	/// </summary>
	public delegate void CDDelegate();
	
	void OnTween3(){
		if(stop){
			return;
		}
		m_SpriteThree.enabled = false;
		m_tweenThree.enabled = false;
		
		m_SpriteTwo.enabled = true;
		
		m_tweenTwo.enabled = true;
		m_tweenTwo.ResetToBeginning();
		m_tweenTwo.PlayForward();
	}
	void OnTween2(){
		if(stop){
			return;
		}
		m_SpriteTwo.enabled = false;
		
		m_tweenTwo.enabled = false;
		
		m_SpriteOne.enabled = true;
		
		m_tweenOne.enabled = true;
		
		m_tweenOne.ResetToBeginning();
		m_tweenOne.PlayForward();
	}
	
	void OnDeadTween(){
		if(stop){
			return;
		}
		m_deadAlpha.enabled = false;
		// d_del is only set by StartCountDown. Without that call the fade ends with no callback.
		if (d_del!=null)
		{
			d_del();	
		}
	}
	
	void OnTween1()
	{
		if(stop){
			return;
		}
		m_SpriteOne.enabled = false;
		m_tweenOne.enabled = false;
		
		m_deadAlpha.enabled = true;
		// The final fade always lasts one second, whatever the tween was set to before.
		m_deadAlpha.duration = 1f;//游戏开始时间
		m_deadAlpha.ResetToBeginning();
		m_deadAlpha.PlayForward();
		
	}
	CDDelegate d_del;
	/// <summary>
	/// Set by Stop and cleared only in OnEnable. While true, a finished tween does not start the
	/// next step.
	/// </summary>
	bool stop;
	public void StartCountDown(CDDelegate del)
	{
		d_del = del;
		
		m_SpriteThree.enabled = true;
		m_tweenThree.enabled = true;
		m_tweenThree.ResetToBeginning();
		m_tweenThree.PlayForward();
	}
	
	/// <summary>
	/// Stops the chain from advancing but leaves the tween that is currently playing to run out.
	/// </summary>
	public void Stop(){
		stop = true;
	}
}
