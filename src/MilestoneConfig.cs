/*
 * One milestone row: id, name, description, a count condition, a condition key, and a reward
 * string. The reward string is parsed into parallel type and amount lists; for example "1:100|2:5"
 * gives types [1, 2] and amounts [100, 5].
 */
using System.Collections.Generic;
using System.Text;

public class MilestoneConfig
{
    public int id;//id   
    public string name;//名称
    public string description;//描述
    public int condition1;//条件一，完成需要破坏的个数
    public string condition2;//条件二，完成需要的时间，读取condition表
    public List<int> rewardType;//奖励类型
    public List<int> rewardNumber;//奖励数量
    /// <summary>
    /// Raw reward text, kept for ToString after it has been parsed.
    /// </summary>
    string reward;
    public MilestoneConfig(DataConfig gc)
    {
        int index = 0;
        id = int.Parse(gc.data[index++]);
        name = gc.data[index++];
        description = gc.data[index++];
        condition1 = int.Parse(gc.data[index++]);
        condition2 = gc.data[index++];
        // The last column is read without advancing index.
        reward = gc.data[index];
        AnalyseFormula();
    }
    /// <summary>
    /// Same tokenizer as MapEvent: text before ':' is a reward type and text after it is an amount.
    /// </summary>
    private void AnalyseFormula()
    {
        rewardType = new List<int>();
        rewardNumber = new List<int>();
        StringBuilder builder = null;
        string str;
        bool isWeight = false;
        foreach (char c in reward)
        {
            if (c == ':')
            {
                if (builder != null)
                {
                    str = builder.ToString();
                    rewardType.Add(int.Parse(str));
                    builder = null;
                }
                isWeight = true;
            }
            else if (c == '|')
            {
                if (builder != null)
                {
                    str = builder.ToString();
                    // A segment without ':' is discarded, so only type:amount pairs contribute.
                    if (isWeight)
                    {
                        isWeight = false;
                        rewardNumber.Add(int.Parse(str));
                    }
                    builder = null;
                }
            }
            else
            {
                if (builder == null) builder = new StringBuilder();
                builder.Append(c);
            }
        }

        // Flushes the final amount, since the string need not end with '|'.
        if (builder != null)
        {
            str = builder.ToString();
            if (isWeight)
            {
                rewardNumber.Add(int.Parse(str));
            }
        }
    }

    public override string ToString()
    {

        string str = string.Empty;
        str += id + ",";
        str += name + ",";
        str += description + ",";
        str += condition1 + ",";
        str += condition2 + ",";
        str += reward + ",";

        foreach (int reward in rewardType)
        {
            str += reward + ",";
        }
        foreach (int reward in rewardNumber)
        {
            str += reward + ",";
        }

        return str;
    }
}
