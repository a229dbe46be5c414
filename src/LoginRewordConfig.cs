/// <summary>
/// Login reward row: which item, and how many, is granted on a given day, read from four columns.
/// </summary>
public class LoginRewordConfig
{
    public int ID;
    public int Day;
    public int ItemID;
    public int Num;
    public LoginRewordConfig()
    {
    }
    /// <summary>
    /// Columns are id, day, item id and amount; GameInfo's own rows use the parameterless
    /// constructor and leave ID at 0.
    /// </summary>
    public LoginRewordConfig(DataConfig gc)
    {
        int index = 0;
        ID=int.Parse(gc.data[index++]);
        Day = int.Parse(gc.data[index++]);
        ItemID = int.Parse(gc.data[index++]);
        Num = int.Parse(gc.data[index++]);
    }
}
