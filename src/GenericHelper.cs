/*
 * Searches Unity transform hierarchies by exact or partial name, sets layers over a subtree and
 * loads data. The data comes from a CSV text asset under Resources, parsed into rows of cells, and
 * from a protobuf list of DataConfig read from a file path. Each child search goes through
 * GetComponentsInChildren, whose result includes the starting object, so a root whose own name
 * matches is returned. GetParentByName walks the other way, from the object up toward the scene
 * root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GenericHelper
{
    /// <summary>
    /// 在IncludeInactive为ActiveSelf状态下查找n</summary>
    /// <returns>The child.</returns>
    /// <param name="go">Go.</param>
    /// <param name="childname">Childname.</param>
    public static GameObject FindChildByName(GameObject go, string childname, bool includeInactive = true)
    {
        if (go == null)
        {
            return null;
        }
        var Childs = go.transform.GetComponentsInChildren<Transform>(includeInactive);
        foreach (var i in Childs)
        {
            // The first match in the array wins. CompareTo compares with the current culture,
            // while FindChildrenByName compares ordinally, so the two can disagree on names that
            // differ only in ways the culture ignores.
            if (i.name.CompareTo(childname) == 0)
            {
                return i.gameObject;
            }
        }
        return null;
    }
    /// <summary>
    /// 在IncludeInactive状态下查找所有子控件
    /// </summary>
    /// <param name="go"></param>
    /// <param name="childname"></param>
    /// <param name="includeInactive"></param>
    /// <returns></returns>
    public static GameObject[] FindChildrenByName(GameObject go, string childname, bool includeInactive = true) {
        // A null root yields null, while a root with no matching node yields an empty array, so
        // callers can tell the two cases apart.
        if (go == null) {
            return null;
        }

        var ret = new List<GameObject>();

        var Childs = go.transform.GetComponentsInChildren<Transform>(includeInactive);
        foreach(var i in Childs) {
            if(string.Compare(i.name, childname, StringComparison.Ordinal) == 0) {
                ret.Add(i.gameObject);
            }
        }

        return ret.ToArray();
    }
    public static Transform FindChildByName(Transform tf, string childName, bool includeInactive = true)
    {
        if (tf == null)
        {
            return null;
        }
        Transform[] componentsInChildren = tf.GetComponentsInChildren<Transform>(includeInactive);
        for (int index = 0; index < componentsInChildren.Length; ++index)
        {
            if (componentsInChildren[index].name.CompareTo(childName) == 0)
            {
                return componentsInChildren[index];
            }
        }
        return null;
    }

    public static GameObject FindChildByPartName(GameObject go, string childPartName, bool includeInactive = true)
    {
        if (go == null)
        {
            return null;
        }
        Transform[] componentsInChildren = go.transform.GetComponentsInChildren<Transform>(includeInactive);
        for (int index = 0; index < componentsInChildren.Length; ++index)
        {
            // Contains matches a case-sensitive substring, so "Btn" finds "BtnOk". An empty part
            // matches every name and therefore returns the root.
            if (componentsInChildren[index].name.Contains(childPartName))
            {
                return componentsInChildren[index].gameObject;
            }
        }
        return null;
    }
    public static GameObject FindChildByPartName(GameObject go, string childPartName, string removalPartName, bool includeInactive = true)
    {
        if (go == null)
        {
            return null;
        }
        Transform[] componentsInChildren = go.transform.GetComponentsInChildren<Transform>(includeInactive);
        for (int index = 0; index < componentsInChildren.Length; ++index)
        {
            // With "Btn" and "Close", "BtnOk" is taken and "BtnClose" is skipped. An empty
            // removalPartName is contained in every name, so nothing is ever returned.
            if (componentsInChildren[index].name.Contains(childPartName) && !componentsInChildren[index].name.Contains(removalPartName))
            {
                return componentsInChildren[index].gameObject;
            }
        }
        return null;
    }
    /// <summary>
    /// Unlike the GameObject overloads, this one collects every node whose name contains the part,
    /// the root included.
    /// </summary>
    public static Transform[] FindChildByPartName(Transform tf, string childPartName, bool includeInactive = true)
    {
        if (tf == null)
        {
            return null;
        }
        Transform[] componentsInChildren = tf.GetComponentsInChildren<Transform>(includeInactive);
        List<Transform> transformList = new List<Transform>();
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.name.Contains(childPartName))
            {
                transformList.Add(transform);
            }
        }
        return transformList.ToArray();
    }
    public static T FindChildWidgetByName<T>(GameObject parent, string name, bool includeInactive = true) where T : UIWidget
    {
        GameObject gameObject = GenericHelper.FindChildByName(parent, name, includeInactive);
        if (gameObject != null)
        {
            // The result is null both when no node has the name and when the node has no T
            // component.
            return gameObject.GetComponent<T>();
        }
        return null;
    }

    /// <summary>
    /// 设置某个物件及其子物件的层级
    /// </summary>
    /// <param name="root"></param>
    /// <param name="layername"></param>
    public static void SetLayer(GameObject root, string layername)
    {
        root.layer = LayerMask.NameToLayer(layername);

        // The parameterless call skips inactive children, so their layers stay unchanged. The root
        // is in the list too, so the assignment above is repeated on it.
        Transform[] childList = root.transform.GetComponentsInChildren<Transform>();
        foreach (Transform t in childList)
        {
            t.gameObject.layer = LayerMask.NameToLayer(layername);
        }
    } 

    /// <summary>
    /// 从csv文件中读取相关数据
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static List<List<string>> ReadCSV(string filename)
    {
        var lines = new List<List<string>>();
        // The text must exist as a TextAsset under a Resources folder, and the name is given
        // without its file extension.
        TextAsset binAsset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
        StringReader sr = new StringReader(binAsset.text);

        var line = sr.ReadLine();
        // Reading stops at the first empty line, so rows after a blank line are never read. Each
        // line is parsed on its own, so a quoted cell cannot hold a line break.
        while (!string.IsNullOrEmpty(line))
        {
            string templine = line;

            List<string> tempCells = new List<string>();
            lines.Add(tempCells);
            while (true)
            {
                if (templine.Length == 0)
                {
                    break;
                }
                if (templine.StartsWith("\""))
                {
                    var end = -1;
                    var length = templine.Length;
                    // The scan starts right after the opening quote, so "" is an empty cell; end
                    // holds the last quote found mid-cell so an escaped pair is skipped.
                    for (var i = 1; i < templine.Length; i++)
                    {
                        // For "a""b" wrapped in quotes, the quote at 2 is followed by another
                        // quote and is stored in end. The quote at 3 sits right after end and is
                        // skipped, and the quote at 5 ends the line, giving a""b, which the
                        // replace turns into a"b.
                        if (templine[i] == '"' && i - end > 1)
                        {
                            if (i + 1 >= templine.Length || templine[i + 1] == ',')
                            {
                                var cell = templine.Substring(1, i - 1);
                                cell = cell.Replace("\"\"", "\"");
                                
                                tempCells.Add(cell);
                                // Removes the closing quote and the comma after it, so the next
                                // pass reads the next cell.
                                templine = templine.Remove(0, Math.Min(i + 2, templine.Length));
                                break;
                            }
                            else
                            {
                                end = i;
                            }
                        }
                    }
                    // No closing quote before a comma or the line end: the rest of the line is
                    // the last cell.
                    if (templine.Length == length)
                    {
                        tempCells.Add(templine.Substring(1).Replace("\"\"", "\""));
                        break;
                    }
                }
                else
                {
                    // An unquoted cell runs to the next comma, so "a,b" yields "a" and the
                    // remainder "b", which has no comma, ends the row. A trailing comma, as in
                    // "a,", leaves an empty remainder that stops the loop, so no empty last cell
                    // is added.
                    var i = templine.IndexOf(',');
                    if (i < 0)
                    {
                        i = templine.Length;
                    }
                    var cell = templine.Substring(0, i);
                    tempCells.Add(cell);
                    if (i != templine.Length)
                    {
                        templine = templine.Remove(0, i + 1);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            line = sr.ReadLine();
        }
        return lines;
    }

    /// <summary>
    /// 从替换文件中读取配置数据
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static List<DataConfig> ReadGc(string filePath) {
        // The whole file is deserialized into a list with protobuf-net, and the using block closes
        // the stream when it returns. A missing path logs an error and returns null.
        if(File.Exists(filePath)) {
            using(Stream stream = File.OpenRead(filePath)) {
                return ProtoBuf.Serializer.Deserialize<List<DataConfig>>(stream);
            }
        }
        else {
            Debug.LogError(filePath + " is not existed");
            return null;
        }
    }

    /// <summary>
    /// 父节点查询
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static GameObject GetParentByName(GameObject obj, string name)
    {
        // The search starts at obj itself and moves up one parent at a time. The nearest match
        // wins, and obj is returned when its own name matches.
        for (Transform current = obj.transform; current != null; current = current.parent)
        {
            if (current.name == name)
                return current.gameObject;
        }

        return null;
    }
}
