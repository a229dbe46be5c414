/// <summary>
/// Tracks the confirmation polling for one order. OnUpdate counts the delay down and reports once
/// when it runs out, then stays quiet until Reset re-arms a 5-second wait. Reset re-arms at most 9
/// times. Orders compare equal by OrderId.
/// </summary>
public class PassiveOrder
{
	public string OrderId;

	public string TradeTime;

	private float delay;

	private int cnt;

	private bool inCheck;

	public bool OnUpdate(float delta)
	{
		if (inCheck)
		{
			return false;
		}
		delay -= delta;
		if (delay < 0f)
		{
			inCheck = true;
			return true;
		}
		return false;
	}

	public bool Reset()
	{
		cnt++;
		if (cnt < 10)
		{
			delay = 5f;
			inCheck = false;
			return true;
		}
		return false;
	}

	public override bool Equals(object obj)
	{
		PassiveOrder passiveOrder = obj as PassiveOrder;
		if (passiveOrder != null)
		{
			return passiveOrder.OrderId == OrderId;
		}
		return false;
	}
}
