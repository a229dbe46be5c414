// Stand-in for NGUI 3.x UIBasicSprite: the base of sprites; keeps the fill amount (0..1) of a filled sprite.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}
