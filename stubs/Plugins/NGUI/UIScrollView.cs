// Stand-in for NGUI 3.x UIScrollView: a dragged, clipped view; a drag moves its content offset, and on release it recenters (UICenterOnChild) and runs onDragFinished.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	[NonSerialized] public OnDragNotification onDragFinished;

	// How far the content has been dragged from its rest place (the panel's clip offset is its opposite).
	[NonSerialized] public Vector2 contentOffset;

	public void Drag(Vector2 delta)
	{
		if (movement == Movement.Horizontal) delta.y = 0f;
		else if (movement == Movement.Vertical) delta.x = 0f;
		contentOffset = new Vector2(contentOffset.x + delta.x, contentOffset.y + delta.y);
	}

	public void DragFinished()
	{
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null) center.Recenter();
		if (onDragFinished != null) onDragFinished();
	}
}
