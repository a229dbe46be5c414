/// <summary>
/// Mode of the next battle, kept in UserInfo.StageMode: Finite is a campaign stage, Infinite the
/// endless run.
/// </summary>
public enum StageModeType
{
	Finite,
	Infinite,
	InfinityStart,
	Mission
}
