/*
 * Holds one notice read from a config row in six fixed columns (id, title, brief, content, start
 * and end), with literal backslash-n pairs in the brief and content turned into line breaks.
 */
using UnityEngine;

public class NoticeConfig
{
    public int ID;
    public string Title;
    public string Brief;
    public string Content;
    public string Start;
    public string End;

    public NoticeConfig(){ }

    public NoticeConfig(DataConfig gc)
    {
        int index = 0;
        ID = int.Parse(gc.data[index++]);
        Title = gc.data[index++];
        Brief = WrapStr(gc.data[index++]);
        Content = WrapStr(gc.data[index++]);
        Start = gc.data[index++];
        End = gc.data[index++];
    }

    private string WrapStr(string str)
    {
        return str.Replace("\\n", "\n");
    }
}
