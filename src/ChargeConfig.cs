/// <summary>
/// One product of the charge screen. Columns: ID, ProductID, ProductName, ProductNum, PriceID,
/// PriceNum. ProductID is the item bought and the tab that lists it (1 gold, 2 diamond, 3 energy);
/// PriceID is the item paid with (2 diamond; 4 for the RMB price of diamonds).
/// </summary>
public class ChargeConfig
{
    public int ID;
    public int ProductID;//商品道具Id
    public string ProductName;//商品名称
    public int ProductNum;//商品数量
    public int PriceID;//价格道具Id
    public int PriceNum;//价格

    public ChargeConfig()
    {
    }

    public ChargeConfig(DataConfig gc)
    {
        int index = 0;
        ID = int.Parse(gc.data[index++]);
        ProductID = int.Parse(gc.data[index++]);
        ProductName = gc.data[index++];
        ProductNum = int.Parse(gc.data[index++]);
        PriceID = int.Parse(gc.data[index++]);
        PriceNum = int.Parse(gc.data[index++]);
    }
}
