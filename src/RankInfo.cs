/// <summary>
/// One leaderboard row. Rows come from the server's rank list or from the local list in
/// ServerInfo.Ranks, where ID -1 marks a row that is not a player. Saved with LitJson, so the data
/// are public fields.
/// </summary>
public class RankInfo
{
	public int ID;

	public int Rank;

	public int Score;

	public string NickName = string.Empty;

	public string Portrait = string.Empty;

	public RankInfo()
	{
	}

	/// <summary>
	/// Copy of a row, so the shown list can renumber Rank without touching the stored one.
	/// </summary>
	public RankInfo(RankInfo other)
	{
		ID = other.ID;
		Rank = other.Rank;
		Score = other.Score;
		NickName = other.NickName;
		Portrait = other.Portrait;
	}

	/// <summary>
	/// The row of the logged-in account: same user id.
	/// </summary>
	public bool IsMe()
	{
		return GameDataMng.UserInfo != null && ID == GameDataMng.UserInfo.ID;
	}

	/// <summary>
	/// Portrait sprite of a role, e.g. role 1 gives "play1", the role's sprite in the battle UI.
	/// </summary>
	public static string GetImage(int role)
	{
		return "play" + role;
	}
}
