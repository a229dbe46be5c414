/// <summary>
/// Progress of one mission (MissionConfig row): the account's daily missions in
/// UserInfo.userMissions, saved with LitJson, and the in-battle mission of BattleInfo.
/// </summary>
public class MissionInfo
{
	public int ID;

	/// <summary>
	/// Count reached so far towards the config's conditionNumber.
	/// </summary>
	public int Completion;

	/// <summary>
	/// Server time (seconds) the reward was last taken; a time of today means taken today.
	/// </summary>
	public int LastTime;

	private MissionConfig mConfig;

	public MissionInfo()
	{
	}

	private MissionConfig GetConfig()
	{
		if (mConfig == null)
		{
			Database.instance.missionConfigDB.MissionConfigData.TryGetValue(ID, out mConfig);
		}
		return mConfig;
	}

	/// <summary>
	/// Counter key this mission listens to (GameRuntimeData.SetMission), e.g. "Fight".
	/// </summary>
	public string GetCondition()
	{
		return GetConfig().condition;
	}

	public string GetDesc()
	{
		return GetConfig().description;
	}

	public int GetTarget()
	{
		return GetConfig().conditionNumber;
	}

	public int GetRewardId()
	{
		return GetConfig().rewardId;
	}

	public int GetRewardNum()
	{
		return GetConfig().rewardNumber;
	}

	public void AddCount(int n)
	{
		Completion += n;
	}

	/// <summary>
	/// The reward was taken at lastTime: progress starts again for the next day.
	/// </summary>
	public void Complete(int lastTime)
	{
		LastTime = lastTime;
		Completion = 0;
	}
}
