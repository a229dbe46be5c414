/// <summary>
/// Global holder of the five data objects: the logged-in account, the config tables, the local
/// leaderboard, the user settings and the running battle. MainManager.getInstance fills
/// UserSetting, GameInfo and ServerInfo; the login screen sets UserInfo; ShootManager makes a new
/// BattleInfo for every run.
/// </summary>
public static class GameDataMng
{
	public static UserInfo UserInfo;

	public static GameInfo GameInfo;

	public static ServerInfo ServerInfo;

	public static Setting UserSetting;

	public static BattleInfo BattleInfo;
}
