/*
 * Routes each purchase by its price in hundredths. Buy(int) picks the platform tag sent with the
 * order request, and Buy() later calls the matching Java helper. For example, price 8 gives 800,
 * which is at most 1000, so the short path is used; price 12 gives 1200 and the full path with
 * order details.
 */
using UnityEngine;

public class UucunStoreHelper : PassiveStoreHelper
{
	private AndroidJavaClass ajClass;

	public override void Buy(int gcId)
	{
		float num = GetPrice((PEnum)gcId) * 100f;
		platform = (((double)num <= 1000.0) ? "UUCUN_SHORT" : "UUCUN");
		base.Buy(gcId);
	}

	protected override void Buy()
	{
		string pName = GetPName(pEnum);
		float num = GetPrice(pEnum) * 100f;
		Debug.Log("orderId: " + orderId + " price: " + num + " name: " + pName + " no: " + pEnum + " tradeTime: " + tradeTime + " id: " + GameDataMng.UserInfo.ID);
		if ((double)num <= 1000.0)
		{
			Debug.Log("short pay");
			ajClass = new AndroidJavaClass("com.lorberen.platform_short.UucunHelper");
			ajClass.CallStatic("uucunPay", "3D合金战队", pName, (int)num);
		}
		else
		{
			Debug.Log("third pay");
			ajClass = new AndroidJavaClass("com.lorberen.platform.UucunHelper");
			ajClass.CallStatic("uucunPay", orderId, num.ToString(), pName, pEnum.ToString(), tradeTime, GameDataMng.UserInfo.ID.ToString());
		}
	}
}
