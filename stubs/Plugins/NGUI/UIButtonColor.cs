// Stand-in for NGUI 3.x UIButtonColor: the base of buttons (hover/press tinting is not drawn); isEnabled is the behaviour's enabled state.
public class UIButtonColor : UIWidgetContainer
{
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }
}
