/*
 * Runs in-app purchases through a single persistent "Store" object. Init builds that object and
 * loads the products. Buy(int) records the id and requests an order for the current platform tag;
 * on a "Succeed" reply it stores orderId and tradeTime and calls Buy(), which subclasses override
 * to start the payment. The base Buy() reports success at once, OnSucceed sends the confirmation,
 * and ConfirmCallback refreshes the charge UI.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class StoreHelper : MonoBehaviour
{
	private static StoreHelper mInst;

	protected int lastPid;

	protected PEnum pEnum;

	protected string orderId;

	protected string tradeTime;

	private Dictionary<PEnum, PItemInfo> pItems = new Dictionary<PEnum, PItemInfo>();

	protected string platform = "PC";

	public static StoreHelper getInstance()
	{
		if (mInst == null)
		{
			Init();
		}
		return mInst;
	}

	public static void Init()
	{
		if (mInst == null)
		{
			GameObject obj = new GameObject();
			Object.DontDestroyOnLoad(obj);
			obj.name = "Store";
			// Init is the only place mInst is set, and it always adds the UucunStoreHelper
			// subclass, so that subclass's overrides run for every purchase.
			mInst = obj.AddComponent<UucunStoreHelper>();
			mInst.OnInit();
		}
	}

	protected virtual void OnInit()
	{
		foreach (KeyValuePair<int, ChargeConfig> item in GameDataMng.GameInfo.ChargeConfig)
		{
			ChargeConfig value = item.Value;
			// Only charge entries with ProductID 2 become products; a repeated ID makes
			// Dictionary.Add throw.
			if (value.ProductID == 2)
			{
				AddOneProduct((PEnum)value.ID, value.ProductName, value.PriceNum, value.ProductNum);
			}
		}
	}

	private void AddOneProduct(PEnum pEnum, string pName, float price, int diamond)
	{
		pItems.Add(pEnum, new PItemInfo
		{
			PEnum = pEnum,
			PName = pName,
			Price = price,
			Diamond = diamond
		});
	}

	public virtual void Buy(int gcId)
	{
		// lastPid is the id that Retry buys again.
		lastPid = gcId;
		RequestOrder((PEnum)gcId);
	}

	protected virtual void RequestOrder(PEnum pEnum)
	{
		this.pEnum = pEnum;
		WebRequestHelper.RequestOrder(pEnum, platform, delegate(JsonData msg)
		{
			if ((string)msg["result"] == "Succeed")
			{
				orderId = (string)msg["orderid"];
				tradeTime = (string)msg["tradetime"];
				Buy();
			}
			else
			{
				// On failure, orderId and tradeTime keep the previous order's values.
				Debug.LogError("get order failed");
			}
		});
	}

	protected virtual void Buy()
	{
		OnSucceed(string.Empty);
	}

	public virtual void OnSucceed(string note)
	{
		ConfirmOrder(orderId);
	}

	public virtual void OnFailed(string note)
	{
	}

	protected void ConfirmOrder(string orderId)
	{
		WebRequestHelper.ConfirmOrder(orderId, platform, ConfirmCallback);
	}

	protected virtual void ConfirmCallback(JsonData msg)
	{
		UIStateManager.share.ShowCommon(true);
		UIStateManager.share.RefreshCharge();
	}

	/// <summary>
	/// These four getters log an error and return an empty or zero default for an unknown PEnum
	/// instead of throwing.
	/// </summary>
	protected string GetPName(PEnum pEnum)
	{
		PItemInfo value;
		if (pItems.TryGetValue(pEnum, out value) && value != null)
		{
			return value.PName;
		}
		Debug.LogError("get product name : cannot find product by enum " + pEnum);
		return string.Empty;
	}

	protected string GetPDesc(PEnum pEnum)
	{
		PItemInfo value;
		if (pItems.TryGetValue(pEnum, out value) && value != null)
		{
			return value.Desc;
		}
		Debug.LogError("get product describe : cannot find product by enum " + pEnum);
		return string.Empty;
	}

	protected int GetDiamond(PEnum pEnum)
	{
		PItemInfo value;
		if (pItems.TryGetValue(pEnum, out value) && value != null)
		{
			return value.Diamond;
		}
		Debug.LogError("get diamond : cannot find product by enum " + pEnum);
		return 0;
	}

	protected float GetPrice(PEnum pEnum)
	{
		PItemInfo value;
		if (pItems.TryGetValue(pEnum, out value) && value != null)
		{
			return value.Price;
		}
		Debug.LogError("get price : cannot find product by enum " + pEnum);
		return 0f;
	}

	public void Retry()
	{
		Buy(lastPid);
	}
}
