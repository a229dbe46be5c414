/*
 * One purchase entry in a charge list. Init runs the one-time child lookup from Start first, so it
 * works even before Unity calls Start. It then fills the icon, name and price from the
 * ChargeConfig and the item configs. The sell button asks for confirmation and buys by product:
 * energy and gold are paid with diamonds through web requests and applied locally on success, and
 * diamonds go through StoreHelper for real money. The parameterless Init redraws the entry with
 * the stored values.
 */
using UnityEngine;

public class UIChargeItem :MonoBehaviour
{
	private ChargeConfig chargeConfig;
	private ItemConfig productInfo;
	private ItemConfig priceInfo;
	private int idx;
	private UISprite pIconSprite;
	private UILabel pNameLabel;
	private UISprite moneySprite;
	private UILabel moneyLabel;
	private GameObject  sellBtn;
	private GameObject firstBuyObj;
	private GameObject parent;

	/// <summary>
	/// Ensures the child lookups and click wiring happen once, whether Start is reached through
	/// Init or through Unity.
	/// </summary>
	private bool m_start;

    void Start()
    {
        if (m_start) return;
        m_start = true;
		pIconSprite = GenericHelper.FindChildByName(gameObject, "pIcon", true).GetComponent<UISprite>();
		pNameLabel = GenericHelper.FindChildByName(gameObject, "pName", true).GetComponent<UILabel>();
		moneySprite = GenericHelper.FindChildByName(gameObject, "money", true).GetComponent<UISprite>();
		moneyLabel = GenericHelper.FindChildByName(gameObject, "price", true).GetComponent<UILabel>();
		sellBtn = GenericHelper.FindChildByName(gameObject, "Button - Sell", true);
		firstBuyObj = GenericHelper.FindChildByName(gameObject, "Labelcharge",true);
		UIEventListener.Get(sellBtn).onClick = SellBtnCallback;
    }
	
	
	public void Init(GameObject parent, ChargeConfig config, int index)
	{
		Start();
		this.parent = parent;

		chargeConfig = config;
		idx = index;
		// Hidden on every redraw, and shown again below only for the diamond case.
		firstBuyObj.SetActive(false);
		
		// A missing config leaves the field null; the asserts report it, but the next line still
		// reads it.
		GameDataMng.GameInfo.ItemConfig.TryGetValue(config.ProductID, out productInfo);
		GameDataMng.GameInfo.ItemConfig.TryGetValue(config.PriceID, out priceInfo);
		MyDebug.Assert(productInfo != null, "productInfo is null!");
		MyDebug.Assert(priceInfo != null, "priceInfo is null!");
		// The icon name is the item image plus the list index, so image "x" at index 3 gives
		// "x_3".
		pIconSprite.spriteName = string.Format("{0}_{1}", productInfo.Image, index);
		// Diamond icons exist only up to index 5; higher indices reuse the _5 sprite.
		if(productInfo.ID == 2 && index >= 6)
		{
			pIconSprite.spriteName = string.Format("{0}_{1}", productInfo.Image, 5);
		}
		// Diamond entries show the first-purchase label until firstPayFlag is set.
		if(productInfo.ID == 2 && GameDataMng.UserInfo.firstPayFlag == 0)
		{
			firstBuyObj.SetActive(true);
		}
		// The label joins the product count and item name behind a fixed prefix.
		pNameLabel.text = string.Format("购买{0}{1}", chargeConfig.ProductNum, productInfo.Name);
		moneySprite.spriteName = priceInfo.Image;
		moneyLabel.text = chargeConfig.PriceNum.ToString();
	}
	public void Init()
	{
		Init(parent, chargeConfig, idx);
	}
	
	private void SellBtnCallback(GameObject go)
	{
		// The [99ff00]…[-] pairs are NGUI colour tags around the price and product figures.
		string tips = string.Format("是否花费[99ff00]{0}[-]{1}购买[99ff00]{2}[-]{3}？"
		                            , chargeConfig.PriceNum, priceInfo.Name, chargeConfig.ProductNum, productInfo.Name);
		// Energy purchase checks diamonds locally before asking, and only a confirm result of 1
		// sends the request. On success it spends the diamonds locally and adds the energy item.
		if(productInfo.ID == (int)ItemConfig.ItemID.PowerAdd)
		{
			if(GameDataMng.UserInfo.Diamond < chargeConfig.PriceNum)
			{
				MessageBoxData data = new MessageBoxData();
				data.body = "钻石不足";
				data.Single = true;
				UIMessageBox.Create(parent, data, n => {});				
				return;
			}
			MessageBoxData mdata = new MessageBoxData();
			mdata.body = tips;
			UIMessageBox.Create(parent, mdata, n => {
				if(n == 1)
				{
					WebRequestHelper.BuyEnergy(chargeConfig.ID,(LitJson.JsonData msg)=>{
						if(Utility.WebSucceed(msg)){
							GameDataMng.UserInfo.UseDiamond(chargeConfig.PriceNum);
							GameDataMng.UserInfo.AddItem(chargeConfig.ProductID, chargeConfig.ProductNum);
							UIStateManager.share.ShowCommon();
						}else{
							int error = Utility.GetWebError(msg);
							Debug.Log("error = "+ error);
							// Error code 100 from the server gets the same message box as the
							// local diamond check.
							if(error == 100)
							{
								MessageBoxData data = new MessageBoxData();
								data.body = "钻石不足";
								data.Single = true;
								UIMessageBox.Create(parent, data, x => {});	
							}
						}
					});
				}
			});
		}
		else if(productInfo.ID == (int)ItemConfig.ItemID.Money)
		{
			if(GameDataMng.UserInfo.Diamond < chargeConfig.PriceNum)
			{
				MessageBoxData data = new MessageBoxData();
				data.body = "钻石不足";
				data.Single = true;
				UIMessageBox.Create(parent, data, n => {});	
			}
			else
			{
				MessageBoxData mdata = new MessageBoxData();
				mdata.body = tips;
				UIMessageBox.Create(parent, mdata, n => {
					if(n == 1)
					{
						// The gold request sends the charge id, the price and the current gold.
						// Success adds the product and refreshes the common display.
						WebRequestHelper.BuyGold(chargeConfig.ID, chargeConfig.PriceNum, GameDataMng.UserInfo.Gold,(LitJson.JsonData msg)=>{							
							if(Utility.WebSucceed(msg)){
								GameDataMng.UserInfo.AddItem(chargeConfig.ProductID, chargeConfig.ProductNum);
								UIStateManager.share.ShowCommon();
							}else{
								int error = Utility.GetWebError(msg);
								Debug.Log("error = "+ error);
								if(error == 100)
								{
									MessageBoxData data = new MessageBoxData();
									data.body = "钻石不足";
									data.Single = true;
									UIMessageBox.Create(parent, data, x => {});	
								}
							}
						});
					}
				});
			}
		}
		else if(productInfo.ID == (int)ItemConfig.ItemID.Diamond)
		{
			// This format skips placeholder {1} because the price is shown as RMB instead of an
			// item name.
			tips = string.Format("是否花费[99ff00]{0}[-]RMB购买[99ff00]{2}[-]{3}？"
			                     , chargeConfig.PriceNum, priceInfo.Name, chargeConfig.ProductNum, productInfo.Name);
			MessageBoxData data = new MessageBoxData();
			data.body = tips;			
			UIMessageBox.Create(parent, data, n => 
			{
				if(n == 1)
				{
					// The store purchase is started by charge id; nothing is changed locally here.
					StoreHelper.getInstance().Buy(chargeConfig.ID);
				}
			});				

		}
	}
}
