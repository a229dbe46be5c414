/*
 * Holds app-wide paths and version info behind a lazily created single instance. Init reads
 * Unity's data paths and chooses the base directory that GetPath combines relative paths with.
 * Init must run before GetPath or StreamingAssetsPath are used.
 */
using UnityEngine;
using System.IO;


public class AppInfo
{
    public const string kDevelopment = "Development";
    static AppInfo instance;
    string appDataPath;
    string dataPath;
    string persistentDataPath;
    string streamingAssetsPath;

    public string Version;
    public string LoginServerUrl;

    public string StreamingAssetsPath
    {
        get
        {
            return this.streamingAssetsPath;
        }
    }

    public string GetVersion()
    {
        if (Application.isEditor)
        {
            return kDevelopment;
        }
        else
        {
            return "Product_ob";
        }

    }

    public static AppInfo Get()
    {
        return instance ?? (instance = new AppInfo());
    }

    public void Init()
    {
        this.dataPath = Application.dataPath;
        this.persistentDataPath = Application.persistentDataPath;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS the Documents segment and everything after it is replaced, so
            // .../App/Documents becomes .../App/Library/Caches/. An index of 0 or -1 leaves the
            // path unchanged.
            int index = persistentDataPath.LastIndexOf("/Documents");
            if (index > 0)
            {
                persistentDataPath = persistentDataPath.Substring(0, index) + "/Library/Caches/";
            }
        }
        this.streamingAssetsPath = Application.streamingAssetsPath;


        // The base directory is the folder above Assets in the editor, the data folder on a
        // Windows player, and the persistent path everywhere else.
        if (Application.isEditor)
        {
            // 使用工程Assets同级目录的文件
            this.appDataPath = Path.Combine(this.dataPath, "..");
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            this.appDataPath = dataPath;
        }
        else
        {
            this.appDataPath = persistentDataPath;
        }
    }

    public string GetPath(string path)
    {
        // Only one leading slash is removed, so "//a" becomes "/a".
        if (path.StartsWith("/"))
        {
            Debug.LogError("path cannot start with /: " + path);
            path = path.Substring(1);
        }
        return Path.Combine(this.appDataPath, path);
    }


}
