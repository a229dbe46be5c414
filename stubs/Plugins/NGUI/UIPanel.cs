// Stand-in for NGUI 3.x UIPanel: the container that draws widgets; keeps its alpha (0..1).
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}
