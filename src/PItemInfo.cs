/// <summary>
/// Product record that StoreHelper keeps per PEnum and reads when buying.
/// </summary>
public class PItemInfo
{
	public PEnum PEnum;

	public string PName;

	public string Desc;

	public float Price;

	public int Diamond;
}
