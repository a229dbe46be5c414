/// <summary>
/// The account's state of one campaign stage (UserInfo.StageMission), saved with LitJson.
/// </summary>
public class StageMissionInfo
{
	public int stageId;

	/// <summary>
	/// 1 once the stage can be played (stage 1 from the start, the next one when a stage is
	/// cleared), 0 before.
	/// </summary>
	public int locked;

	/// <summary>
	/// Best star count, 0..3.
	/// </summary>
	public int star;

	/// <summary>
	/// Runs left today; UserInfo.StageMissionTimes sets 5 on the first look of a new day.
	/// </summary>
	public int Times;

	/// <summary>
	/// Time (seconds) Times was last reset.
	/// </summary>
	public int LastTime;

	/// <summary>
	/// 1 once the first-clear reward was taken.
	/// </summary>
	public int Flag;

	public StageMissionInfo()
	{
	}
}
