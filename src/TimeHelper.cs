/// <summary>
/// Formats seconds as zero-padded minutes:seconds; for example, 125 becomes "02:05".
/// </summary>
public class TimeHelper
{
	public static string Format(int seconds)
	{
		int minutes = seconds / 60;
		seconds %= 60;
		return string.Format("{0:D2}:{1:D2}", minutes, seconds);
	}
}
