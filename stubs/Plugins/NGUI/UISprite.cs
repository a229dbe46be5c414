// Stand-in for NGUI 3.x UISprite: an atlas sprite widget; keeps the sprite's name.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}
