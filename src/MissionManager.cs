/*
 * Holds the mission conditions for the selected stage and counts progress against them. Share
 * creates the instance and calls InitStage, which loads the stage's mission list from game info,
 * indexes it by condition type, and starts a counter at zero with a target value for each
 * condition. Count increments a condition's counter and refreshes the mission panel. isFinish,
 * GetStar and GetMissionTime read the counters and configs to decide completion, the star rating
 * and the time limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MissionManager : ScriptableObject
{
	/// <summary>
	/// All three dictionaries are keyed by condition type, so a stage listing the same condition
	/// type twice makes Add throw.
	/// </summary>
	private Dictionary<string, StageMissionConfig> missionDic = new Dictionary<string, StageMissionConfig>();
	private Dictionary<string, int> missionCondition = new Dictionary<string, int>();
	private Dictionary<string, int> conditionDefault = new Dictionary<string, int>();

	private int stageId = 0;
	static MissionManager mShare = null;
	private List<StageMissionConfig> mission;

	/// <summary>
	/// A stageId of 0 or below falls back to stage 1. Each call reloads the list and rebuilds
	/// missionDic.
	/// </summary>
	public List<StageMissionConfig> GetMission(){
		if(stageId <= 0){
			stageId = 1;
		}

        mission = GameDataMng.GameInfo.StageMissionConfigs[stageId].stageMission;
		missionDic.Clear ();
		foreach (StageMissionConfig stageMissionConfig in mission) {
			missionDic.Add(stageMissionConfig.conditionType,stageMissionConfig);
		}
		
		return mission;
	}
	
	public List<string> GetMissionName() {
		return GetMission().Select(item => item.description).ToList();
	}

	public void SetStage(int id)
	{
		stageId = id;
		GetMission ();
    }

    /// <summary>
    /// Returns 0, meaning no limit, in Infinite mode or when the stage has no "Boss" condition. The
    /// mission list must already be loaded, which Share ensures.
    /// </summary>
    public int GetMissionTime()
    {
        if(GameDataMng.UserInfo.StageMode==StageModeType.Infinite)
        {
            return 0;
        }
        StageMissionConfig target = mission.Find((item) => { return item.conditionType == "Boss"; });
        return target != null ? target.time : 0;
    }
    /// <summary>
    /// Values come out in dictionary enumeration order, one per condition.
    /// </summary>
    public List<int> GetMissionNumber()
    {
        List<int> numbers = new List<int>();
        numbers.Clear();
        foreach (KeyValuePair<string, int> condition in missionCondition)
        {
            numbers.Add(condition.Value);
        }
        return numbers;
    }
    /// <summary>
    /// Conditions the stage does not track are ignored, and the mission panel is refreshed only on
    /// a real increment.
    /// </summary>
    public void Count(string condition){
        if (missionCondition.ContainsKey(condition)) {
			missionCondition[condition]++;
            GSStageMission.Share.UpdateMission();
        }
        
	}
	
	/// <summary>
	/// Returns true as soon as any condition's counter reaches its target, checking required
	/// conditions in the first loop and all of them in the second.
	/// </summary>
	public bool isFinish()
	{
		foreach (KeyValuePair<string, int> condition in missionCondition)
		{
			if (missionDic[condition.Key].isRequirement == true && condition.Value >= conditionDefault[condition.Key])
			{
				return true;
			}
		}

		foreach (KeyValuePair<string, int> condition in missionCondition)
		{
			if (condition.Value >= conditionDefault[condition.Key])
			{
				return true;
			}
		}
        
		return false;
	}

	/// <summary>
	/// With one condition, thresholds rate it upward when isGreater and downward otherwise. For
	/// isGreater with starThree 30, starTwo 20 and starOne 10, a count of 25 gives 2 and a count of
	/// 5 falls through to 0.
	/// </summary>
	public int GetStar()
    {
		if (missionCondition.Count == 1)
        {
            foreach (KeyValuePair<string, int> condition in missionCondition)
            {
                if (missionDic[condition.Key].isGreater == true)
                {
                    if (condition.Value >= missionDic[condition.Key].starThree)
                    {
                        return 3;
                    }
                    else if (condition.Value >= missionDic[condition.Key].starTwo)
                    {
                        return 2;
                    }
                    else if (condition.Value >= missionDic[condition.Key].starOne)
                    {
                        return 1;
                    }
                }
                else
                {
                    if (condition.Value <= missionDic[condition.Key].starThree)
                    {
                        return 3;
                    }
                    else if (condition.Value <= missionDic[condition.Key].starTwo)
                    {
                        return 2;
                    }
                    else if (condition.Value <= missionDic[condition.Key].starOne)
                    {
                        return 1;
                    }
                }
                
            }
        }
        else if (missionCondition.Count == 2)
        {
            // With two conditions, the first non-required condition that meets starThree or
            // starTwo decides 3 or 2; otherwise the result is 1.
            foreach (KeyValuePair<string, int> condition in missionCondition)
            {
                if (missionDic[condition.Key].isRequirement == false)
                {
                    if (missionDic[condition.Key].isGreater == true)
                    {
                        if (condition.Value >= missionDic[condition.Key].starThree)
                        {
                            return 3;
                        }
                        else if (condition.Value >= missionDic[condition.Key].starTwo)
                        {
                            return 2;
                        }
                    }
                    else
                    {
                        if (condition.Value <= missionDic[condition.Key].starThree)
                        {
                            return 3;
                        }
                        else if (condition.Value <= missionDic[condition.Key].starTwo)
                        {
                            return 2;
                        }
                    }
                }
            }
            return 1;
        }
        else if (missionCondition.Count == 3)
        {
            // With three conditions, the result is 3 if every non-required condition meets its
            // conditionDefault, 2 if at least one does, and 1 otherwise.
            bool res = true;
            foreach (KeyValuePair<string, int> condition in missionCondition)
            {
                if (missionDic[condition.Key].isRequirement == false)
                {
                    if (missionDic[condition.Key].isGreater == true)
                    {
                        res &= condition.Value >= missionDic[condition.Key].conditionDefault;
                    }
                    else
                    {
                        res &= condition.Value <= missionDic[condition.Key].conditionDefault;
                    }
                }
            }
            if (res) return 3;
            res = false;
            foreach (KeyValuePair<string, int> condition in missionCondition )
            {
				if (missionDic [condition.Key].isRequirement == false)
				{
					if (missionDic [condition.Key].isGreater == true)
					{
                        res |= condition.Value >= missionDic[condition.Key].conditionDefault;
					}
					else
					{
                        res |= condition.Value <= missionDic[condition.Key].conditionDefault;
					}
				}
			}
            if (res) return 2;
            else return 1;
        }
        // Any other number of conditions gives 0 stars.
        return 0;
    }
    /// <summary>
    /// Reloads the selected stage's missions and zeroes every counter.
    /// </summary>
    public void Revert()
    {
        InitStage();
    }
    
    public static MissionManager Share
    {
        get
        {
            if (mShare == null)
            {
                mShare =  ScriptableObject.CreateInstance<MissionManager>();
                mShare.InitStage();
            }
			return mShare;
		}
	}

    /// <summary>
    /// Calls SetStage through mShare, so Share must have assigned mShare before this runs. The
    /// stage is loaded before the counters are rebuilt from its mission list.
    /// </summary>
    void InitStage()
    {
        mShare.SetStage(GameDataMng.UserInfo.StageIdSelected);
        missionCondition.Clear();
        conditionDefault.Clear();
        foreach (StageMissionConfig stageMission in mission)
        {
            missionCondition.Add(stageMission.conditionType, 0);
            conditionDefault.Add(stageMission.conditionType, stageMission.conditionDefault);
        }
    }
}
