/// <summary>
/// Id of a chargeable product: a ChargeConfig ID cast to this type (StoreHelper.OnInit), so no
/// member is named.
/// </summary>
public enum PEnum
{
}
