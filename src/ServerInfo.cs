using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Data kept on the device between sessions for screens that work without the server: the local
/// leaderboard shown when the rank request fails. Saved as JSON to UserSaveData/ServerInfo.
/// </summary>
public class ServerInfo
{
	const string fileName = "ServerInfo";
	//本地排行榜行数：1..999
	const int rankCount = 999;
	const int topScore = 100000;

	/// <summary>
	/// Leaderboard rows keyed 1..999, none of them a player (ID -1); MainManager.ResetRankList
	/// raises their scores now and then.
	/// </summary>
	public Dictionary<int, RankInfo> Ranks = new Dictionary<int, RankInfo>();

	public ServerInfo()
	{
	}

	/// <summary>
	/// Reads the saved leaderboard, or makes a new one when there is none.
	/// </summary>
	public static ServerInfo Create()
	{
		ServerInfo info = GameSaveLoadMng.loadStringFromFile<ServerInfo>(fileName, false);
		if (info == null || info.Ranks == null || info.Ranks.Count < rankCount)
		{
			info = new ServerInfo();
			info.CreateRanks();
		}
		return info;
	}

	public void Save()
	{
		GameSaveLoadMng.saveStringToFile(JsonMapper.ToJson(this), fileName);
	}

	/// <summary>
	/// Row i gets a score that falls with i (row 1 about topScore), a random nickname and a random
	/// role portrait.
	/// </summary>
	private void CreateRanks()
	{
		List<List<string>> names = null;
		try
		{
			names = GenericHelper.ReadCSV("documents/nicknames");
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("nicknames: " + e.Message);
		}
		Ranks.Clear();
		for (int i = 1; i <= rankCount; i++)
		{
			int score = topScore * (rankCount + 1 - i) / rankCount;
			Ranks.Add(i, new RankInfo
			{
				ID = -1,
				Rank = i,
				Score = Mathf.Max(0, score - Random.Range(0, topScore / rankCount)),
				NickName = names != null ? Utility.GetRandomName(names) : "玩家" + i,
				Portrait = RankInfo.GetImage(Random.Range(0, 3))
			});
		}
	}
}
