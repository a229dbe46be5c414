/// <summary>
/// Item definition: id, name, image path and description, read from a four-column config row in
/// that order.
/// </summary>
public class ItemConfig
{
    public int ID;
    public string Name;
    public string Image;
    public string Desc;
    /// <summary>
    /// These values match item ids used by GameInfo's login rewards: 1 and 2, plus 3.
    /// </summary>
    public enum ItemID { Money = 1, Diamond = 2, PowerAdd = 3 }
    public ItemConfig()
    {
    }
    public ItemConfig(DataConfig gc)
    {
        int index = 0;
        ID = int.Parse(gc.data[index++]);
        Name = gc.data[index++];
        Image = gc.data[index++];
        Desc = gc.data[index++];
    }
}
