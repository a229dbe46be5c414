// Stand-in for NGUI 3.x TweenColor: tweens the color of the object's UIWidget (else the first one below it).
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = new Color(1f, 1f, 1f, 1f);
	public Color to = new Color(1f, 1f, 1f, 1f);

	UIWidget mWidget;
	Color mColor = new Color(1f, 1f, 1f, 1f);

	UIWidget widget
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponent<UIWidget>();
				if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			}
			return mWidget;
		}
	}

	public Color value
	{
		get { return widget != null ? widget.color : mColor; }
		set { mColor = value; if (widget != null) widget.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float a = 1f - factor;
		value = new Color(from.r * a + to.r * factor, from.g * a + to.g * factor, from.b * a + to.b * factor, from.a * a + to.a * factor);
	}
}
