using UnityEngine;

/// <summary>
/// Laser beam effect on the laser prefab; the gun sets the point the beam ends at.
/// </summary>
[AddComponentMenu("Weapon/Laser Controller")]
public class LaserController : MonoBehaviour
{
	// World position of the beam's end.
	public Vector3 target;
}
