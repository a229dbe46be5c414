/*
 * Keeps the top bar of energy, gold and diamonds. Start links each button to the charge state with
 * index 3, 1 or 2. Update redraws the energy and its cooldown text every frame. ShowCommon shows
 * or hides the bar and writes all three values. Gold and diamonds are written only in ShowCommon
 * here, so code that spends them calls it to update the labels.
 */
using UnityEngine;

public class UIMainCommon : MonoBehaviour
{
	UILabel expLabel;
	UILabel goldLabel;
	UILabel diaLabel;
	UILabel labelLastCD;
	Transition transExp;
	Transition transGold;
	Transition transDia;
	
	bool m_start = false;

	void Start()
	{
		if (m_start) {
			return;
		}
		m_start = true;
		
		GameObject exp = GenericHelper.FindChildByName(gameObject, "Button - Energy", true);
		GameObject gold = GenericHelper.FindChildByName(gameObject, "Button - Golden", true);
		GameObject dia = GenericHelper.FindChildByName(gameObject, "Button - Diamond", true);
		// The indexes 3, 1 and 2 are passed unchanged to UIStateManager.ToStateCharge.
		UIEventListener.Get(exp).onClick = (go) => { OnEnterCharge(3);};
		UIEventListener.Get(gold).onClick = (go) => { OnEnterCharge(1);};
		UIEventListener.Get(dia).onClick = (go) => { OnEnterCharge(2);};
		expLabel = exp.GetComponentInChildren<UILabel>();
		labelLastCD = GenericHelper.FindChildByName(exp, "label - cd", true).GetComponent<UILabel>();
		goldLabel = gold.GetComponentInChildren<UILabel>();
		diaLabel = dia.GetComponentInChildren<UILabel>();

		transExp = exp.GetComponent<Transition>();
		transGold = gold.GetComponent<Transition>();
		transDia = dia.GetComponent<Transition>();
	}

	void Update()
	{
		expLabel.text = GameDataMng.UserInfo.Energy.ToString();
		int cd = GameDataMng.UserInfo.GetLastCD();
		// A cooldown of zero or less clears the text instead of showing a formatted time.
		if (cd > 0) {
			labelLastCD.text = TimeHelper.Format(cd);
		} else {
			labelLastCD.text = string.Empty;
		}
	}

	public void ShowCommon(bool enable)
	{
		// When the bar is already visible, calling OnEnable on each Transition replays its effect
		// for the new values. Start may not have run yet on an object that is active from the
		// moment it is created.
		if (enable) {
			// Already visible: restarting the Transition components replays their effect for the
			// new values. Start may not have run yet on an object that is active from its creation.
			if (gameObject.activeSelf) {
				Start();
				transExp.OnEnable();
				transGold.OnEnable();
				transDia.OnEnable();
			}
			else {
				gameObject.SetActive(true);
				Start();
			}
			expLabel.text = GameDataMng.UserInfo.Energy.ToString();
			goldLabel.text = GameDataMng.UserInfo.Gold.ToString();
			diaLabel.text = GameDataMng.UserInfo.Diamond.ToString();


		} else {
			// Hiding also stops Update, so the energy text is not refreshed until the bar is shown
			// again.
			gameObject.SetActive(false);
		}
	}

	void OnEnterCharge(int idx)
	{
        UIStateManager.share.ToStateCharge(idx);

	}
}
