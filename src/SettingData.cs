/*
 * Protobuf-serializable map of setting names to text values. AddSetting creates or overwrites,
 * SetSetting only changes names already present, and the getters fall back to fixed defaults for
 * missing names.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class SettingData
{
    [ProtoMember(1)]
    public Dictionary<string, string> settings;

    public SettingData()
    {
        settings = new Dictionary<string, string>();
    }

    public void AddSetting(string name, string setting)
    {
        settings[name] = setting;
    }

    public string GetSetting(string name)
    {
        if (settings.ContainsKey(name))
        {
            return settings[name];
        }

        return string.Empty;
    }

    public void SetSetting(string name, string value)
    {
        // Unknown names are silently ignored; AddSetting is needed to create one.
        if (settings.ContainsKey(name))
        {
            settings[name] = value;
        }
    }

    public float GetSettingFloat(string name)
    {
        if (settings.ContainsKey(name))
        {
            // A stored value that is not a number makes float.Parse throw rather than fall back to
            // the default.
            return float.Parse(settings[name]);
        }

        return 0.6f;
    }

    public int GetSettingInt(string name)
    {
        if (settings.ContainsKey(name))
        {
            return int.Parse(settings[name]);
        }

        return 1;
    }

    public override string ToString()
    {
        string setting = string.Empty;

        foreach (KeyValuePair<string, string> pair in settings)
        {
            setting += pair.Key + ":" + pair.Value + "\n";
        }

        return setting;
    }
}
