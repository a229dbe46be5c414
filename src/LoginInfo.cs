/// <summary>
/// One day (1..7) of the daily sign-in cycle (UserInfo.loginInfos), saved with LitJson.
/// </summary>
public class LoginInfo
{
	/// <summary>
	/// Day 1..7, the key of the LoginConfig reward.
	/// </summary>
	public int Day;

	/// <summary>
	/// 1 once the day's reward was taken (UserInfo.SignIn); ClearLoginInfos starts the days again.
	/// </summary>
	public int Flag;

	public LoginInfo()
	{
	}

	public bool CanGet()
	{
		return Flag == 0;
	}
}
