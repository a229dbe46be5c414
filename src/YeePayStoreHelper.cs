/// <summary>
/// Adds nothing, so it inherits StoreHelper's flow, whose Buy() confirms the order at once.
/// </summary>
public class YeePayStoreHelper : StoreHelper
{
}
