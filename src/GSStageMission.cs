/*
 * Fills up to three toggle rows with the selected stage's mission names and progress from
 * MissionManager, and UpdateMission refreshes them. Start sets the static Share so other code can
 * call UpdateMission. In infinite mode the object hides itself after setup.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("UI/GS StageMission")]
public class GSStageMission : MonoBehaviour {


	public static GSStageMission Share;
	private GameObject mGameObject;
	private List<string> missionName;
	private List<StageMissionConfig> missionList;
	private GameObject[] mission = new GameObject[3];
	private UILabel[] nameLabel = new UILabel[3];
	
	void Start () {
		Share = this;
		mGameObject = gameObject;
		Init();
	}
	
	void Init(){
		for(int i=0; i<mission.Length; i++){
			// The rows are children named Toggle1 to Toggle3. All three start hidden and are shown
			// only if a mission fills them.
			mission[i] = GenericHelper.FindChildByName(mGameObject, string.Format("Toggle{0}",i+1));
			nameLabel[i] = mission[i].GetComponentInChildren<UILabel>();
			mission[i].SetActive(false);
		}
		MissionManager.Share.SetStage(GameDataMng.UserInfo.StageIdSelected);
		missionName = MissionManager.Share.GetMissionName();
		missionList = MissionManager.Share.GetMission();
		// Each name needs a row, so the stage can have at most three missions. Every row starts
		// with a count of 0.
		for(int i=0; i<missionName.Count; i++){
			nameLabel[i].text = missionName[i]+string.Format("({0}/{1})",0,missionList[i].conditionShow);
			mission[i].SetActive(true);
		}
		if(GameDataMng.UserInfo.StageMode == StageModeType.Infinite)
		{
			gameObject.SetActive(false);
		}
	}
	
	public void UpdateMission(){
		List<int> missionNumber = MissionManager.Share.GetMissionNumber();
		for(int i=0; i<missionName.Count; i++){
			// Completion is tested against conditionDefault but shown against conditionShow. With
			// conditionShow 10, a completed mission reads "(10/10)" and its toggle is checked.
			if(missionNumber[i] >= missionList[i].conditionDefault){
				nameLabel[i].text = missionName[i]+string.Format("({0}/{1})",missionList[i].conditionShow,missionList[i].conditionShow);
				mission[i].GetComponent<UIToggle>().value = true;
			}else{
				nameLabel[i].text = missionName[i]+string.Format("({0}/{1})",missionNumber[i],missionList[i].conditionShow);
			}
		}
	}
}
