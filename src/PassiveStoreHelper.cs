/*
 * Confirms payments by polling. OnSucceed queues the current orderId once, and Update requests
 * confirmation of each order whose wait has run out. ConfirmCallback then completes the order
 * through the base handler or re-arms it, and drops it after its tenth failed confirmation.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class PassiveStoreHelper : StoreHelper
{
	private List<PassiveOrder> passOrders = new List<PassiveOrder>();

	public override void OnSucceed(string note)
	{
		PassiveOrder passiveOrder = passOrders.Find((PassiveOrder n) => n.OrderId == orderId);
		if (passiveOrder == null)
		{
			passiveOrder = new PassiveOrder
			{
				OrderId = orderId
			};
			passOrders.Add(passiveOrder);
		}
	}

	protected override void ConfirmCallback(JsonData msg)
	{
		// Replies for orders not in the queue are ignored, so the base UI refresh does not run for
		// them.
		string id = (string)msg["orderId"];
		PassiveOrder order = passOrders.Find((PassiveOrder n) => n.OrderId == id);
		if (order == null)
		{
			return;
		}
		if (Utility.WebSucceed(msg))
		{
			base.ConfirmCallback(msg);
			passOrders.Remove(order);
		}
		else if (!order.Reset())
		{
			passOrders.Remove(order);
		}
	}

	public override void OnFailed(string note)
	{
	}

	private void Update()
	{
		foreach (PassiveOrder passOrder in passOrders)
		{
			if (passOrder.OnUpdate(Time.deltaTime))
			{
				ConfirmOrder(passOrder.OrderId);
			}
		}
	}
}
