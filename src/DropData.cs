/// <summary>
/// One pick-up, vehicle or skill drop of the Drop table. Columns (9): name, prefab,
/// displayDistance, buff, info, duration, dehp, flag, picture.
/// </summary>
public class DropData
{
    public string name;
    public string prefab;
    public float displayDistance;//出现距离
    public float buff;//分数、回血、速度倍数
    public float info;//载具起飞竖直速度
    public float duration;//载具护甲
    public float dehp;//载具每秒油耗
    public int flag;//技能Id或载具类型
    public string picture;//分数图片

    /// <summary>
    /// Used for the score popups that are not in the table.
    /// </summary>
    public DropData()
    {
    }

    /// <summary>
    /// Reads the columns in the order above. flag is the SkillEnum id of a skill drop and the
    /// vehicle kind of a Motor/Wing drop; 0 otherwise.
    /// </summary>
    public DropData(DataConfig gc)
    {
        int index = 0;
        name = gc.data[index++];
        prefab = gc.data[index++];
        displayDistance = float.Parse(gc.data[index++]);
        buff = float.Parse(gc.data[index++]);
        info = float.Parse(gc.data[index++]);
        duration = float.Parse(gc.data[index++]);
        dehp = float.Parse(gc.data[index++]);
        flag = int.Parse(gc.data[index++]);
        picture = gc.data[index];
    }

    public override string ToString()
    {
        string str = string.Empty;
        str += name + ", ";
        str += prefab + ", ";
        str += buff + ", ";
        str += flag + ";";
        return str;
    }
}
