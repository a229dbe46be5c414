/*
 * Each frame, makes this camera match the main camera's height, rotation and field of view while
 * keeping its own x and z.
 */
using UnityEngine;

[AddComponentMenu("General/Follow Main Camera")]
public class FollowMainCamera : MonoBehaviour
{
    private Transform _transform;
    private Camera _camera;

	// Use this for initialization
	void Start ()
    {
        _transform = transform;
        _camera = GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Camera.main != null)
        { 
            // Only y is copied; x and z stay wherever this object was placed.
            _transform.position = new Vector3(_transform.position.x, Camera.main.transform.position.y, _transform.position.z);
            _transform.rotation = Camera.main.transform.rotation;

            _camera.fieldOfView = Camera.main.fieldOfView;
        }
	}
}
