// Stand-in for NGUI 3.x UICamera: the event camera of the UI; holds the current touch while NGUIHost delivers an event.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	static readonly List<UICamera> list = new List<UICamera>();

	// The touch being processed (set only while an event is delivered, as NGUI).
	public static MouseOrTouch currentTouch;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	// The first enabled event camera (the UI camera); without one, Camera.main.
	public static Camera mainCamera
	{
		get
		{
			list.RemoveAll(c => c == null);
			foreach (UICamera c in list)
				if (c.enabled && c.gameObject.activeInHierarchy) return c.cachedCamera;
			return Camera.main;
		}
	}

	// The camera that handles events (NGUI leaves it at the UI camera between events).
	public static Camera currentCamera { get { return mainCamera; } }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }
}
