/*
 * Runs the in-game HUD for a run: the mileage bar, the boss and hostage sliders, the timed item
 * buttons, and the pause, death, revive and results panels. Start wires the NGUI click handlers,
 * fills the revive labels and hides the item buttons. Each frame, Update drains the item cooldown
 * sprites and keeps destroy hints pinned over their world objects, and LateUpdate refreshes the
 * mileage. Pausing sets Time.timeScale to 0, and only a finished resume countdown, a main-menu
 * load or onLoadMainMenue sets it back to 1. Death goes either to the revive panel, whose server
 * request can loop back into play, or to OnFinal, which stores the run's results.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("UI/GS Panel Main")]
public class GSPanelMain : MonoBehaviour
{
    private const string ButtonFastforwardName = "ButtonFastforward";
    private const string ButtonGuardName = "ButtonGuard";
    private const string ButtonMagnetName = "ButtonMagnet";
    private const string ButtonCustomShield = "ButtonCustomShield";

    public TweenAlpha m_tweenHurtHint;
    public GameObject enemyHpBars;
    public UISlider m_mileage;
    public UILabel m_mileageLabel;
    public GameObject m_pause;
    public GameObject m_panelPause;
    public GameObject m_resume;
    public GameObject m_restartInPause;
    public GameObject m_mainmenuInPause;
    public GameObject m_panelDead;
    public GameObject m_restartInDead;
    public GameObject m_mainmenuInDead;
    public GameObject m_panelFinal;
    public GameObject m_shareInFinal;
    public UILabel m_scoreInFinal;
    public UILabel m_mileageInFinal;
    public UILabel m_expInFinal;
    public GameObject labelHit;
    public UISlider m_ammoSlider;
    public UILabel m_ammoLabel;
    public GameObject m_Hint;
    public TweenAlpha m_HintBarrierTween;
    public UISprite m_ShootHead;
    public TweenAlpha m_ShootHeadTween;
    public GameObject m_panelMission;
    public GSModuleCountDown m_moduleCountDown;
    public GameObject m_charge;
    public GameObject m_sliderEnery;
    public GameObject m_sliderHp;
    public GameObject m_sliderBoss;
    /// <summary>
    /// Public tuning value that no method shown here reads.
    /// </summary>
    public float GoldenRate = 0.033333335f;
    public GameObject m_sliderVehicleHp;
    public GameObject m_panelVehicle;
    public GameObject m_SettingPanel;
    public GameObject m_SettingBtn;

    /// <summary>
    /// Maps each destroyed world object to the UI hint clone that follows it on screen; Update
    /// moves the clones and OnShowDestroyHint prunes and fills it.
    /// </summary>
    private Dictionary<GameObject, GameObject> DestroyHintList = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Scratch list, rebuilt on each OnShowDestroyHint call, so entries are never removed from
    /// DestroyHintList while it is being enumerated.
    /// </summary>
    private Dictionary<GameObject, GameObject> DestroyHintRemoveList = new Dictionary<GameObject, GameObject>();

    private int d_lastLife;

    /// <summary>
    /// Setter for the stat that the test page currently centred in the scroll view edits; InitTest
    /// and the drag handler swap it.
    /// </summary>
    private TestFunction testFunction;
    public delegate void TestFunction(float value);

    private GameObject ButtonFastforward;
    private GameObject ButtonGuard;
    private GameObject ButtonMagnet;

    /// <summary>
    /// Points at the most recently awakened panel, so other scripts can reach the HUD without a
    /// scene lookup.
    /// </summary>
    public static GSPanelMain instance
    {
        get;
        set;
    }

    void Awake()
    {
        // Set in Awake, not Start, so other components can use the instance from their own Start.
        instance = this;
    }

    void Start()
    {
        m_tweenHurtHint.SetOnFinished(OnTweenHurtHint);
        m_tweenHurtHint.ResetToBeginning();

        m_HintBarrierTween.SetOnFinished(OnHintBarrier);
        m_ShootHeadTween.SetOnFinished(OnShootHead);

        UIEventListener.Get(m_pause).onClick = OnPause;
        UIEventListener.Get(m_resume).onClick = OnResume;
        UIEventListener.Get(m_restartInPause).onClick = OnRestart;
        UIEventListener.Get(m_mainmenuInPause).onClick = OnMainmenu;
        UIEventListener.Get(m_restartInDead).onClick = OnFinish;
        UIEventListener.Get(m_mainmenuInDead).onClick = OnResurrect;
        UIEventListener.Get(m_SettingBtn).onClick = OnToSetting;

        // The revive button's label shows the revive price, and the hint label shows how many
        // revives are left, both read at scene start.
        GenericHelper.FindChildByName(m_mainmenuInDead, "Label", true).GetComponent<UILabel>().text = string.Format("x{0}复活", GameDataMng.BattleInfo.GetRevivePrice());
        labelHit.GetComponent<UILabel>().text = string.Format("本局剩余{0}次复活机会\n是否复活？", GameDataMng.BattleInfo.ReviveTime);

        // The revive button starts disabled when the player cannot pay for even one revive.
        if (GameDataMng.UserInfo.Diamond < GameDataMng.BattleInfo.GetRevivePrice())
        {
            m_mainmenuInDead.GetComponent<UIButton>().isEnabled = false;
        }

        // 一次性道具
        ButtonFastforward = GenericHelper.FindChildByName(gameObject, ButtonFastforwardName, true);
        ButtonGuard = GenericHelper.FindChildByName(gameObject, ButtonGuardName, true);
        ButtonMagnet = GenericHelper.FindChildByName(gameObject, ButtonMagnetName, true);
        buttonCustomeShield = GenericHelper.FindChildByName(gameObject, ButtonCustomShield, true);

        ButtonFastforward.SetActive(false);
        ButtonGuard.SetActive(false);
        ButtonMagnet.SetActive(false);
        buttonCustomeShield.SetActive(false);

        // 终极boss，角色
        m_sliderEnery.SetActive(false);
        GameObject player = GenericHelper.FindChildByName(m_sliderEnery, "Player", true);
        // The sprite name is built from the selected role id, e.g. role 2 gives "play2", so the
        // atlas needs one sprite per role.
        player.GetComponent<UISprite>().spriteName = "play"+GameDataMng.UserInfo.RoleSelected;
        RoleInfo info = GameDataMng.UserInfo.GetOneRoleInfo(GameDataMng.UserInfo.RoleSelected);
        GameObject heart = GenericHelper.FindChildByName(gameObject, "Heart", true);
        // The heart icon uses the role's name plus "bg" as its sprite name.
        heart.GetComponent<UISprite>().spriteName = info.GetName()+"bg";

        // Mileage widgets are optional; both are null-checked here and in LateUpdate.
        if (m_mileage != null)
        {
            m_mileage.value = 0f;
        }
        if (m_mileageLabel != null)
        {
            m_mileageLabel.text = "0";
        }
    }

    public void IntoBoss(float value, bool changePos)
    {
        // value fills the boss slider, and changePos only decides whether the slider is visible.
        if (m_sliderBoss)
        {
            UISlider bossSlider = m_sliderBoss.GetComponent<UISlider>();
            bossSlider.value = value;
            bossSlider.gameObject.SetActive(changePos);
        }
    }

    /// <summary>
    /// Flashes both the slider and its "Sprite" child; when the slider's own tween finishes,
    /// ResetAngryBoss rewinds and disables both.
    /// </summary>
    public void AngryBoss()
    {
        m_sliderBoss.GetComponent<TweenColor>().enabled = true;
        GenericHelper.FindChildByName(m_sliderBoss, "Sprite", true).GetComponent<TweenColor>().enabled = true;

        m_sliderBoss.GetComponent<TweenColor>().SetOnFinished(ResetAngryBoss);
    }

    public void ResetAngryBoss()
    {
        // Rewinding before disabling lets the next AngryBoss call play the colour tween from its
        // start.
        m_sliderBoss.GetComponent<TweenColor>().ResetToBeginning();
        GenericHelper.FindChildByName(m_sliderBoss, "Sprite", true).GetComponent<TweenColor>().ResetToBeginning();

        m_sliderBoss.GetComponent<TweenColor>().enabled = false;
        GenericHelper.FindChildByName(m_sliderBoss, "Sprite", true).GetComponent<TweenColor>().enabled = false;
    }

    /// <summary>
    /// Found in Start together with the timed item buttons.
    /// </summary>
    private GameObject buttonCustomeShield;
    /// <summary>
    /// A positive count shows the shield button with the count on its label; zero or a negative
    /// count hides it.
    /// </summary>
    public void SetCustomeShieldState(int cnt)
    {
        if (cnt > 0)
        {
            buttonCustomeShield.SetActive(true);
            GameObject labelCount = GenericHelper.FindChildByName(buttonCustomeShield, "Label", true);
            labelCount.GetComponent<UILabel>().text = cnt.ToString();
        }
        else
        {
            buttonCustomeShield.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (m_mileage != null && MapLevel.instance != null)
        {
            // Progress is distance over level length, e.g. 250 of 1000 gives a bar value of 0.25.
            m_mileage.value = GameScore.mileage / MapLevel.instance.levelLength;
        }
        if (m_mileageLabel != null)
        {
            // The label shows whole units padded to four digits, e.g. 37.8 gives "0037".
            int mileage = (int)GameScore.mileage;

            m_mileageLabel.text = string.Format("{0:D4}", mileage);
        }
    }

    /// <summary>
    /// Time.time at which each item button was shown; UpdateState measures its elapsed time from
    /// here.
    /// </summary>
    private float FastforwardTime;
    private float GuardTime;
    private float MagnetTime;
    /// <summary>
    /// Duration of each item's effect, taken from the OnShow call.
    /// </summary>
    private float FastforwardDefaultTime;
    private float GuardDefaultTime;
    private float MagnetDefaultTime;

    void Update()
    {
        if (ButtonFastforward.activeSelf)
            UpdateState(ButtonFastforward, FastforwardTime, FastforwardDefaultTime);
        if (ButtonGuard.activeSelf)
            UpdateState(ButtonGuard, GuardTime, GuardDefaultTime);
        if (ButtonMagnet.activeSelf)
            UpdateState(ButtonMagnet, MagnetTime, MagnetDefaultTime);

        #region 进度条随着敌机移动
        // Each hint is projected from the world camera to screen space and back into the UI
        // camera, so it stays over a moving enemy; pairs with a destroyed side are skipped here
        // and pruned later.
        foreach (KeyValuePair<GameObject, GameObject> hint in DestroyHintList)
        {
            if (null != hint.Value && null != hint.Key)
            {
                Vector3 vecScreen = Camera.main.WorldToScreenPoint(hint.Key.transform.position);
                vecScreen.z = 0;
                hint.Value.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vecScreen);
            }
        }
        #endregion

        // The test pages are set up on the first Update rather than in Start, so it runs after
        // every object's Start has finished.
        if (!isFirstTest)
        {
            isFirstTest = true;
            InitTest();
        }
    }

    /// <summary>
    /// Fill is the elapsed fraction of the effect, e.g. shown at 5 s for 10 s: at Time.time 12 the
    /// fill is 0.7, and from 15 on the value is at least 1, which hides the button.
    /// </summary>
    void UpdateState(GameObject button, float startTime, float defaultTime)
    {
        float value = (Time.time - startTime) / defaultTime;
        GameObject block = GenericHelper.FindChildByName(button, "Block", true);
        UISprite sprite = block.GetComponent<UISprite>();
        if (null != sprite)
        {
            sprite.fillAmount = value;
        }
        if (value >= 1)
        {
            button.SetActive(false);
        }
    }

    /// <summary>
    /// Called when the hurt flash finishes, so the tween stays idle until OnHit restarts it.
    /// </summary>
    private void OnTweenHurtHint()
    {
        m_tweenHurtHint.enabled = false;
    }

    public void OnPause(GameObject go)
    {
        // Freezes gameplay; tweens and coroutines driven by scaled time stop as well.
        Time.timeScale = 0;
        m_panelPause.SetActive(true);
        // 每次暂停都销毁，避免某些特殊情况，倒计时没有执行时继续执行
        if (m_moduleCountDown != null)
        {
            // Destroying the countdown here means OnResume always builds a new one, and a
            // countdown left over from a revive cannot resume the game behind the pause panel.
            Destroy(m_moduleCountDown.gameObject);
        }
    }

    void ApplyResume()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Resuming is deferred: a countdown prefab is spawned under this panel and only calls
    /// ApplyResume when it ends, so time stays frozen until then.
    /// </summary>
    void OnResume(GameObject go)
    {
        m_panelPause.SetActive(false);

        // 倒计时
        GameObject cdPrefab = Resources.Load<GameObject>("UI/Prefab/CountDown");
        m_moduleCountDown = NGUITools.AddChild(gameObject, cdPrefab).GetComponent<GSModuleCountDown>();
        m_moduleCountDown.StartCountDown(ApplyResume);
    }

    /// <summary>
    /// Wired to the button named m_mainmenuInDead; asks the server to revive and, on success, puts
    /// the player back into the run.
    /// </summary>
    void OnResurrect(GameObject go)
    {
        // Stops the relive panel first, so it does not keep running while the request is pending.
        m_panelDead.GetComponent<GSPanelRelive>().Stop();

        // This check only runs on the client; the server's NotEnoughDiamond error is handled below
        // as well.
        if (GameDataMng.UserInfo.Diamond < GameDataMng.BattleInfo.GetRevivePrice())
        {
            m_mainmenuInDead.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
			WebRequest request =
				WebRequestHelper.Relive(GameDataMng.BattleInfo.GetAlready(), (msg) =>
			{
	            if (Utility.WebSucceed(msg))
	            {
	                // The revive count drops only after the server accepts the revive, and both
	                // labels are rebuilt from the new count and price.
	                GameDataMng.BattleInfo.ReviveTime--;
	                GenericHelper.FindChildByName(m_mainmenuInDead, "Label", true).GetComponent<UILabel>().text = string.Format("x{0}复活", GameDataMng.BattleInfo.GetRevivePrice());
	                labelHit.GetComponent<UILabel>().text = string.Format("本局剩余{0}次复活机会\n是否复活？", GameDataMng.BattleInfo.ReviveTime);
	
	                m_panelFinal.SetActive(false);
	                m_panelDead.SetActive(false);
	                MapLoop.instance.OnResurrect();
	                ShootManager.instance.playerScript.ResetPlayer(false);
	                // With no countdown the run restarts at once; otherwise the existing countdown
	                // starts the run when it ends.
	                if (m_moduleCountDown == null)
	                {
	                    ShootManager.instance.playerScript.StartRun();
	                }
	                else
	                {
	                    m_moduleCountDown.StartCountDown(ShootManager.instance.playerScript.StartRun);
	                }
	                // The price may have changed after this revive, so the button is checked again
	                // for the next death.
	                if (GameDataMng.UserInfo.Diamond < GameDataMng.BattleInfo.GetRevivePrice())
	                {
	                    m_mainmenuInDead.GetComponent<UIButton>().isEnabled = false;
	                }
	            }
	            else
	            {
	                int error = Utility.GetWebError(msg);
	                Debug.Log("error = " + error);
	                // A failure other than NotEnoughDiamond is only logged, and the dead panel
	                // stays open.
	                if (error == (int)WebError.NotEnoughDiamond)
	                {
	                    // 钻石不足
	                    UIMessageBox.Create(gameObject, new MessageBoxData { body = "钻石不足", Single = true }, (n) =>
	                    {
	                        m_panelDead.SetActive(false);
	                        OnFinal();
	                    });
	                }
	            }
			});
				
			// On a network error, OK resends the same request; any other choice gives up and shows
			// the results.
			request.mErrorCallback = () =>
			{
			    UIMessageBox.Create(gameObject, new MessageBoxData { body = "您的网络未连接，无法复活", OKString = "重试" }, (n) =>
			    { 
                        if (n == MessageBoxData.OK)
	                {
	                    request.Resend();
	                }
	                else
	                {
	                    m_panelDead.SetActive(false);
	                    OnFinal();
	                }
	            });
			};
			
        }
    }

    void OnFinish(GameObject go)
    {
        OnFinal();
    }

    void OnRestart(GameObject go)
    {
        // A boss stage costs 5 energy and any other stage costs 1; without enough energy nothing
        // is spent.
        int energy = UIStageMission.isBossStage ? 5 : 1;
        if (GameDataMng.UserInfo.Energy < energy)
        {
            UIMessageBox.Create(gameObject, new MessageBoxData { body = "您的体力不足", Single = true }, null);
        }
        else
        {
            GameDataMng.UserInfo.UseEnergy(energy);
            StartCoroutine(MyBlurEffect.MyBlurLoad());
        }
    }

    /// <summary>
    /// Resets the time scale before loading, because a pause leaves it at 0 and the next scene
    /// would start frozen.
    /// </summary>
    void onLoadMainMenue(GameObject go)
    {
        Time.timeScale = 1f;
        MapManager.Share.DestroyAllMapCache();
        MissionManager.Share.Revert();
        Application.LoadLevel("MainMenu");
    }

    public void OnMainmenu(GameObject go)
    {
        StartCoroutine(LoadMainmenu());
    }

    /// <summary>
    /// Blurs the view more and more, then loads the main menu asynchronously; unscaled time is used
    /// because the game may be paused when this starts.
    /// </summary>
    IEnumerator LoadMainmenu()
    {
        BlurEffect be = Camera.main.GetComponent<BlurEffect>();
        be.enabled = true;
        float downSample = be.iterations;

        yield return 0;

        while (true)
        {
            // Moves a twentieth of the remaining gap per frame at 1 s frames, and less for shorter
            // ones; e.g. from 3 with a 0.016 s frame: 3 + 17 × 0.016 ≈ 3.27. The loop ends as soon
            // as the value passes 10.
            downSample = Mathf.Lerp(downSample, 20, Time.unscaledDeltaTime);
            if (downSample > 10)
            {
                break;
            }
            be.iterations = (int)downSample;
            yield return 0;
        }

        MissionManager.Share.Revert();

        AsyncOperation async = Application.LoadLevelAsync("MainMenu");
        // Holding activation keeps the load from switching scenes until the progress loops below
        // have run.
        async.allowSceneActivation = false;

        float progressValue = 0f;
        if (async.progress < 0.9f)
        {
            // progressValue counts frames: it steps by one per frame until it reaches twice the
            // load progress read at that moment, then up to 2, so the switch waits at least two
            // frames.
            while (progressValue < async.progress * 2)
            {
                progressValue++;
                yield return new WaitForEndOfFrame();
            }
        }
        while (progressValue < 2)
        {
            progressValue++;
            yield return new WaitForEndOfFrame();
        }
        async.allowSceneActivation = true;

        // These run after the scene is released for activation, clearing map caches and unfreezing
        // time for the new scene.
        MapManager.Share.DestroyAllMapCache();
        Time.timeScale = 1;
    }

    /// <summary>
    /// Swaps the pause panel for settings; the time scale stays at 0.
    /// </summary>
    private void OnToSetting(GameObject go)
    {
        m_panelPause.SetActive(false);
        m_SettingPanel.SetActive(true);
    }

    public void OnDie()
    {
        // A campaign stage (Finite) shows the failure panel. Infinite mode offers a revive while
        // revive chances remain, and otherwise goes straight to the results screen.
        if (GameDataMng.UserInfo.StageMode == StageModeType.Finite)
            OnMissionFail();
        if (GameDataMng.UserInfo.StageMode == StageModeType.Infinite)
        {
            if (GameDataMng.BattleInfo.ReviveTime > 0)
            {
                m_panelDead.SetActive(true);

            }
            else
            {
                OnFinal();
            }
        }
    }
    public void OnFinal()
    {
        // The relive panel is stopped whether the results come from a declined revive or a failed
        // one.
        m_panelDead.GetComponent<GSPanelRelive>().Stop();
        // The score is stored here; the distance goes through SetMileages in ToFinalPanel, which
        // keeps the best.
        GameDataMng.UserInfo.Score = GameScore.score;
        ToFinalPanel();
    }

    void ToFinalPanel()
    {
        m_panelDead.SetActive(false);
        m_panelFinal.SetActive(true);
        // The "score" label shows collected gold, which is also added to the user's gold here.
        m_scoreInFinal.text = string.Format("{0}", GameScore.totalGolden);
        m_expInFinal.text = string.Format("{0}", GameScore.experience);
        int mileage = (int)GameScore.mileage;
        GameDataMng.UserInfo.SetMileages(mileage);
        GameDataMng.UserInfo.AddGold(GameScore.totalGolden);
        // Run distance and stars are passed on as mission progress under the keys "Milage" and
        // "Star".
        GameRuntimeData.SetMission("Milage", mileage);
        GameRuntimeData.SetMission("Star", GameScore.stars);
    }

    /// <summary>
    /// Runs only in Finite mode: it ends the level, shows the success panel found by name under the
    /// scene root, stops the player and removes any countdown.
    /// </summary>
    public void OnMissionFinish()
    {
        if (GameDataMng.UserInfo.StageMode == StageModeType.Infinite) return;
        PlayerShoot.instance.OnLevelFinal();
        GameObject success = GenericHelper.FindChildByName(gameObject.transform.root.gameObject, "Panel - Success", true);
        success.SetActive(true);
        PlayerShoot.instance.OnStop();

        if (m_moduleCountDown != null)
        {
            Destroy(m_moduleCountDown.gameObject);
        }

        // Only selected stage ids below 10 call SetStageMissionLock.
        if (GameDataMng.UserInfo.StageIdSelected < 10)
        {
            GameDataMng.UserInfo.SetStageMissionLock(GameDataMng.UserInfo.StageIdSelected);
        }
    }

    /// <summary>
    /// Set only by OnMissionFail and never reset here.
    /// </summary>
    public bool IsStageFail = false;

    public void OnMissionFail()
    {
        if (GameDataMng.UserInfo.StageMode == StageModeType.Infinite) return;

        // The failure panel is looked up by name under the UI root, so renaming it breaks this.
        GameObject fail = GenericHelper.FindChildByName(gameObject.transform.root.gameObject, "Panel - Failure", true);
        fail.SetActive(true);
        IsStageFail = true;
        PlayerShoot.instance.OnStop();
        if (m_moduleCountDown != null)
        {
            Destroy(m_moduleCountDown.gameObject);
        }
    }

    /// <summary>
    /// Restarts the hurt flash from the beginning, even if one is already playing.
    /// </summary>
    public void OnHit()
    {
        m_tweenHurtHint.enabled = true;
        m_tweenHurtHint.ResetToBeginning();
        m_tweenHurtHint.PlayForward();
    }

    /// <summary>
    /// Hides the barrier hint once its fade finishes.
    /// </summary>
    private void OnHintBarrier()
    {
        m_Hint.SetActive(false);
        m_HintBarrierTween.enabled = false;
    }
    private void OnShootHead()
    {
        // The score bonus is only granted when the headshot tween finishes.
        GameScore.score += 10;
        m_ShootHead.gameObject.SetActive(false);
        m_ShootHeadTween.enabled = false;
    }

    /// <summary>
    /// Stores the duration and start time that Update passes to UpdateState; calling again while
    /// shown restarts the timer.
    /// </summary>
    public void OnShowFastforward(float time)
    {
        FastforwardDefaultTime = time;
        ButtonFastforward.SetActive(true);
        FastforwardTime = Time.time;
    }
    public void OnShowGuard(float time)
    {
        GuardDefaultTime = time;
        ButtonGuard.SetActive(true);
        GuardTime = Time.time;
    }
    public void OnShowMagnet(float time)
    {
        MagnetDefaultTime = time;
        ButtonMagnet.SetActive(true);
        MagnetTime = Time.time;
    }

    /// <summary>
    /// Does nothing when no "HintBoss" child exists.
    /// </summary>
    public void OnShowBossHint(bool show)
    {
        GameObject hintBoss = GenericHelper.FindChildByName(gameObject, "HintBoss", true);
        if (null != hintBoss)
        {
            hintBoss.SetActive(show);
        }
    }

    private Animation _bossCrazy;
    public void OnShowBossAngry(bool show)
    {
        // The Animation is stored for later use; the clip plays only when show is true, and the
        // object is hidden when show is false.
        GameObject anger = GenericHelper.FindChildByName(gameObject, "BossFrenzy", true);
        _bossCrazy = anger.GetComponent<Animation>();
        if (null != anger)
        {
            if (show)
            {
                anger.SetActive(show);
                _bossCrazy.Play();
            }
            anger.SetActive(show);
        }
    }

    #region make a hit form the destroied plane
    /// <summary>
    /// Spawns a hint over the destroyed object go and tracks it so Update keeps it in place.
    /// </summary>
    public void OnShowDestroyHint(GameObject go)
    {
        GameObject DesHits = GenericHelper.FindChildByName(gameObject, "DestroyHit", true);
        if (null != DesHits)
        {
            GameObject DesPrefab = GenericHelper.FindChildByName(DesHits, "Destroy", true);
            // First drops pairs whose object or hint has been destroyed; Unity's null checks treat
            // destroyed objects as null.
            if (DestroyHintList.Count != 0)
            {
                DestroyHintRemoveList.Clear();
                foreach (KeyValuePair<GameObject, GameObject> hint in DestroyHintList)
                {
                    if (null == hint.Value)
                    {
                        DestroyHintRemoveList.Add(hint.Key, hint.Value);
                    }
                    if (null == hint.Key && !DestroyHintRemoveList.ContainsKey(hint.Key))
                    {
                        DestroyHintRemoveList.Add(hint.Key, hint.Value);
                    }
                }

                if (DestroyHintRemoveList.Count != 0)
                {
                    foreach (KeyValuePair<GameObject, GameObject> hint in DestroyHintRemoveList)
                    {
                        // The cast to object tests the stored reference itself, not Unity's
                        // destroyed state, so entries whose key has been destroyed are still
                        // removed.
                        if (null != (object)hint.Key)
                        {
                            DestroyHintList.Remove(hint.Key);
                        }
                        if (null != hint.Value)
                        {
                            DestroyHintList.Remove(hint.Value);
                        }
                    }
                }
            }
            // Without the hidden "Destroy" template child, no hint is spawned.
            if (null == DesPrefab)
                return;

            GameObject _des = NGUITools.AddChild(DesHits, DesPrefab);
            _des.SetActive(true);

            // Placed once at the object's screen position; afterwards Update moves it.
            Vector3 vecScreen = Camera.main.WorldToScreenPoint(go.transform.position);
            vecScreen.z = 0;
            _des.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vecScreen);

            _des.animation.Play("DestroyHit");
            float fl = _des.GetComponent<Animation>().GetClip("DestroyHit").length;
            // Adds an event at the end of the clip that calls DestroySpawns with the clone as its
            // parameter.
            AnimationEvent _destroyHint = new AnimationEvent { time = fl, functionName = "DestroySpawns", objectReferenceParameter = _des };
            _des.GetComponent<Animation>().GetClip("DestroyHit").AddEvent(_destroyHint);

            // go must not already be a key; Dictionary.Add throws on a duplicate key.
            DestroyHintList.Add(go, _des);
        }
    }
    #endregion

    public void OnShowHostageMileage(float value, bool isShow)
    {
        // m_sliderEnery is both shown or hidden and set to value on each call.
        m_sliderEnery.SetActive(isShow);
        m_sliderEnery.GetComponent<UISlider>().value = value;
    }

    /// <summary>
    /// Shows the vehicle HP bar and hides the role HP bar; OnShowRoleHp does the reverse, so only
    /// one is visible at a time.
    /// </summary>
    public void OnShowVehicleHp()
    {
        m_sliderVehicleHp.SetActive(true);
        m_sliderHp.SetActive(false);
    }

    public void OnShowRoleHp()
    {
        m_sliderHp.SetActive(true);
        m_sliderVehicleHp.SetActive(false);
    }

    public void OnShowVehicle()
    {
        m_panelVehicle.SetActive(true);
    }

    #region test file
    /// <summary>
    /// Binds the test page's buttons to the run speed, then rebinds them whenever a scroll-view
    /// drag ends on another page.
    /// </summary>
    private void InitTest()
    {
        GameObject testRoot = GenericHelper.FindChildByName(gameObject, "TestFunction", true);
        if (null != testRoot)
        {
            testFunction = (value) =>
            {
                GameDataMng.BattleInfo.Speed = value;
            };
            SetTestFunction(testRoot, GameDataMng.BattleInfo.Speed);
        }

        GameObject scrollViewObj = GenericHelper.FindChildByName(gameObject, "Scroll View", true);
        scrollViewObj.GetComponent<UIScrollView>().onDragFinished += () =>
             {
                 GameObject gridOjb = GenericHelper.FindChildByName(gameObject, "Grid", true);
                 // The page is chosen by the name of the grid child that UICenterOnChild has
                 // centred.
                 string centerObjName = gridOjb.GetComponent<UICenterOnChild>().centeredObject.name;
                 Debug.Log("now :" + centerObjName);
                 if (centerObjName.Equals("TestFunction"))
                 {
                     GameObject testa = GenericHelper.FindChildByName(gameObject, centerObjName, true);
                     if (null != GenericHelper.FindChildByName(gameObject, centerObjName, true))
                     {
                         testFunction = (value) =>
                         {
                             GameDataMng.BattleInfo.Speed = value;
                         };
                         SetTestFunction(testa, GameDataMng.BattleInfo.Speed);
                     }
                 }
                 if (centerObjName.Equals("TestFunction1"))
                 {
                     GameObject testb = GenericHelper.FindChildByName(gameObject, centerObjName, true);
                     if (null != testb)
                     {
                         testFunction = (value) =>
                         {
                             Arsenal.instance.equipedWeapon.weaponData.GetBaseData().speed = value;
                         };
                         SetTestFunction(testb, Arsenal.instance.equipedWeapon.weaponData.GetBaseData().speed);
                     }
                 }
                 if (centerObjName.Equals("TestFunction2"))
                 {
                     GameObject testc = GenericHelper.FindChildByName(gameObject, centerObjName, true);
                     if (null != testc)
                     {
                         testFunction = (value) =>
                         {
                             Arsenal.instance.equipedWeapon.weaponData.GetBaseData().damage = value;
                         };
                         SetTestFunction(testc, Arsenal.instance.equipedWeapon.weaponData.GetBaseData().damage);
                     }
                 }
                 if (centerObjName.Equals("TestFunction3"))
                 {
                     GameObject test3 = GenericHelper.FindChildByName(gameObject, centerObjName, true);
                     if (null != test3)
                     {
                         testFunction = (value) =>
                         {
                             // This page stores the value as an int, so fractions are dropped, and
                             // it also refreshes its own label.
                             GameDataMng.BattleInfo.VolumeLeft = (int)value;
                             GameObject labelRateBtn1 = GenericHelper.FindChildByName(test3, "LabelRate", true);
                             labelRateBtn1.GetComponent<UILabel>().text = value.ToString();

                         };
                         SetTestFunction(test3, GameDataMng.BattleInfo.VolumeLeft);
                     }
                 }
             };
        GameObject _grid = GenericHelper.FindChildByName(scrollViewObj, "Grid", true);
        // Reposition lays out the grid's pages.
        _grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Wires the four buttons of one test page to testFunction, and shows the value that Restore
    /// returns to.
    /// </summary>
    void SetTestFunction(GameObject test, float getValue)
    {
        GameObject btnDo = GenericHelper.FindChildByName(test, "ButtonDo", true);
        GameObject btnMinus = GenericHelper.FindChildByName(test, "ButtonMinus", true);
        GameObject btnPlus = GenericHelper.FindChildByName(test, "ButtonPlus", true);
        GameObject btnRevert = GenericHelper.FindChildByName(test, "ButtonRestore", true);
        GameObject labelRate = GenericHelper.FindChildByName(test, "LabelRate", true);
        labelRate.GetComponent<UILabel>().text = getValue.ToString();
        float defaultValue = getValue;
        // rate is shared by the closures below: minus and plus parse the label into it, and Do
        // applies whatever it holds.
        float rate = getValue;
        UIEventListener.Get(btnMinus).onClick = (go) =>
        {
            string str = labelRate.GetComponent<UILabel>().text;
            if (float.TryParse(str, out rate))
            {
                // Clamped at zero, e.g. "0.5" gives -0.5, which becomes 0.
                rate = Mathf.Max(0, rate -= 1);
                labelRate.GetComponent<UILabel>().text = rate.ToString();
            }
        };
        UIEventListener.Get(btnPlus).onClick = (go) =>
        {
            string str = labelRate.GetComponent<UILabel>().text;
            if (float.TryParse(str, out rate))
            {
                rate += 1;
                labelRate.GetComponent<UILabel>().text = rate.ToString();
            }
        };
        UIEventListener.Get(btnDo).onClick = (go) =>
        {
            // rate starts at the value shown and is changed by the plus and minus buttons.
            testFunction(rate);
            StartCoroutine(WaitForSecondRevert(defaultValue));
        };
        // Restores the value at binding time, both in the stat and on the label.
        UIEventListener.Get(btnRevert).onClick = (go) =>
        {
            testFunction(defaultValue);
            labelRate.GetComponent<UILabel>().text = defaultValue.ToString();
        };
    }

    IEnumerator WaitForSecondRevert(float defaultValue)
    {
        // The page's setter is kept, so a drag to another page meanwhile reverts this page's stat.
        TestFunction revert = testFunction;
        // WaitForSeconds uses scaled time, so while paused the revert waits.
        yield return new WaitForSeconds(3f);
        revert(defaultValue);
    }
    /// <summary>
    /// False until the first Update, which runs InitTest once.
    /// </summary>
    private bool isFirstTest;

    #endregion
}
