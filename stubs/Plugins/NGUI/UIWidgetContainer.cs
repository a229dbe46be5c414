// Stand-in for NGUI 3.x UIWidgetContainer: the base of interactive controls (progress bars, buttons, toggles, inputs, lists, grids).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
