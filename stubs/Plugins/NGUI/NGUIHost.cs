// Host side of the NGUI stand-in (no NGUI counterpart): the start program and the tests put a finger on a UI object here,
// and the object gets the messages UICamera would send (OnPress, OnDrag, OnClick), plus typing into a UIInput and picking from a UIPopupList.
using UnityEngine;

public static class NGUIHost
{
	const float ClickThreshold = 40f;   // NGUI's touch click threshold, in pixels

	static UICamera.MouseOrTouch touch;
	static UIScrollView draggedView;

	// A tap reaches an object that is active in the hierarchy and whose collider is on (a UIButton with isEnabled false has it off).
	public static bool Reaches(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		foreach (UIButton b in go.GetComponents<UIButton>())
			if (!b.acceptsTouch) return false;
		Collider col = go.GetComponent<Collider>();
		return col == null || col.enabled;
	}

	// Press and release on the same object: OnPress(true), OnPress(false), OnClick. False if the tap does not reach it.
	public static bool Click(GameObject go)
	{
		return Press(go) && Release(go);
	}

	public static bool Press(GameObject go)
	{
		if (!Reaches(go)) return false;
		touch = new UICamera.MouseOrTouch();
		touch.pressed = touch.current = go;
		draggedView = null;
		Notify(go, "OnPress", true);
		return true;
	}

	// Lifts the finger: OnPress(false) to the pressed object, then OnClick when it was pressed here and not dragged away
	// (and a dragged scroll view settles and reports onDragFinished).
	public static bool Release(GameObject go)
	{
		if (go == null) return false;
		UICamera.MouseOrTouch t = touch != null && touch.pressed == go ? touch : null;
		if (t == null && !Reaches(go)) return false;
		if (t == null) t = new UICamera.MouseOrTouch { pressed = go, current = go, clickNotification = UICamera.ClickNotification.None };
		touch = t;
		Notify(go, "OnPress", false);
		UIScrollView view = draggedView;
		draggedView = null;
		bool click = t.clickNotification == UICamera.ClickNotification.Always
			|| (t.clickNotification == UICamera.ClickNotification.BasedOnDelta && t.totalDelta.x * t.totalDelta.x + t.totalDelta.y * t.totalDelta.y < ClickThreshold * ClickThreshold);
		if (click && Reaches(go)) Notify(go, "OnClick", null);
		if (view != null) view.DragFinished();
		touch = null;
		return true;
	}

	// Moves the finger by delta over a pressed object (OnDrag(delta), with UICamera.currentTouch set); on an object not pressed,
	// a whole drag: press, move, release. A scroll view on the object or above it moves its content.
	public static bool Drag(GameObject go, Vector2 delta)
	{
		bool whole = touch == null || touch.pressed != go;
		if (whole && !Press(go)) return false;
		touch.delta = delta;
		touch.totalDelta = new Vector2(touch.totalDelta.x + delta.x, touch.totalDelta.y + delta.y);
		touch.dragged = go;
		if (touch.clickNotification == UICamera.ClickNotification.Always) touch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		Notify(go, "OnDrag", delta);
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			UIScrollView view = t.GetComponent<UIScrollView>();
			if (view != null) { view.Drag(delta); draggedView = view; break; }
		}
		if (whole) Release(go);
		return true;
	}

	// Types text into the UIInput on the object: sets its value (onChange) and submits it (onSubmit).
	public static bool Type(GameObject go, string text)
	{
		if (!Reaches(go)) return false;
		UIInput input = go.GetComponent<UIInput>();
		if (input == null) return false;
		input.value = text;
		input.Submit();
		return true;
	}

	// Picks an item of the UIPopupList on the object (as a tap on that line of the open list): value, onChange, onSelectionChange.
	public static bool Select(GameObject popup, string item)
	{
		if (popup == null || !popup.activeInHierarchy) return false;
		UIPopupList list = popup.GetComponent<UIPopupList>();
		if (list == null) return false;
		list.Choose(item);
		return true;
	}

	static void Notify(GameObject go, string message, object arg)
	{
		UICamera.MouseOrTouch before = UICamera.currentTouch;
		UICamera.currentTouch = touch;
		try { Engine.Send(go, message, arg); }
		finally { UICamera.currentTouch = before; }
	}
}
