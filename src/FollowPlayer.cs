/*
 * Snaps this object's position and rotation to the player's transform each frame, once
 * ShootManager and its player exist.
 */
using UnityEngine;

[AddComponentMenu("General/Player Center")]
public class FollowPlayer : MonoBehaviour
{
    private Transform _transform;

    private GameObject main_camera;


	// Use this for initialization
	void Start ()
    {
        _transform = transform;

	}
	
	/// <summary>
	/// LateUpdate runs after all Update calls, so this follows the player's position after its
	/// movement for the frame.
	/// </summary>
	void LateUpdate ()
    {

        if (ShootManager.instance != null && ShootManager.instance.playerTransform != null)
        {
            _transform.position = ShootManager.instance.playerTransform.position;
            _transform.rotation = ShootManager.instance.playerTransform.rotation;
        }
	}
}
