using System.Collections.Generic;
using System.Text;

/// <summary>
/// One draw (lottery) pool. Columns: ID, Items. Items is "itemId:count:weight|itemId:count:weight";
/// a missing weight counts as 1. For example, "1:100:3|2:5" gives ItemIDs [1,2], ItemNums [100,5],
/// Weights [3,1] and TotalWeight 4. A draw picks an entry with a chance of weight/TotalWeight and
/// gives count of that item.
/// </summary>
public class DrawConfig
{
    public int ID;
    public List<int> ItemIDs;//道具Id
    public List<int> ItemNums;//数量
    public List<int> Weights;//权重
    public int TotalWeight;

    public DrawConfig()
    {
        ItemIDs = new List<int>();
        ItemNums = new List<int>();
        Weights = new List<int>();
    }

    public DrawConfig(DataConfig gc)
    {
        int index = 0;
        ID = int.Parse(gc.data[index++]);
        AnalyseFormula(gc.data[index]);
    }

    private void AnalyseFormula(string items)
    {
        ItemIDs = new List<int>();
        ItemNums = new List<int>();
        Weights = new List<int>();
        TotalWeight = 0;
        foreach (string item in items.Split('|'))
        {
            if (item.Trim().Length == 0)
                continue;
            string[] cells = item.Split(':');
            ItemIDs.Add(int.Parse(cells[0]));
            ItemNums.Add(int.Parse(cells[1]));
            int weight = cells.Length > 2 ? int.Parse(cells[2]) : 1;
            Weights.Add(weight);
            TotalWeight += weight;
        }
    }

    public override string ToString()
    {
        StringBuilder str = new StringBuilder();
        str.Append(ID + ", ");
        for (int i = 0; i < ItemIDs.Count; i++)
        {
            str.Append(ItemIDs[i] + ":" + ItemNums[i] + ":" + Weights[i] + " ");
        }
        return str.ToString();
    }
}
