// Stand-in for NGUI 3.x UIRect: the base of widgets and panels, carrying their alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}
