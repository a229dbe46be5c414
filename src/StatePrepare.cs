/*
 * Runs the pre-battle screen and the loading into the shooting scene. Awake stores the instance in
 * the static Share field, which SetGuideInit relies on for the start-button guide. The first entry
 * wires the buttons and builds the item list; later entries only refresh the existing items.
 * Starting a fight spends energy, picks a tip and starts a coroutine. That coroutine shows a
 * loading panel, loads the scene asynchronously with activation held back, loads the stage map for
 * the current mode, and animates a progress bar before letting the scene activate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatePrepare : SceneState
{
    private float progressValue = 0;
    private UITempLoading tempLoading;
    private AsyncOperation ao;
    bool m_start = false;

    public static StatePrepare Share;
    private int tipId;

    private GameObject buttonStart;
    private List<UIItemItem> listItems = new List<UIItemItem>();

    /// <summary>
    /// Loading tips for infinite mode; one is picked at random by its index in this array.
    /// </summary>
    private readonly string[] mTipName = new string[] 
    {
        "小提示：汽油桶恰当时机击爆可消灭更多敌人",
        "小提示：松开射击键即可恢复弹药",
        "小提示：必要时使用空中打击",
        "小提示：更换高级枪支会让你消灭更多敌人",
        "小提示：小心！自爆兵会向你冲过来",
        "小提示：在无网络情况下，您将不能上传游戏分数以及参加战斗结束的抽奖", 
    };
    /// <summary>
    /// Never set back to true, so the first-battle guide is attached to the first item button only
    /// once per instance.
    /// </summary>
    private bool isFirstItem = true;

    void Awake()
    {
        Share = this;
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        Start();
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    void Start()
    {
        if (m_start)
        {
            foreach (var one in listItems)
            {
                one.Refresh();
            }

            return;
        }

        m_start = true;

        GameObject btnReturn = GenericHelper.FindChildByName(this.gameObject, "ButtonReturn");
        buttonStart = GenericHelper.FindChildByName(this.gameObject, "ButtonStart");
        UIEventListener.Get(btnReturn).onClick = OnReturnMain;
        UIEventListener.Get(buttonStart).onClick = OnStartFight;

        InitItemList();
    }

    void InitItemList()
    {
        GameObject gridParent = GenericHelper.FindChildByName(this.gameObject, "Grid");
        GameObject templateItem = GenericHelper.FindChildByName(gridParent, "Template_Item");

        foreach (var one in GameRuntimeData.GetAllItems())
        {
            GameObject itemItem = NGUITools.AddChild(gridParent, templateItem);
            itemItem.SetActive(true);
            UIItemItem uiItem = itemItem.AddComponent<UIItemItem>();
            uiItem.Init(one);
            listItems.Add(uiItem);

            if (isFirstItem)
            {
                isFirstItem = false;
                GameObject firstItem = GenericHelper.FindChildByName(itemItem, "ButtonItem");
                GameObject panel = GenericHelper.FindChildByName(this.gameObject, "Panel");
                if (null != firstItem)
                {
                    // The guide uses the Panel as its root and the first item's button as its
                    // target; without that button no guide is set up.
                    PlayerGuideMain.share.InitData(panel.transform, firstItem.transform, GuideManager.GuideType.FirstBattleBuyItems);
                }
            }
        }
        gridParent.GetComponent<UIGrid>().repositionNow = true;
    }

    void OnReturnMain(GameObject go)
    {
        mStateParent.ToStateLast();
    }

    void OnStartFight(GameObject go)
    {

        // Zero or less energy blocks the fight with a single-button message box, and nothing is
        // spent.
        if (GameDataMng.UserInfo.Energy > 0)
        {
            IntoGame();
        }else
        {
            MessageBoxData data = new MessageBoxData();
            data.body = "体力不足";
            data.Single = true;
            UIMessageBox.Create(this.gameObject, data, (n) =>
            {
                
            });
        }

    }
    private void IntoGame()
    {
        GameDataMng.UserInfo.UseEnergy();

        GameObject obj = GenericHelper.FindChildByName(mStateParent.gameObject, "3dCamera");
        // A depth of -1 makes any camera with a higher depth draw over the 3D camera during the
        // switch.
        obj.GetComponent<Camera>().depth = -1;

        // The integer Random.Range excludes its upper bound, so with six tips the index is 0 to 5.
        tipId = Random.Range(0, mTipName.Length);

        GameRuntimeData.SetMission("Fight", 1);

        StartCoroutine(LoadNewScene());
    }

    IEnumerator LoadNewScene()
    {
        tempLoading = UITempLoading.create(mStateParent.gameObject);
        tempLoading.root.SetActive(true);

        GenericHelper.FindChildByName(tempLoading.root, "HejinSprite").SetActive(false);
       
        if (GameDataMng.UserInfo.StageMode == StageModeType.Finite)
        {
            GenericHelper.FindChildByName(tempLoading.root, "LabelTip").GetComponent<UILabel>().text = RewardPurpose();
            GenericHelper.FindChildByName(tempLoading.root, "LabelTitle").SetActive(true);
        } 
        else if (GameDataMng.UserInfo.StageMode == StageModeType.Infinite)
        {
            GenericHelper.FindChildByName(tempLoading.root, "LabelTip").GetComponent<UILabel>().text = mTipName[tipId];
            GenericHelper.FindChildByName(tempLoading.root, "LabelTitle").SetActive(false);
        }

		// Marks the loading panel to survive the scene load, so it stays up until the coroutine
		// removes it.
		Object.DontDestroyOnLoad(tempLoading);

		ao = Application.LoadLevelAsync("ShootLevel_2_1");
        // With activation disabled, Unity holds the load at a progress of 0.9 until this flag is
        // set back to true.
        ao.allowSceneActivation = false;

        if (GameDataMng.UserInfo.StageMode == StageModeType.Finite)
        {
            LoadStageFinite();
        }
        else if (GameDataMng.UserInfo.StageMode == StageModeType.Infinite)
        {
            LoadStageInfinite();
        }

        // The bar first follows the real load progress while it lags behind, then climbs on its
        // own; each step adds 0.01 per frame, so from 0 the full bar takes about 100 frames.
        if (ao.progress < 0.9f)
        {
            while (progressValue < ao.progress)
            {
                SetProgress();
                yield return new WaitForEndOfFrame();
            }
        }

        while (progressValue < 1)
        {
            SetProgress();
            yield return new WaitForEndOfFrame();
        }

        // The scene may activate only after the bar reaches 1; then the loading panel is removed
        // and the parent state object is deactivated.
        ao.allowSceneActivation = true;
        tempLoading.root.SetActive(false);
        tempLoading.DestoryMe();
        mStateParent.gameObject.SetActive(false);
    }

    void LoadStageInfinite()
    {
        MapManager.Share.SetStageFinite(false);
        MapManager.Share.SetMapNumber(39);
        MapManager.Share.LoadMap();
    }

    void LoadStageFinite()
    {
        // Both the config and the stage id come from StageIdSelected, and the map number is the
        // stage's stageMax.
        StageConfig stageConfig = GameDataMng.GameInfo.StageFiniteConfigs[GameDataMng.UserInfo.StageIdSelected];
        
        MapManager.Share.SetStageId(GameDataMng.UserInfo.StageIdSelected);
        MapManager.Share.SetStageFinite(true);
        MapManager.Share.SetMapNumber(stageConfig.stageMax);
        MapManager.Share.LoadMap();
    }

    private void SetProgress()
    {
        progressValue += 0.01f;
        tempLoading.setProgress(progressValue);
    }

    public void SetGuideInit()
    {
        PlayerGuideMain.share.InitData(buttonStart.transform, buttonStart.transform, GuideManager.GuideType.FirstBattleStartFight);
    }

    private string RewardPurpose()
    {
        string tips = string.Empty;
        
        StageMissionDB missionConfig = GameDataMng.GameInfo.StageMissionConfigs[GameDataMng.UserInfo.StageIdSelected];
        List<StageMissionConfig> item = missionConfig.stageMission;
        for (int i = 0; i < item.Count; i++)
        {
            int idx = i + 1;
            // Builds a numbered line; for example, two missions give "1.A  2.B  " with two spaces
            // after each entry.
            tips += idx + "." + item[i].description + "  ";
        }

        return tips;
    }

}
