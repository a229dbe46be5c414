/*
 * Sends purchases to an Android Java helper class: OnInit binds the class after the base setup,
 * and Buy() passes the server's order id with the product's name, description and price.
 */
using UnityEngine;

public class AlipayStoreHelper : PassiveStoreHelper
{
	private AndroidJavaClass ajClass;

	protected override void OnInit()
	{
		base.OnInit();
		ajClass = new AndroidJavaClass("com.lorberen.platform.AlipayHelper");
	}

	protected override void Buy()
	{
		string pName = GetPName(pEnum);
		string pDesc = GetPDesc(pEnum);
		float price = GetPrice(pEnum);
		Debug.Log("pName = " + pName + " pDesc = " + pDesc + " orderId = " + orderId + " price = " + price);
		ajClass.CallStatic("alipayPay", orderId, pName, pDesc, price);
	}
}
