/*
 * Shows one skill item row. Init saves the skill data, calls Start once to find the widgets, and
 * shows one of two views. The buy view has the price and the number owned; when locked is false,
 * only the wish button is shown. Buying spends gold on the client, limited by the item's hold cap,
 * then updates the count, the shared currency bar and the guide state.
 */
using UnityEngine;

public class UIItemItem : MonoBehaviour
{
	UILabel nameLabel;
	UILabel contentLabel;
	UILabel priceLabel;
	UILabel holdLabel;
	UISprite iconSprite;
	GameObject itemButton;
	GameObject reward;
	GameObject itemNumber;
	GameObject itemPlayerNumber;
	GameObject wishButton;

	SkillDB.SkillData info;

	/// <summary>
	/// Lets Init call Start before Unity does without finding the widgets a second time.
	/// </summary>
	bool m_start = false;

	void Start()
	{
		if (m_start) {
			return;
		}
		m_start = true;

		GameObject name = GenericHelper.FindChildByName(gameObject, "Name", true);
		GameObject content = GenericHelper.FindChildByName(gameObject, "Content", true);
		itemNumber = GenericHelper.FindChildByName(gameObject, "Number", true);
		itemPlayerNumber = GenericHelper.FindChildByName(gameObject, "PlayerNumber", true);
		wishButton = GenericHelper.FindChildByName(gameObject, "WishButton", true);
		GameObject image = GenericHelper.FindChildByName(gameObject, "Image", true);

		itemButton = GenericHelper.FindChildByName(gameObject, "ButtonItem", true);
		reward = GenericHelper.FindChildByName(gameObject, "Reward", true);
		nameLabel = name.GetComponent<UILabel>();
		contentLabel = content.GetComponent<UILabel>();
		priceLabel = itemNumber.GetComponent<UILabel>();
		holdLabel = itemPlayerNumber.GetComponent<UILabel>();
		iconSprite = image.GetComponent<UISprite>();

		UIEventListener.Get(itemButton).onClick = OnButtonBuy;

	}

	/// <summary>
	/// Resets every widget to the buy view first. The locked check below then switches to the wish
	/// view when needed.
	/// </summary>
	public void Init(SkillDB.SkillData skillInfo)
	{
		info = skillInfo;
		Start();

		wishButton.SetActive(false);
		itemButton.SetActive(true);
		reward.SetActive(true);
		itemNumber.SetActive(true);
		itemPlayerNumber.SetActive(true);

		nameLabel.text = skillInfo.showName;
		contentLabel.text = skillInfo.showIntroduction;
		priceLabel.text = skillInfo.buyCoin.ToString();
		// Shows how many of this item the user owns now, not a saved value.
		holdLabel.text = string.Format("{0}", GameDataMng.UserInfo.GetItemNum(skillInfo.id));

		if (skillInfo.locked == false) {
			wishButton.SetActive(true);
			itemButton.SetActive(false);
			reward.SetActive(false);
			itemNumber.SetActive(false);
			itemPlayerNumber.SetActive(false);
		}
		iconSprite.spriteName = skillInfo.name;

	}
	/// <summary>
	/// Redraws from the saved data, so Init must have run at least once.
	/// </summary>
	public void Refresh()
	{
		Init(info);
	}
	void OnButtonBuy(GameObject go)
	{
		// When the user lacks gold, they go straight to charge state 1 with no prompt.
		if (GameDataMng.UserInfo.Gold >= info.buyCoin) {
			int hold = GameDataMng.UserInfo.GetItemNum(info.id);
			// Refuses when the owned count has reached the cap. For example, owning 5 with hold 5
			// shows the limit message and buys nothing.
			if (hold >= info.hold) {
				MessageBoxData data = new MessageBoxData(){body = string.Format("道具数量已经达到最大值({0})", info.hold), Single = true};
				UIMessageBox.Create(gameObject, data, (n) =>
					{
						StatePrepare.Share.SetGuideInit();
					});
				return;
			}
			// The item is added first, then gold is spent, and the owned count is read back for
			// the label.
			GameDataMng.UserInfo.AddItem((int)info.id);
			GameDataMng.UserInfo.UseGold((int)info.buyCoin);
			holdLabel.text = string.Format("{0}", GameDataMng.UserInfo.GetItemNum(info.id));
			UIStateManager.share.ShowCommon(true);
			StatePrepare.Share.SetGuideInit();

		} else {
			UIStateManager.share.ToStateCharge(1);
		}
	}
}
