/*
 * Shop screen with gold, diamond and experience tabs, each mapped to a product id. init runs once
 * to wire the tab buttons and find the grid and its template; SwitchPanel then replaces the grid
 * contents with one UIChargeItem per ChargeConfig entry whose ProductID matches the tab, and
 * highlights that tab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StateCharge : SceneState {
	GameObject shopList;
	GameObject shopListItem;

	string buttonNameReturn = "Button - Return";
	string buttonNameGolden = "Button - BuyGolden";
	string buttonNameDiamond = "Button - BuyDiamond";
    string buttonNameExp = "Button - BuyExperience";
	string shopListName = "UIGrid";
	string shopListItemName = "Template_Item";

    /// <summary>
    /// Tab ids, compared against ChargeConfig ProductID values and used as the keys of tabs.
    /// </summary>
    int IndexExp = 3;
    int IndexGold = 1;
    int IndexDiamond = 2;

	/// <summary>
	/// Keeps init to a single run, so tabs.Add does not meet duplicate keys on later entries.
	/// </summary>
	bool m_start = false;

    List<UIChargeItem> itemList = new List<UIChargeItem>();
    Dictionary<int, GameObject> tabs = new Dictionary<int, GameObject>();

	/// <summary>
	/// Entering wires the controls but fills no list; entries appear only once SwitchPanel is
	/// called.
	/// </summary>
	public override void OnEnter() {
		gameObject.SetActive (true);
		Start ();
	}

	public override void OnLeave() {
		gameObject.SetActive (false);
	}

	void Start() {
		if (m_start)
			return;

		m_start = true;

		init ();
	}

	void init() {
		GameObject buttonReturn = GenericHelper.FindChildByName (gameObject, buttonNameReturn, true);
        GameObject btnExp = GenericHelper.FindChildByName(gameObject, buttonNameExp, true);
		GameObject btnGold = GenericHelper.FindChildByName (gameObject, buttonNameGolden, true);
		GameObject btnDiamond = GenericHelper.FindChildByName(gameObject, buttonNameDiamond, true);

		UIEventListener.Get (buttonReturn).onClick = OnReturnMain;
        UIEventListener.Get(btnExp).onClick = delegate(GameObject go)
            {
                SwitchPanel(IndexExp);
            };
		UIEventListener.Get (btnGold).onClick = delegate(GameObject go) {
			SwitchPanel(IndexGold);
		};
		UIEventListener.Get (btnDiamond).onClick = delegate(GameObject go) {
			SwitchPanel(IndexDiamond);
		};

        tabs.Add(IndexExp, btnExp);
        tabs.Add(IndexGold, btnGold);
        tabs.Add(IndexDiamond, btnDiamond);

		shopList = GenericHelper.FindChildByName (gameObject, shopListName, true);
		shopListItem = GenericHelper.FindChildByName (shopList, shopListItemName, true);
	}

	void OnReturnMain(GameObject go) {
		mStateParent.ToStateLast ();
	}

	public void SwitchPanel(int id) {
		ClearList ();
        ChangeTabState(id);

		foreach (var item in GameDataMng.GameInfo.ChargeConfig)
		{
			if(item.Value.ProductID == id) {
				GameObject temp = NGUITools.AddChild (shopList, shopListItem);
				temp.SetActive(true);
				UIChargeItem uiCharge = temp.AddComponent<UIChargeItem>();
				// The last argument is the entry's position in the list, 0 for the first match, 1
				// for the next.
				uiCharge.Init(gameObject, item.Value, itemList.Count);
				itemList.Add(uiCharge);
			}
		}

		shopList.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Calls the parameterless Init on each existing entry without rebuilding the list.
	/// </summary>
	public void Refresh() {
		foreach(var item in itemList) {
			item.Init();
		}
    }

    void ChangeTabState(int id)
    {
        foreach(var t in tabs)
        {
            UISprite sp = t.Value.GetComponent<UISprite>();
            // Only the active tab gets the changelabel1 sprite; the others get changelabel.
            sp.spriteName = id == t.Key ? "changelabel1" : "changelabel";
        }
    }

	void ClearList() {
        foreach (var item in itemList)
        {
            GameObject.Destroy(item.gameObject);
        }

        itemList.Clear();
	}
}
