using UnityEngine;

/// <summary>
/// Weapon reticle: the normal sprite, the "target got" sprite and the scale tween played when a
/// target is got (Weapon.AimedFS switches them).
/// </summary>
[AddComponentMenu("UI/Front Sight")]
public class FrontSight : MonoBehaviour
{
	public UISprite frontSightNormal;

	public UISprite frontSightGet;

	public TweenScale frontSightGetScale;
}
