/*
 * On each LateUpdate, projects the two corner transforms through the source camera and sets this
 * camera's normalized viewport and orthographic size from them.
 */
using UnityEngine;

/// <summary>
/// Ortho camera viewports in NGUI work like this: you have two transforms in your scene (top left and bottom right), and the viewport
/// cuts out everything that's outside of the specified transform bounds. This is usually done with the same camera that's rendering
/// the rest of the UI, so that, for example, you can ScrollView the contents of the specified bounds.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rects start at the bottom-left, so y comes from the bottom-right corner.
			// For example, on a 1000x500 screen with tl at (100,400) and br at (600,100), the rect
			// is (0.1, 0.2, 0.5, 0.6).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// With fullSize 1 and a height of 0.6, orthographicSize becomes 0.6.
			float resized = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != resized) mCam.orthographicSize = resized;
		}
	}
}
