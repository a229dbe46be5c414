/*
 * Lazily created singleton holding the platform tag. curConfig is fixed at UUCUN_ANDROID, so Init
 * changes the tag from "pc" to "uucun". GetPlatform returns "pc" until Init has run.
 */
using UnityEngine;

public class SDKConfig
{
    private static SDKConfig mInst;

    private int curConfig = UUCUN_ANDROID;

    public const int WINDOWS = 1;

    public const int UUCUN_ANDROID = 2;

    public string Url;

    public string Url_Second;

    public int DataVersion;

    private string platform = "pc";

    public static SDKConfig getInstance()
    {
        return mInst ?? (mInst = new SDKConfig());
    }

    public void Init()
    {
        switch (curConfig)
        {
            case UUCUN_ANDROID:
                SetUucun();
                break;
        }
    }

    public string GetPlatform()
    {
        return platform;
    }

    private void setWindows()
    {
    }

    private void SetUucun()
    {
        platform = "uucun";
    }
}
