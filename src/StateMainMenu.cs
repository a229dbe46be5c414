/*
 * A container state that owns the home page sub-state. The first OnEnter runs Start once to find
 * the "Main" background and create StateHomePage through AddChild. Each entry then re-enters the
 * current child, or switches to the home page if there is none, and OnLeave forwards the leave and
 * hides the background.
 */
using UnityEngine;

public class StateMainMenu : SceneState
{		
	public GameObject panel_Homepage;

	private StateHomePage mStateHomePage;
	private GameObject MainBackground;
	
	private bool m_start;
	
	public override void OnEnter()
	{
		gameObject.SetActive(true);
		if (MainBackground != null)
			MainBackground.SetActive(true);
		Start ();
		if(mStateCurrent == null)
			ChangeToState(mStateHomePage);
		else
			mStateCurrent.OnEnter();
	}
	
	public override void OnLeave()
	{
		if (mStateCurrent != null)
			mStateCurrent.OnLeave();
		if (MainBackground != null)
			MainBackground.SetActive(false);
		gameObject.SetActive(false);
	}

	private void Start ()
	{
		if (m_start)
			return;
		m_start = true;
		// Once this is cleared, a later StateLoading.Init skips the logo and goes straight to the
		// main menu.
		MainMenuManager.isLoading = false;
		MainBackground = GenericHelper.FindChildByName(transform.root.gameObject, "Main", true);
		if (MainBackground != null)
			MainBackground.SetActive(true);
		AddStates();
	}

	private void AddStates()
	{
		mStateHomePage = AddChild<StateHomePage>(panel_Homepage);
	}

	public void ToStatePrepare() 
	{
		
	}
	
	public void ShowConfirm(string text, UIEventListener.VoidDelegate del)
	{
		
	}

	public void ShowUpgrade(PlayerData pd)
	{
		
	}
	
	public void ShowWeapon ()
	{
		
	}
	
	public void ShowWeaponDefault() {
		
	}
	
	public void ShowWeaponUpgrade(WeaponData wd) {
	
	}
	
	/// <summary>
	/// Forwards to the home page, so its next entry reruns its full setup.
	/// </summary>
	public void Reset() {
		mStateHomePage.Reset();
	}
}
