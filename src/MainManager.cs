/*
 * Creates a persistent manager object on the first getInstance call. That call initialises app
 * info, settings, game info, server info, the database, SDK config and the store helper in that
 * order. Every frame, Update advances the web request queue and processes pending web messages.
 * Private handlers forward login, logout and purchase results to the platform, user and store
 * helpers. User and server data are saved when the app is paused or quits.
 */
using UnityEngine;
using System;

public class MainManager : MonoBehaviour
{
    static MainManager mShare;
    public static MainManager getInstance()
    {
        if (mShare == null)
        {
            GameObject mo = new GameObject();
            // Keeps the object, and with it the singleton and its per-frame Update, alive across
            // scene loads.
            GameObject.DontDestroyOnLoad(mo);
            mo.name = "MainManager";
            mShare = mo.AddComponent<MainManager>();
            mo.AddComponent<OnAndroidBack>();

            AppInfo.Get().Init();
            GameDataMng.UserSetting = Setting.Load();
            GameDataMng.GameInfo = new GameInfo();
            GameDataMng.ServerInfo = ServerInfo.Create();

            Database.instance.myInit();
            SDKConfig.getInstance().Init();
            StoreHelper.Init();

        }

        return mShare;
    }
    public Boolean webflag = true;
    void Update()
    {
        WebRequestManager.getInstance().update(Time.deltaTime);
        WebMessageDisposer.getInstance().update();
    }

    public static void ResetRankList()
    {
        // Makes 1 to 100 random passes. Each pass picks a rank index from 1 to 999 and, for
        // entries with ID -1, adds a random gain clamped at 0. Draws from -2000 to 500 mean most
        // passes add nothing and any gain is at most 500.
        int topn = UnityEngine.Random.Range(1, 101);
        for (int i = 0; i < topn; i++)
        {
            int r = UnityEngine.Random.Range(1, 1000);
            RankInfo info = GameDataMng.ServerInfo.Ranks[r];
            if (info.ID == -1)
            {
                info.Score += Math.Max(0, UnityEngine.Random.Range(-2000, 500 + 1));
            }
        }
    }

    void OnLogin()
    {
        PlatformHelper.getInstance().OnLogin();
    }
    void OnLogout()
    {
        GameDataMng.UserInfo.Reset();
    }
    void OnSucceed(string note)
    {
        StoreHelper.getInstance().OnSucceed(note);
    }
    void OnFailed(string note)
    {
        StoreHelper.getInstance().OnFailed(note);
    }
    bool m_saved;
    /// <summary>
    /// m_saved records that data was already saved on pause, so a quit that follows without
    /// resuming does not save twice. User data is saved only while in game, and server data always.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        MyDebug.Log("OnApplicationPause : " + bPause);
        if (bPause)
        {
            m_saved = true;
            if (Utility.IsInGame())
            {
                GameDataMng.UserInfo.Save();
            }
            GameDataMng.ServerInfo.Save();
        }
		else
		{
            m_saved = false;
		}
    }
    void OnApplicationQuit()
    {
        Debug.LogWarning("game quit");
        if (!m_saved )
        {
            if (Utility.IsInGame())
            {
                GameDataMng.UserInfo.Save();
            }
            GameDataMng.ServerInfo.Save();
        }
    }
}
