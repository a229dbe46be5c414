/// <summary>
/// State of one run (GameDataMng.BattleInfo; ShootManager makes a new one for every battle): run
/// speed, ammo left in the clip, revives left and their price, and the in-run mission that a Mail
/// pick-up opens.
/// </summary>
public class BattleInfo
{
	//每局复活次数
	const int maxRevive = 3;
	//第一次复活的钻石价格，之后每次翻倍
	const int revivePrice = 10;

	/// <summary>
	/// Forward speed of the run (Player.speed at the start).
	/// </summary>
	public float Speed;

	/// <summary>
	/// Ammo left in the clip of the weapon in hand.
	/// </summary>
	public float VolumeLeft;

	/// <summary>
	/// Gold picked up in this run, added to GameScore.totalGolden.
	/// </summary>
	public int Gold;

	/// <summary>
	/// Revives left in this run.
	/// </summary>
	public int ReviveTime = maxRevive;

	/// <summary>
	/// The mission shown in the run, null when none.
	/// </summary>
	public MissionInfo CurrentMission;

	public BattleInfo()
	{
	}

	/// <summary>
	/// Revives already used in this run (sent to the server with Relive).
	/// </summary>
	public int GetAlready()
	{
		return maxRevive - ReviveTime;
	}

	/// <summary>
	/// Diamonds for the next revive: 10, 20, 40 for the first, second, third.
	/// </summary>
	public int GetRevivePrice()
	{
		return revivePrice << GetAlready();
	}

	public bool HasMission()
	{
		return CurrentMission != null;
	}

	/// <summary>
	/// Starts the mission of that MissionConfig id from 0.
	/// </summary>
	public void AddMission(int missionId)
	{
		CurrentMission = new MissionInfo
		{
			ID = missionId
		};
	}

	/// <summary>
	/// Counts for the current mission when its condition is the one reported.
	/// </summary>
	public void AddMissionCnt(string condition, int number)
	{
		if (CurrentMission != null && CurrentMission.GetCondition() == condition)
		{
			CurrentMission.AddCount(number);
		}
	}

	public void ClearMission()
	{
		CurrentMission = null;
	}
}
