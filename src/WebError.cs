/// <summary>
/// Error codes of the game server's replies, read with Utility.GetWebError.
/// </summary>
public enum WebError
{
	/// <summary>钻石不足</summary>
	NotEnoughDiamond = 100,
	/// <summary>The client's level or price is out of date; the reply carries the server's values.</summary>
	InfoError = 101,
	/// <summary>The role or weapon is not unlocked.</summary>
	NotUnlock = 102,
	/// <summary>今日已签到</summary>
	SignedIn = 103,
	/// <summary>奖励已经领取</summary>
	RewardGot = 104,
}
