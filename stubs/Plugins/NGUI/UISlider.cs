// Stand-in for NGUI 3.x UISlider: a progress bar the user can drag (value 0..1, onChange).
public class UISlider : UIProgressBar
{
}
