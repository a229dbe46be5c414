/*
 * Shows one randomly picked mission each time the panel is enabled, keeps its progress label
 * current, and on completion pays the gold reward and plays a finish sequence before hiding
 * itself. OnEnable runs Init, which picks an index into the type-1 mission list, registers that
 * mission with BattleInfo and wires the close button. Other code then reports progress through
 * SetMissionNumber on the static instance. Once completion reaches the target, unFinish turns
 * false, so the ShowText coroutine starts only once per enable. Disabling the panel clears the
 * mission in BattleInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GSPanelMission : MonoBehaviour {
	const int MISSIONTYPE = 1;
	public static GSPanelMission instance;
	/// <summary>
	/// Index into missionConfig chosen in Init. GetMissionId reads it, so its value only has
	/// meaning after Init has run.
	/// </summary>
	int randId;
	public GameObject m_missionFinish;
	public TweenAlpha m_missionFinishTween;
	List<MissionConfig> missionConfig = new List<MissionConfig>();
	/// <summary>
	/// Stays true until the target is first reached. OnEnable sets it back to true, so each showing
	/// can pay its reward once.
	/// </summary>
	bool unFinish = true;
	// Use this for initialization
	void Awake ()
	{
		instance = this;
	}

	void OnEnable(){
		instance = this;
		// Reset before Init, because Init calls SetMissionNumber and would otherwise skip the
		// label update.
		unFinish = true;
		Init();
		animation.Play("missionGet");
		// CompleteOthers makes missionMailGet wait until missionGet has finished.
		animation.PlayQueued("missionMailGet",QueueMode.CompleteOthers);
	}
	
	void OnDisable(){
		// Runs whether the panel is closed by the button, hidden by ShowText or disabled from
		// elsewhere.
		GameDataMng.BattleInfo.ClearMission();
		instance = null;
	}
	
	public void SetMissionNumber(MissionInfo info){
		if(info == null)
			return;
		if(unFinish){
			// Below the target the label shows progress, so Completion 3 with target 5 shows
			// "3/5". At or above the target the reward sequence starts instead.
			if(info.Completion < info.GetTarget()){
				GenericHelper.FindChildByName(gameObject,"MissionNumber").GetComponent<UILabel>().text = string.Format("{0}/{1}",info.Completion,info.GetTarget());
			}else
			{
				unFinish = false;
				StopAllCoroutines();
				StartCoroutine(ShowText(info));
			}
		}
	}
	
	public int GetMissionId(){
		return missionConfig[randId].id;
	}
	
	void Init(){
		GameObject mission = GenericHelper.FindChildByName(gameObject, "Mission");
		missionConfig = GameRuntimeData.GetMission(MISSIONTYPE);
		mission.SetActive(true);
		m_missionFinish.SetActive(false);
		//有关卡
		
		int iMapId = MapLoop.instance.MapId;
		Debug.Log("iMapId="+iMapId);
		// Integer division gives the cutoff: mapNumber 9 gives 6, and 10 gives 20/3 = 6. Maps up
		// to that cutoff draw only from 0 to 2, so the list needs at least three entries there.
		if(iMapId <= 2*MapLoop.instance.mapNumber/3){
			randId	= Random.Range(0,3);
		}else
		{
			// Random.Range with int arguments excludes the upper bound, so this draws from 0 to
			// Count-1.
			randId = Random.Range(0,missionConfig.Count);
		}

		GameDataMng.BattleInfo.AddMission(missionConfig[randId].id);
		// The progress label and the description both come from BattleInfo.CurrentMission, not
		// from missionConfig.
		SetMissionNumber(GameDataMng.BattleInfo.CurrentMission);
		GenericHelper.FindChildByName(mission,"MissionName").GetComponent<UILabel>().text = GameDataMng.BattleInfo.CurrentMission.GetDesc();
		GameObject buttonClose = GenericHelper.FindChildByName(mission,"ButtonClose");
		// Assigning with = replaces any earlier handler, so repeated enables do not stack close
		// callbacks.
		UIEventListener.Get(buttonClose).onClick = OnButtonClose;
	}
	
	void OnButtonClose(GameObject go){
		gameObject.SetActive(false);
		GameDataMng.BattleInfo.ClearMission();	//添加了一个清空任务的接口
	}
	
	IEnumerator ShowText(MissionInfo info){
		// Gold is added before the first wait, so the reward is already paid if the panel is
		// disabled during the animation.
		GameDataMng.UserInfo.AddGold(info.GetRewardNum());
		GenericHelper.FindChildByName(gameObject,"MissionNumber").GetComponent<UILabel>().text = string.Format("{0}/{1}",info.Completion,info.GetTarget());
		animation.PlayQueued("missionFade",QueueMode.PlayNow);
		yield return new WaitForSeconds(1.0f);
		GameObject mission = GenericHelper.FindChildByName(gameObject, "Mission");
		mission.transform.localScale = Vector3.one;
		mission.SetActive(false);
		GameObject missionFinish = GenericHelper.FindChildByName(gameObject, "MissionFinish");
		missionFinish.SetActive(true);
		// The finish object's position is saved so it can be restored after the sequence. Its
		// rotation and scale are reset to identity and one.
		Vector3 missionFinishVector = missionFinish.transform.position;
		GameObject rewardObj = GenericHelper.FindChildByName(gameObject,"Spritereward");
		// Every child named "Label" under Spritereward shows the same reward amount.
		GameObject[] labels = GenericHelper.FindChildrenByName(rewardObj,"Label");
		foreach(GameObject label in labels)
		{
			label.GetComponent<UILabel>().text = info.GetRewardNum().ToString();
		}
		GenericHelper.FindChildByName(gameObject, "LabelMissionFinish").SetActive(false);
		animation.PlayQueued("missionFinish",QueueMode.CompleteOthers);
		yield return new WaitForSeconds(2.0f);
		m_missionFinish.SetActive(true);
		m_missionFinishTween.enabled = true;
		// When this tween finishes, OnMisionFinish rewinds it for the next use.
		m_missionFinishTween.SetOnFinished(OnMisionFinish);
		animation.PlayQueued("missionFinishFade",QueueMode.CompleteOthers);
		yield return new WaitForSeconds(1.0f);
		missionFinish.SetActive(false);
		GenericHelper.FindChildByName(gameObject, "MissionFinish").SetActive(false);
		missionFinish.transform.position = missionFinishVector;
		missionFinish.transform.rotation = Quaternion.identity;
		missionFinish.transform.localScale = Vector3.one;
		gameObject.SetActive(false);
		GameDataMng.BattleInfo.ClearMission();
	}
	public void OnMisionFinish()
	{
		m_missionFinish.SetActive(false);
		m_missionFinishTween.enabled = false;
		// Hides the finish object, then rewinds the tween with a fixed one-second duration and
		// plays it forward.
		m_missionFinishTween.duration = 1f;
		m_missionFinishTween.ResetToBeginning();
		m_missionFinishTween.PlayForward();
	}
}
