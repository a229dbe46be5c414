/*
 * A stage map screen for stageNumberMax stages: InitStage colours each stage from the user's saved
 * lock and star data and wires the bomb purchase panel. Clicking a stage opens a mission dialog,
 * and OK leads to OnStartFight, which checks daily attempts and energy and spends them. It then
 * starts LoadNewScene, which loads the fight scene in the background. During that load it prepares
 * the map through MapManager and fills a loading bar before letting the scene activate. Buying a
 * pinpoint bomb costs 800 gold, and the stock is capped at 20.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[AddComponentMenu("UI/State Stage")]
public class StateStage : SceneState
{
	
	/// <summary>
	/// Loading bar value, raised by 0.01 per SetProgress call until it reaches 1.
	/// </summary>
	private float progressValue = 0;
	/// <summary>
	/// Number of stage groups looked up; objects are named Group0 to Group9 and Reward0 to Reward9,
	/// while stage ids run 1 to 10.
	/// </summary>
	private int stageNumberMax = 10;
	
	private UITempLoading tempLoading;
	private AsyncOperation ao;
	/// <summary>
	/// Stage groups in index order; OnButtonStage turns a group's position here into a stage
	/// number.
	/// </summary>
	private List<GameObject> map1Group = new List<GameObject>();
	private GameObject map1;
	private GameObject buttonExit;

	private StageMissionInfo playStageInfo;
	
	private GameObject boomNumber;
	private GameObject boomTip;
	/// <summary>
	/// Current visibility of the bomb tip, flipped on each click of the tip button.
	/// </summary>
	private bool isBoomTip;

	public override void OnEnter()
	{
		gameObject.SetActive(true);
		UIStateManager.share.ShowCommon(false);
		Init();
	}
	public override void OnLeave()
	{
		gameObject.SetActive(false);
	}

	private void Init()
	{
		buttonExit = GenericHelper.FindChildByName(this.gameObject, "ButtonReturn",true);
		// Return always goes to the main menu rather than to the previous state.
		UIEventListener.Get(buttonExit).onClick = (GameObject go) => 
		{
			UIStateManager.share.ToStateMainMenu();
		};
		InitStage();
	}

	private void InitStage()
	{
		map1 = GenericHelper.FindChildByName(this.gameObject, "Map1", true);
		
		for(int i = 0; i < stageNumberMax; ++i)
		{
			GameObject group = GenericHelper.FindChildByName(map1, "Group" + i, true);
			GameObject reward = GenericHelper.FindChildByName(map1, "Reward" + i, true);

			// Stage ids are one-based, so loop index 0 reads stage 1.
			playStageInfo = GameDataMng.UserInfo.GetStageMissionInfo(i+1);

			GameObject effect = GenericHelper.FindChildByName(reward, "Effect", true);
			GameObject star = GenericHelper.FindChildByName(reward, "ThreeStar", true);
			GameObject star1 = GenericHelper.FindChildByName(star, "star1", true);
			GameObject star2 = GenericHelper.FindChildByName(star, "star2", true);
			GameObject star3 = GenericHelper.FindChildByName(star, "star3", true);
			GameObject unopened = GenericHelper.FindChildByName(group, "unopened", true);
			// The bomb purchase panel is found under this state's parent; its handlers and count
			// label are set again on every loop pass, and each assignment replaces the last.
			GameObject buy = GenericHelper.FindChildByName(this.gameObject.transform.parent.gameObject, "Panel - StageMission", true);
			GameObject button = GenericHelper.FindChildByName(buy, "ButtonBuyBoom", true);
			boomTip = GenericHelper.FindChildByName(buy, "SpriteTip", true);
			GameObject boomTipClick = GenericHelper.FindChildByName(buy, "SpriteTipClick", true);
			UIEventListener.Get(boomTipClick).onClick = OnShowTip;
			boomNumber = GenericHelper.FindChildByName(buy, "Number", true);
			boomNumber.GetComponent<UILabel>().text = string.Format("{0}", (GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_PinpointBomb)));
			UIEventListener.Get(button).onClick = OnBuyBoom;
			// A locked value of 1 is treated as opened: reward sprite set to success, the unopened
			// cover hidden and the points enabled.
			if(playStageInfo.locked == 1)
			{
				// Only the first nine stages have a next stage; the effect glows when stage i+2 is
				// still locked, marking the frontier, and always on the tenth, the last one.
				if(i < 9)
				{
					StageMissionInfo nextInfo = GameDataMng.UserInfo.GetStageMissionInfo(i + 2);
					if(nextInfo.locked == 0)
					{
						effect.SetActive(true);
					}
					else
					{
						effect.SetActive(false);
					}
				}
				else
					effect.SetActive(true);
				reward.GetComponent<UISprite>().spriteName = "rewardSuccess";
				if(unopened != null)
				{
					unopened.SetActive(false);
				}
			}
			else
			{
				effect.SetActive(false);
				reward.GetComponent<UISprite>().spriteName = "rewardDisable";
			}

			// Star counts 0 to 3 light that many stars; any other value leaves the stars as they
			// were.
			if(playStageInfo.star == 0)
			{
				star1.SetActive(false);
				star2.SetActive(false);
				star3.SetActive(false);
			}
			else if(playStageInfo.star == 1)
			{
				star1.SetActive(true);
				star2.SetActive(false);
				star3.SetActive(false);
			}
			else if(playStageInfo.star == 2)
			{
				star1.SetActive(true);
				star2.SetActive(true);
				star3.SetActive(false);
			}
			else if(playStageInfo.star == 3)
			{
				star1.SetActive(true);
				star2.SetActive(true);
				star3.SetActive(true);
			}

			map1Group.Add(group);

			// Values other than 0 or 1 leave the point sprites untouched.
			if(playStageInfo.locked == 1)
			{
				SetGroup(i, true);
			}
			else if(playStageInfo.locked == 0)
			{
				SetGroup(i, false);
			}
		}
		// Each group's flag starts hidden, and the first child whose name contains "Reward"
		// becomes the stage button.
		foreach (GameObject item in map1Group) 
		{
			GameObject sprite = GenericHelper.FindChildByName(item, "flag", true);
			sprite.SetActive(false);
			GameObject objectButton = GenericHelper.FindChildByPartName(item, "Reward", true);
			UIEventListener.Get(objectButton).onClick = OnButtonStage;
		}
	}
	private void OnButtonStage(GameObject go)
	{
		// The clicked button's parent is matched against map1Group; a click under Group3 gives
		// index 3, so stage 4. With no match FindIndex gives -1 and the stage is 0.
		int stage = map1Group.FindIndex(item => go.transform.parent.gameObject == item) + 1;

		UIStageMission.Create(this.gameObject, stage, n =>
		{
			if(n == MessageBoxData.OK)
			{
				OnStartFight();
			}
		});
	}

	/// <summary>
	/// Points are named "Point" + group + index, so group 2 point 5 is "Point25". Missing points
	/// are skipped, and a missing group ends the loop at once.
	/// </summary>
	private void SetGroup(int groupId, bool isEnable)
	{
		GameObject group = GenericHelper.FindChildByName(this.gameObject, "Group"+groupId, true);
		for(int i = 0; i<stageNumberMax; ++i)
		{
			if(group!=null)
			{
				GameObject point = GenericHelper.FindChildByName(group, string.Format("{0}{1}{2}", "Point", groupId, i), true);
				if(point != null)
				{
					point.GetComponent<UISprite>().spriteName = isEnable ? "pointEnable" : "pointDisable";
				}
			}
			else
				break;
		}
	}

	private void OnBuyBoom(GameObject go)
	{
		if(GameDataMng.UserInfo.Gold >= 800)
		{
			int count = GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_PinpointBomb);
			if(count >= 20)
			{
				MessageBoxData data = new MessageBoxData();
				data.body = string.Format("道具数量已经达到最大值({0})",  20);
				data.Single = true;
				UIMessageBox.Create(this.gameObject, data, n => {});
			}else
			{
				// The bomb is added and the gold spent before saving, and the count label is then
				// refreshed from the saved state.
				GameDataMng.UserInfo.AddItem((int)SkillDB.SkillEnum.Skill_PinpointBomb);
				GameDataMng.UserInfo.UseGold(800);
				GameDataMng.UserInfo.Save();
				boomNumber.GetComponent<UILabel>().text = string.Format("{0}", (GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_PinpointBomb)));
			}
		}else
		{
			MessageBoxData data = new MessageBoxData();
			data.body = "金币不足";
			data.Single = true;
			UIMessageBox.Create(this.gameObject, data, n => {});
		}
	}

	private void OnShowTip(GameObject go)
	{
		isBoomTip = !isBoomTip;
		boomTip.SetActive(isBoomTip);
	}

	public void OnStartFight()
	{
		// No attempts left for the selected stage stops here, before any energy is spent.
		if(GameDataMng.UserInfo.StageMissionTimes(GameDataMng.UserInfo.StageIdSelected) < 1)
		{
			MessageBoxData data = new MessageBoxData();
			data.body = "今日挑战次数为0";
			data.Single = true;
			UIMessageBox.Create(this.gameObject, data, n => {});
			return;
		}
		
		if(GameDataMng.UserInfo.Energy > 0)
		{
			// Boss stages take 5 energy plus the normal single point, so they need 6 up front and
			// spend 6 in total.
			if(UIStageMission.isBossStage)
			{
				if(GameDataMng.UserInfo.Energy < 6)
				{
					MessageBoxData data = new MessageBoxData();
					data.body = "体力不足";
					data.Single = true;
					UIMessageBox.Create(this.gameObject, data, n => {});
					return;
				}
				GameDataMng.UserInfo.UseEnergy(5);
			}
			
			// The attempt is recorded only after all checks pass.
			GameDataMng.UserInfo.SetStageMissionTimes( GameDataMng.UserInfo.StageIdSelected);
			GameDataMng.UserInfo.UseEnergy();
			GameObject camera3D = GenericHelper.FindChildByName( this.mStateParent.gameObject, "3dCamera", true);
			camera3D.GetComponent<Camera>().depth = -1;
			GameRuntimeData.SetMission("Fight", 1);
			StartCoroutine(LoadNewScene());
		}
		else
		{
			MessageBoxData data = new MessageBoxData();
			data.body = "体力不足";
			data.Single = true;
			UIMessageBox.Create(this.gameObject, data, n => {});
		}
	}

	/// <summary>
	/// Creates the loading screen under the state parent, and in finite mode fills its tip with the
	/// stage's mission list. DontDestroyOnLoad keeps the screen alive across the scene switch.
	/// </summary>
	private IEnumerator LoadNewScene()
	{
		tempLoading = UITempLoading.create(this.mStateParent.gameObject);
		tempLoading.root.SetActive(true);
		GenericHelper.FindChildByName(tempLoading.root, "HejinSprite", true).SetActive(false);

		if(GameDataMng.UserInfo.StageMode == StageModeType.Finite)
		{
			GenericHelper.FindChildByName(tempLoading.root, "LabelTip", true).GetComponent<UILabel>().text = RewardPurpose();
			GenericHelper.FindChildByName(tempLoading.root, "LabelTitle", true).SetActive(true);
		}

		DontDestroyOnLoad(tempLoading);
		
		ao = Application.LoadLevelAsync("ShootLevel_2_1" );
		// With activation held back, the async load stops short of switching scenes until
		// allowSceneActivation is set true below.
		ao.allowSceneActivation = false;
		if(GameDataMng.UserInfo.StageMode == StageModeType.Finite)
		{
			LoadStageFinite();
		}
		else if(GameDataMng.UserInfo.StageMode == StageModeType.Infinite)
		{
			LoadStageInfinite();
		}
		
		// The bar first catches up with the real load progress one step per frame. It then fills
		// the rest to 1.0, which takes about 100 frames from zero.
		if(ao.progress < 0.9f)
		{
			while(progressValue < ao.progress)
			{
				SetProgress();
				yield return new WaitForEndOfFrame();
			}
		}
		while(progressValue < 1.0f)
		{
			SetProgress();
			yield return new WaitForEndOfFrame();
		}
		// Only now may the scene switch, after which the loading screen is hidden and destroyed.
		ao.allowSceneActivation = true;
		tempLoading.root.SetActive(false);
		tempLoading.DestoryMe();
	}

	private void LoadStageInfinite()
	{
		MapManager.Share.SetStageFinite(false);
		// Infinite mode uses a fixed map number rather than a stage config.
		MapManager.Share.SetMapNumber(39);
		MapManager.Share.LoadMap();
	}

	private void LoadStageFinite()
	{
		Debug.Log("stage :"+ GameDataMng.UserInfo.StageIdSelected);
		// Finite mode takes the config keyed by the selected stage id and uses its stageMax as the
		// map number.
		StageConfig sc = GameDataMng.GameInfo.StageFiniteConfigs[GameDataMng.UserInfo.StageIdSelected];
		MapManager.Share.SetStageId(GameDataMng.UserInfo.StageIdSelected);
		MapManager.Share.SetStageFinite(true);
		MapManager.Share.SetMapNumber(sc.stageMax);
		MapManager.Share.LoadMap();
	}
	
	private void SetProgress()
	{
		progressValue += 0.01f;
		tempLoading.setProgress(progressValue);
	}

	/// <summary>
	/// Numbers each mission description; missions "A" and "B" give "1.A  2.B  ". A stage with no
	/// missions gives an empty string.
	/// </summary>
	private string RewardPurpose()
	{
		string result = string.Empty;
		StageMissionDB stage = GameDataMng.GameInfo.StageMissionConfigs[GameDataMng.UserInfo.StageIdSelected];
		List<StageMissionConfig> configs = stage.stageMission;
		for(int i = 0; i< configs.Count; ++i)
		{
			result += (i+1) +"." + configs[i].description +"  ";
		}
		return result;
		
	}
}
