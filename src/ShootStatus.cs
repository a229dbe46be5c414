/// <summary>
/// State of the running battle (ShootManager.gameStatus).
/// </summary>
public enum ShootStatus
{
	Idle,
	Running,
	Dead,
	Final
}
