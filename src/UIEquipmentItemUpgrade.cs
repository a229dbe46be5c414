/*
 * Drives a weapon detail panel for the weapon chosen through ShowWeapon(int). Start finds the
 * child widgets by name once. The private ShowWeapon draws one of two views: a preview of a weapon
 * the player does not own, or the owned weapon with its stats, upgrade price and buttons. The
 * button handlers spend gold on the client, or send diamond purchases and upgrades to the server.
 * On success they call ShowAddLevel, which plays the upgrade effect, refreshes the shared currency
 * bar and redraws. Each redraw saves the displayed upgrade price in itemId and itemCost, so the
 * upgrade handler charges the price that was last shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEquipmentItemUpgrade : MonoBehaviour
{
	/// <summary>
	/// Every widget lookup in Start searches under this object, and each result is used straight
	/// away.
	/// </summary>
	public GameObject root;

	GameObject buttonUpgrade;
	GameObject buttonUnLock;
	GameObject buttonToMax;
	GameObject buttonEquipment;
	GameObject buttonReturn;
	GameObject discountObj;

	UILabel reminderDay;
	/// <summary>
	/// Holds one badge per grade, in the order added. ShowWeapon turns on only the badge whose name
	/// matches "Group" plus the current grade text.
	/// </summary>
	List<GameObject> groups = new List<GameObject>();
	UILabel labelDamage;
	UILabel labelVolume;
	UILabel labelRate;
	UISlider sliderDamage;
	UISlider sliderVolume;
	UISlider sliderRate;
	UILabel labelState;
	UILabel labelMaxFlag;
	UISprite spriteIcon, spriteName;
	GameObject fx_upgrade;
	GameObject flagMax;
	GameObject labelExpect;
	GameObject mask;
	GameObject damageObj;
	GameObject rateObj;
	GameObject volumeObj;

	GameObject damageSlider;
	GameObject rateSlider;
	GameObject voumeSlider;

	UILabel labelPrice;
	UISprite spritePrice;

	UILabel labelBuyPrice;
	UISprite spriteBuyItem;

	UILabel labelToMax;

	/// <summary>
	/// Lets ShowWeapon call Start before Unity does without finding the widgets a second time.
	/// </summary>
	bool m_start = false;

	void Start()
	{
		if (m_start) {
			return;
		}
		m_start = true;

		// Read once, so the buy prices and the discount check use this value for the life of the
		// panel.
		actionType = GameDataMng.UserInfo.actionTypeNum;
		GameObject item = GenericHelper.FindChildByName(root, "Item", true);

		buttonUpgrade = GenericHelper.FindChildByName(root, "Button - Upgrade", true);
		buttonUnLock = GenericHelper.FindChildByName(root, "Button - Weapon", true);
		buttonToMax = GenericHelper.FindChildByName(root, "Button - UpgradeMax", true);
		buttonEquipment = GenericHelper.FindChildByName(root, "Button - Equipment", true);

		discountObj = GenericHelper.FindChildByName(root, "Spritepromotion", true);
		// Hidden until a preview decides whether to show it. The remaining-time text is set once
		// here and is not refreshed later.
		discountObj.SetActive(false);
		reminderDay = GenericHelper.FindChildByName(discountObj, "Labelday", true).GetComponent<UILabel>();
		reminderDay.text = Utility.RemaindTime().ToString();

		fx_upgrade = GenericHelper.FindChildByName(root, "fx_ui_weapon_up", true);
		flagMax = GenericHelper.FindChildByName(root, "SpriteMax", true);
		labelExpect = GenericHelper.FindChildByName(root, "LabelExpect", true);

		spriteIcon = GenericHelper.FindChildByName(item, "Icon", true).GetComponent<UISprite>();
		spriteName = GenericHelper.FindChildByName(item, "Spritename", true).GetComponent<UISprite>();
		groups.Add(GenericHelper.FindChildByName(item, "GroupA", true));
		groups.Add(GenericHelper.FindChildByName(item, "GroupB", true));
		groups.Add(GenericHelper.FindChildByName(item, "GroupC", true));
		groups.Add(GenericHelper.FindChildByName(item, "GroupS", true));
		groups.Add(GenericHelper.FindChildByName(item, "GroupSS", true));
		groups.Add(GenericHelper.FindChildByName(item, "GroupSSS", true));
		mask = GenericHelper.FindChildByName(root, "SpriteMask", true);

		GameObject prop1 = GenericHelper.FindChildByName(item, "Prop1", true);

		damageObj = GenericHelper.FindChildByName(item, "Prop2", true);
		rateObj = GenericHelper.FindChildByName(item, "Prop3", true);
		volumeObj = GenericHelper.FindChildByName(item, "Prop4", true);

		damageSlider = GenericHelper.FindChildByName(item, "Progress Bar2", true);
		rateSlider = GenericHelper.FindChildByName(item, "Progress Bar3", true);
		voumeSlider = GenericHelper.FindChildByName(item, "Progress Bar1", true);

		// The "PropOld" label under Prop1 is reused to show the highest level the weapon can
		// reach.
		labelMaxFlag = GenericHelper.FindChildByName(prop1, "PropOld", true).GetComponent<UILabel>();

		labelDamage = GenericHelper.FindChildByName(damageObj, "PropNew", true).GetComponent<UILabel>();
		labelRate = GenericHelper.FindChildByName(rateObj, "PropNew", true).GetComponent<UILabel>();
		labelVolume = GenericHelper.FindChildByName(volumeObj, "PropNew", true).GetComponent<UILabel>();

		// These are the same objects as damageSlider, rateSlider and voumeSlider. The GameObject
		// fields switch them on and off, and these components set how full they are.
		sliderDamage = GenericHelper.FindChildByName(item, "Progress Bar2", true).GetComponent<UISlider>();
		sliderVolume = GenericHelper.FindChildByName(item, "Progress Bar1", true).GetComponent<UISlider>();
		sliderRate = GenericHelper.FindChildByName(item, "Progress Bar3", true).GetComponent<UISlider>();

		UIEventListener.Get(buttonUpgrade).onClick = OnButtonUpgrade;
		UIEventListener.Get(buttonUnLock).onClick = OnButtonBuy;
		UIEventListener.Get(buttonEquipment).onClick = OnButtonDon;
		UIEventListener.Get(buttonToMax).onClick = OnButtonWeaponMax;

		labelState = GenericHelper.FindChildByName(buttonEquipment, "LabelEquipment", true).GetComponent<UILabel>();
		labelToMax = GenericHelper.FindChildByName(buttonToMax, "Label", true).GetComponent<UILabel>();

		labelBuyPrice = GenericHelper.FindChildByName(buttonUnLock, "Label", true).GetComponent<UILabel>();
		spriteBuyItem = GenericHelper.FindChildByName(buttonUnLock, "Sprite", true).GetComponent<UISprite>();

		// Takes the first UILabel found under the upgrade button, whichever child it sits on.
		labelPrice = buttonUpgrade.GetComponentInChildren<UILabel>();
		spritePrice = GenericHelper.FindChildByName(buttonUpgrade, "Sprite", true).GetComponent<UISprite>();

	}

	/// <summary>
	/// Starts at -1, so the first ShowWeapon call only matches it if -1 is passed in.
	/// </summary>
	private int weaponId = -1;
	private int itemId;
	/// <summary>
	/// Filled by GetUpgradePrice on each redraw and read by OnButtonUpgrade when the player clicks.
	/// </summary>
	private int itemCost;

	public void ShowWeapon(int weaponId)
	{
		Start();

		// If the same id is picked again, nothing is redrawn. Upgrades and purchases redraw
		// through the private ShowWeapon instead.
		if (this.weaponId == weaponId) {
			return;
		}
		this.weaponId = weaponId;
		weapon = GameDataMng.UserInfo.GetWeapon(weaponId);
		ShowWeapon();

	}

	private WeaponInfo weapon;
	private int actionType;

	void ShowWeapon()
	{
		// Re-read, so a redraw after a server reply shows the weapon on screen as the player has it.
		weapon = GameDataMng.UserInfo.GetWeapon(weaponId);
		// A null result means the player does not own this weapon. A new instance raised to its
		// first level stands in as the preview, and OnButtonBuy later adds that same instance to
		// UserInfo.
		if (weapon == null) {

			buttonUpgrade.SetActive(false);
			buttonEquipment.SetActive(false);
			buttonToMax.SetActive(false);
			flagMax.SetActive(false);

			weapon = WeaponInfo.Create(weaponId);
			weapon.AddOneLevel();
			discountObj.SetActive(weapon.isDiscount(actionType));

			// For a locked weapon, the buy button and all stats stay hidden. The mask and the
			// LabelExpect text are shown further down for this case.
			if (weapon.GetBaseData().locked) {
				buttonUnLock.SetActive(false);
				damageObj.SetActive(false);
				rateObj.SetActive(false);
				volumeObj.SetActive(false);	
				damageSlider.SetActive(false);
				rateSlider.SetActive(false);
				voumeSlider.SetActive(false);
			}
			else
			{
				buttonUnLock.SetActive(true);
				damageObj.SetActive(true);
				rateObj.SetActive(true);
				volumeObj.SetActive(true);	
				damageSlider.SetActive(true);
				rateSlider.SetActive(true);
				voumeSlider.SetActive(true);

				labelBuyPrice.text = weapon.GetBuyPrice(actionType).ToString();
				// Any buy item other than Money shows the diamond sprite.
				spriteBuyItem.spriteName = weapon.GetBuyItem() == (int)ItemConfig.ItemID.Money? "money" : "diamond";
			}
		}
		else
		{

			discountObj.SetActive(false);

			damageObj.SetActive(true);
			rateObj.SetActive(true);
			volumeObj.SetActive(true);	
			damageSlider.SetActive(true);
			rateSlider.SetActive(true);
			voumeSlider.SetActive(true);

			// At max level, both upgrade buttons are hidden and only the max flag remains.
			if(weapon.IsMaxLevel())
			{
				flagMax.SetActive(true);
				buttonToMax.SetActive(false);
				buttonUpgrade.SetActive(false);			
			}
			else
			{
				flagMax.SetActive(false);
				buttonToMax.SetActive(true);
				buttonUpgrade.SetActive(true);
				labelToMax.text = weapon.GetCostMax().ToString();
				
			}
			buttonEquipment.SetActive(true);
			buttonUnLock.SetActive(false);

			// Chooses between two fixed captions, depending on whether this weapon is the user's
			// main weapon.
			if(weaponId == GameDataMng.UserInfo.MainWeapon)
			{
				labelState.text = "已装配";
			}
			else
			{
				labelState.text = "装配";
			}
		}

		mask.SetActive(weapon.GetBaseData().locked);
		labelExpect.SetActive(weapon.GetBaseData().locked);
		// GetLevelByNumber turns a level number into the grade text that is also used in the group
		// badge names.
		labelMaxFlag.text = "最高可升至" + GameRuntimeData.GetLevelByNumber(weapon.GetMaxLevel()) + "级";

		// For example, if the grade text for weapon.Level is "S", groupName is "GroupS" and only
		// that badge stays on. Text that matches no badge hides all six.
		string groupName = "Group" + GameRuntimeData.GetLevelByNumber(weapon.Level);
		foreach (GameObject g in groups) {
			g.SetActive(g.name == groupName);
		}

		labelDamage.text = Mathf.RoundToInt(weapon.GetDamage()) + "/" + Mathf.RoundToInt(weapon.GetMaxDamage());
		labelVolume.text = Mathf.RoundToInt(weapon.GetVolume()) + "/" + Mathf.RoundToInt(weapon.GetMaxVolume());
		labelRate.text = Mathf.RoundToInt(weapon.GetRate()) + "/" + Mathf.RoundToInt(weapon.GetmaxRate());

		// Each bar is the current value divided by the maximum. For example, damage 30 against a
		// maximum of 120 fills a quarter of the bar.
		sliderDamage.value = weapon.GetDamage() / weapon.GetMaxDamage();
		sliderVolume.value = weapon.GetVolume() / weapon.GetMaxVolume();
		sliderRate.value = weapon.GetRate() / weapon.GetmaxRate();

		spriteIcon.spriteName = weapon.GetImage();
		spriteName.spriteName = weapon.GetImage() + "name";

		weapon.GetUpgradePrice(out itemId, out itemCost);

		// If the price item is neither Money nor Diamond, the price label and sprite keep their
		// previous values.
		if (itemId == (int)ItemConfig.ItemID.Money) {
			labelPrice.text = itemCost.ToString();
			spritePrice.spriteName = "money";
		}
		else if (itemId == (int)ItemConfig.ItemID.Diamond) {
			labelPrice.text = itemCost.ToString();
			spritePrice.spriteName = "diamond";
		}

		// Set for every weapon, including previews and maxed weapons whose button is hidden.
		labelToMax.text = weapon.GetCostMax().ToString();

	}

	/// <summary>
	/// Charges the price saved by the last redraw. If ItemConfig has no entry for itemId, the click
	/// does nothing. Gold upgrades are applied on the client only, while diamond upgrades wait for
	/// the server's reply.
	/// </summary>
	void OnButtonUpgrade(GameObject go)
	{
		ItemConfig item;
		if (GameDataMng.GameInfo.ItemConfig.TryGetValue(itemId, out item)) {
			if (item != null) {
				if (itemId == (int)ItemConfig.ItemID.Money) {
					if (GameDataMng.UserInfo.Gold >= itemCost) {
						GameDataMng.UserInfo.UseGold(itemCost);
						weapon.AddOneLevel();
						ShowAddLevel();
					}
					else {
						// Type 1 sends the player to charge state 1 if they confirm.
						createInforTalkLabel("金币不足，是否去购买金币？",1);
						return;
					}
				}
				else if (itemId == (int)ItemConfig.ItemID.Diamond) {
					if (GameDataMng.UserInfo.Diamond >= itemCost) {
						
						// Sends the current level, so the server can compare it with its own
						// record of the weapon. The reply applies to this weapon, even if another
						// one is shown by then.
						WeaponInfo upgraded = weapon;
						WebRequestHelper.WeaponUpgrade(weapon.ID,weapon.Level, itemCost, (msg) => {
							if (Utility.WebSucceed(msg)) {
								upgraded.AddOneLevel();
								ShowAddLevel();
							} else {
								// Three error codes get a response: not enough diamonds, a level
								// mismatch corrected from the server, and a weapon that is not
								// unlocked. Any other code is only logged.
								int status = Utility.GetWebError(msg);
								Debug.Log("error = " + status);
								if (status == (int)WebError.NotEnoughDiamond) {
									Utility.NotEnoughDiamond(gameObject);
								}
								else if (status == (int)WebError.InfoError) {
									// The server's record of the level replaces the local one
									// before the message box closes and the panel redraws.
									int level = (int) msg["Level"];
									upgraded.Level = level;
									UIMessageBox.Create(gameObject, new MessageBoxData(){body = "您的武器信息有误"}, (n) =>
										{
											ShowWeapon();
										});
								}
								else if (status == (int)WebError.NotUnlock) {
									GameDataMng.UserInfo.RemoveWeapon(upgraded);
									// Cleared only if the removed weapon is still the one shown.
									// The redraw after the box closes reads UserInfo again either
									// way.
									if (weapon == upgraded) weapon = null;
									UIMessageBox.Create(gameObject, new MessageBoxData(){body = "请先解锁该武器"}, (n) =>
										{
											ShowWeapon();
										});
								}
							}
						});
						
					}
					else {
						createInforTalkLabel("钻石不足，是否去购买钻石？",2);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Turning the effect off and on again restarts it even if it is already showing. The max-flag
	/// lines are overwritten by the ShowWeapon call that follows.
	/// </summary>
	void ShowAddLevel()
	{
		fx_upgrade.SetActive(false);
		fx_upgrade.SetActive(true);
		UIStateManager.share.ShowCommon(true);

		if (weapon.IsMaxLevel()) {
			flagMax.SetActive(true);
			buttonToMax.SetActive(false);
		}

		ShowWeapon();

	}
	/// <summary>
	/// On OK, type 1 or 2 is passed to ToStateCharge. Any other type, or any other answer, just
	/// closes the box.
	/// </summary>
	public void createInforTalkLabel(string str,int type)
	{
		MessageBoxData data = new MessageBoxData(){body = str};
		UIMessageBox.Create(gameObject, data, (n) =>
			{
				if (n == MessageBoxData.OK)
				{
					if(type == 1)
					{
						UIStateManager.share.ToStateCharge(1);
					}
					else if(type == 2)
					{
						UIStateManager.share.ToStateCharge(2);
					}
				}
			});
	}


	/// <summary>
	/// Here weapon is the preview instance built in ShowWeapon. GetBuyPrice is called again at each
	/// step with the same actionType.
	/// </summary>
	void OnButtonBuy(GameObject go)
	{
		if (weapon.GetBuyItem() == (int)ItemConfig.ItemID.Money) {
			if (GameDataMng.UserInfo.Gold < weapon.GetBuyPrice(actionType)) {
				createInforTalkLabel("金币不足，是否去购买金币？",1);
				return;
			}
			// Gold purchases are applied on the client only: first the gold is spent, then the
			// weapon is added.
			GameDataMng.UserInfo.UseGold(weapon.GetBuyPrice(actionType));
			GameDataMng.UserInfo.AddWeapon(weapon);
			// ShowAddLevel redraws from UserInfo, which now holds the preview instance, so the
			// panel switches to the owned view.
			ShowAddLevel();
			UIStateManager.share.freshWeapon();
		}
		else if (weapon.GetBuyItem() == (int)ItemConfig.ItemID.Diamond) {
			if (GameDataMng.UserInfo.Diamond < weapon.GetBuyPrice(actionType)) {
				
				createInforTalkLabel("钻石不足，是否去购买钻石？",2);
				return;
			}
			// Keeps a reference to the instance, so the reply adds the weapon that was clicked
			// even if the panel has moved on.
			WeaponInfo bought = weapon;
			WebRequestHelper.WeaponBuy(weapon.ID, weapon.GetBuyPrice(actionType), (msg) => {
				if(Utility.WebSucceed(msg)){
					GameDataMng.UserInfo.AddWeapon(bought);
					ShowAddLevel();
					UIStateManager.share.freshWeapon();
				}else{
					int status = Utility.GetWebError(msg);
					Debug.Log("error = " + status);
					// Other error codes are only logged, and the panel stays in preview.
					if (status == (int)WebError.NotEnoughDiamond) {
						Utility.NotEnoughDiamond(gameObject);
					}
				}
			});

		}
	}

	/// <summary>
	/// The weapon to equip comes from GameRuntimeData.currentselectEquipment. Only the caption is
	/// changed; the panel is not redrawn.
	/// </summary>
	void OnButtonDon(GameObject go)
	{
		GameRuntimeData.SetPlayerWeaponMainSelected(GameRuntimeData.currentselectEquipment);
		labelState.text = "已装配";
	}

	void OnButtonWeaponMax(GameObject go)
	{
		// Checks the diamonds on the client before asking the server. If the check fails, the user
		// is offered the diamond charge screen.
		if (GameDataMng.UserInfo.Diamond >= weapon.GetCostMax()){

			WeaponInfo upgraded = weapon;
			WebRequestHelper.WeaponUpgradeToMax(weapon.ID, weapon.GetCostMax(), (msg)=> {
				if(Utility.WebSucceed(msg)){
					// Sets the captured instance to its top level. ShowAddLevel then redraws from
					// UserInfo.
					upgraded.ToMaxLevel();
					ShowAddLevel();
				}else{
					int status = Utility.GetWebError(msg);
					Debug.Log("error = " + status);
					if (status == (int)WebError.NotEnoughDiamond) {
						Utility.NotEnoughDiamond(gameObject);
					}
					else if (status == (int)WebError.NotUnlock) {
						GameDataMng.UserInfo.RemoveWeapon(upgraded);
						if (weapon == upgraded) weapon = null;
						// Unlike the message box on the upgrade path, this one sets Single.
						UIMessageBox.Create(gameObject, new MessageBoxData(){body = "请先解锁该武器", Single = true}, (n) =>
							{
								ShowWeapon();
							});
					}
				}
			});
		}
		else {
			createInforTalkLabel("钻石不足，是否去购买钻石？",2);
			return;
		}
	}

	/// <summary>
	/// Hides the effect, so the next upgrade starts it from the off state.
	/// </summary>
	void OnDisable()
	{
		fx_upgrade.SetActive(false);
	}
}
