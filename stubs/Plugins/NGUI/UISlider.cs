// Stand-in for NGUI 3.x UISlider: a progress bar the user can drag (value 0..1, onChange).
using UnityEngine;

public class UISlider : UIProgressBar
{
	// A finger dragged along the slider moves its value; the stand-in slider is 400 pixels long.
	void OnDrag(Vector2 delta)
	{
		value += delta.x / 400f;
	}
}
