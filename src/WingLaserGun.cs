using UnityEngine;

/// <summary>
/// Gun of the Wing vehicle: the laser beam of LaserGun.
/// </summary>
[AddComponentMenu("Weapon/Wing Laser Gun")]
public class WingLaserGun : LaserGun
{
}
