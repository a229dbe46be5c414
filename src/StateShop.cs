/*
 * A shop screen that fills a grid with one clone of a template entry per shop weapon, marks the
 * currently selected weapon and shows it in the upgrade panel. It also runs a free-draw button
 * whose label counts down the draw cooldown. OnEnter activates the object and calls Start, which
 * builds the screen only while m_start is false; OnLeave clears the flag and destroys the entries,
 * so the next entry rebuilds them. weaponGameObject maps each cloned entry to its weapon id, and
 * click handlers use it to find which weapon was picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class StateShop : SceneState
{
	/// <summary>
	/// Weapons returned by GameRuntimeData for the current listing; replaced on every rebuild.
	/// </summary>
	private List<WeaponData> weaponInshop = new List<WeaponData>();
	/// <summary>
	/// Keys are the cloned entries, values their weapon ids; the map is cleared on each rebuild and
	/// by ClearShopList.
	/// </summary>
	private Dictionary<GameObject, int> weaponGameObject = new Dictionary<GameObject, int>();
	
	
	private const string buttonNameReturn = "Button - Return";
	private const string buttonNameFreeLottery = "Button - FreeLottery";
	private const string buttonNameBuy = "Button - Buy";
	private const string panelItemName = "PanelItemContent";
	private const string shopListName = "UIGrid";
	private const string shopListItemName = "Template_Item";
	
	private GameObject buttonReturn;
	private GameObject buttonFreeLottery;
	private GameObject shopList;
	private GameObject shopListItem;
	private GameObject panelItemContent;
	
	/// <summary>
	/// Read from the user info on every Start and passed to isDiscount to decide the discount
	/// marker.
	/// </summary>
	private int actionType;
	private UIEquipmentItemUpgrade weaponUpgrade;
	public GameObject root;
	private UILabel cdLabel;

    /// <summary>
    /// Guards init so it runs once per visit; Unity's own Start call and the one from OnEnter do
    /// not both build the list.
    /// </summary>
    private bool m_start;
	public override void OnEnter ()
	{
        gameObject.SetActive(true);
		Start();
	}

    public override void OnLeave()
    {
        gameObject.SetActive(false);
        m_start = false;
        ClearShopList();
    }

    /// <summary>
    /// Destroys the current entries and rebuilds the grid; InitShopList clears the map before
    /// refilling it.
    /// </summary>
    public void fresh()
    {
        foreach (var item in weaponGameObject)
        {
            if (item.Key)
            {
                GameObject.Destroy(item.Key);
            }
        }
        InitShopList();
    }
	
	void Start ()
	{
		// Set before the guard so a repeat Start still refreshes the action type.
		actionType = GameDataMng.UserInfo.actionTypeNum;
        if (m_start) return;
        m_start = true;
		init();
	}

	void Update () {
        if (!m_start) return;
		// A negative cooldown means a draw is available (see OnDraw); in that case the label is
		// left showing its last text.
		if( GameDataMng.UserInfo.GetDrawCD() < 0)
		{

		}else
		{
			cdLabel.text = Utility.ChangeTimeForm( GameDataMng.UserInfo.GetDrawCD() );
		}
	}

	void init()
	{

		weaponUpgrade = GenericHelper.FindChildByName(root, "panel-WeaponUpgrade", true).GetComponent<UIEquipmentItemUpgrade>();
		buttonReturn = GenericHelper.FindChildByName(root, buttonNameReturn, true);
		buttonFreeLottery = GenericHelper.FindChildByName(root, buttonNameFreeLottery, true);
		panelItemContent = GenericHelper.FindChildByName(root, panelItemName, true);
		// The item detail panel starts hidden.
		panelItemContent.SetActive(false);
		UIEventListener.Get(buttonReturn).onClick = OnReturnMain;
		UIEventListener.Get(buttonFreeLottery).onClick = OnDraw;

		cdLabel = buttonFreeLottery.GetComponentInChildren<UILabel>();
		InitShopList();
		weaponUpgrade.ShowWeapon(GameRuntimeData.currentselectEquipment);
	}

	void InitShopList()
	{

		shopList = GenericHelper.FindChildByName(root, shopListName, true);
		// The template lives inside the grid itself and is cloned next to it for each weapon.
		shopListItem = GenericHelper.FindChildByName(shopList, shopListItemName, true);
		weaponInshop = GameRuntimeData.GetWeaponsInShop();
		weaponGameObject.Clear();
		if(weaponInshop != null)
		{
			for (int i = 0; i < weaponInshop.Count; i++) 
			{
				GameObject content = NGUITools.AddChild(shopList, shopListItem);
				content.SetActive(true);
				GenericHelper.FindChildByName(content, buttonNameBuy, true);
				GenericHelper.FindChildByName(content, "Spritename", true).GetComponent<UISprite>().spriteName = weaponInshop[i].picture+"name";
				GameObject icon = GenericHelper.FindChildByName(content, "Icon" , true);
				GenericHelper.FindChildByName(content, "Spriteselect" , true).SetActive(false);
				GenericHelper.FindChildByName(content, "bg" , true).SetActive(true);
				var hot = GenericHelper.FindChildByName(content, "Spritehot" , true);
				hot.SetActive(false);
				
				// Check if is in bag
				
				var info = GameDataMng.UserInfo.GetWeapon(weaponInshop[i].id);
				// The discount marker can only appear for weapons the user does not hold; for
				// those a fresh WeaponInfo is created just to ask isDiscount.
				if(info == null)
				{
					info = WeaponInfo.Create(weaponInshop[i].id);
					hot.SetActive(info.isDiscount(actionType));
				}
				// The selected weapon shows the select sprite in place of the plain background.
				if(weaponInshop[i].id == GameRuntimeData.currentselectEquipment)
				{
					GenericHelper.FindChildByName(content, "Spriteselect" , true).SetActive(true);
					GenericHelper.FindChildByName(content, "bg" , true).SetActive(false);
				}
				icon.GetComponent<UISprite>().spriteName = weaponInshop[i].picture;
				weaponGameObject.Add(content, weaponInshop[i].id);
				UIEventListener.Get(content).onClick = OnButtonChoose;
			}
		}
		// Asks the grid to lay out the newly added children.
		shopList.GetComponent<UIGrid>().repositionNow = true;
	}
	/// <summary>
	/// Resets every entry to the unselected look, then marks only the entry whose id matches the
	/// current selection.
	/// </summary>
	void InitShopCondition()
	{
		foreach (var item in weaponGameObject) 
		{
			GenericHelper.FindChildByName(item.Key, "Spriteselect" , true).SetActive(false);
			GenericHelper.FindChildByName(item.Key, "bg" , true).SetActive(true);
			if(item.Value == GameRuntimeData.currentselectEquipment)
			{
				GenericHelper.FindChildByName(item.Key, "Spriteselect" , true).SetActive(true);
				GenericHelper.FindChildByName(item.Key, "bg" , true).SetActive(false);
			}
		}
	}
	void OnReturnMain(GameObject go)
	{
		mStateParent.ToStateLast();
	}

	void OnDraw(GameObject go)
	{
		if(GameDataMng.UserInfo.GetDrawCD() < 0)
		{
			// Draws a reward, records the draw, adds the reward to the user and refreshes the
			// common display, in that order.
			BagReward brr = Utility.Draw(1001);
			GameDataMng.UserInfo.Draw();
			GameDataMng.UserInfo.AddReward(brr);
			UIStateManager.share.ShowCommon();
			Debug.LogError("获得 " + brr.GetReward());
		}
		
		else
		{
			MessageBoxData data = new MessageBoxData();
			data.body = "抽奖冷却时间未到";
			data.Single = true;
			// The message box hangs under root's parent, and its result callback does nothing.
			UIMessageBox.Create(root.transform.parent.gameObject, data, n => {});
		}
	}

	private void ClearShopList()
	{
		foreach (var item in weaponGameObject) 
		{
			if(item.Key != null)
			{
				GameObject.Destroy(item.Key);
			}
		}
		weaponGameObject.Clear();
	}

	void OnButtonChoose(GameObject go)
	{
		int weaponId;
		// A click on an object missing from the map changes no selection but still redraws the
		// markers.
		if(weaponGameObject.TryGetValue(go, out weaponId))
		{
			GameRuntimeData.currentselectEquipment = weaponId;
			weaponUpgrade.ShowWeapon(weaponId);
		}
		InitShopCondition();
	}
}
