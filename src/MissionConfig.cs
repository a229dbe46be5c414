/// <summary>
/// One mission row read from thirteen fixed-order columns: text fields stay as strings, while the
/// counts, type, times and reward values are parsed as integers. ToString joins all thirteen back
/// into a comma-separated line, mainly for logging.
/// </summary>
public class MissionConfig
{
    public int id;
    public string name;
    public string description;//描述
    public string condition;//完成条件
    public int conditionNumber;//条件数量
    public int maxNumber;//规划的最大数量
    public int type;//类型
    public string image;//图标
    public int time;//时间
    public int startTime;//开始时间
    public int endTime;//结束时间
    public int rewardId;//奖励Id
    public int rewardNumber;//数量
    /// <summary>
    /// All thirteen columns are required; a short row throws on the index, and non-numeric text in
    /// an integer column throws FormatException.
    /// </summary>
    public MissionConfig(DataConfig gc)
    {
        int index = 0;
        id = int.Parse(gc.data[index++]);
        name = gc.data[index++];
        description = gc.data[index++];
        condition = gc.data[index++];
        conditionNumber = int.Parse(gc.data[index++]);
        maxNumber = int.Parse(gc.data[index++]);
        type = int.Parse(gc.data[index++]);
        image = gc.data[index++];
        time = int.Parse(gc.data[index++]);
        startTime = int.Parse(gc.data[index++]);
        endTime = int.Parse(gc.data[index++]);
        rewardId = int.Parse(gc.data[index++]);
        rewardNumber = int.Parse(gc.data[index++]);
    }

    public override string ToString()
    {
        string str = string.Empty;
       
        str += id + ", ";
        str += name + ", ";
        str += description + ", ";
        str += condition + ", ";
        str += conditionNumber + ",";
        str += maxNumber + ",";
        str += type + ",";
        str += image + ",";
        str += time + ",";
        str += startTime + ",";
        str += endTime + ",";
        str += rewardId + ",";
        str += rewardNumber + ",";
        return str;
    }
}
