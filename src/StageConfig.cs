/*
 * Builds one stage from consecutive rows of a shared list: a header row with id, map location,
 * time limit and four reward strings, then every directly following row whose first cell contains
 * "Map". Each of those rows adds a map path keyed 1, 2, 3 and so on. The caller's start index ends
 * on the first row past the block, so the next stage can be read from there. Reward strings of the
 * form id:amount|id:amount are parsed into id-to-amount dictionaries.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using ProtoBuf;

public class StageConfig
{
	public int stageId;                         //关卡ID
	public int stageMax;                        //关卡数量
	public string mapLocation;
	public int limitedTime;						//关卡时间
	public Dictionary<int, string> mapSolution; //关卡地图方案
	public Dictionary<int, int> firstReward;    //第一次通关奖励
	public Dictionary<int, int> starOneReward;  //一星奖励
	public Dictionary<int, int> starTwoReward;  //二星奖励
	public Dictionary<int, int> starThreeReward; //三星奖励

	public StageConfig(List<DataConfig> gcList, ref int start)
	{
		DataConfig gc = gcList[start++];
		int index = 0;
		stageId = int.Parse(gc.data[index++]);
		mapLocation = gc.data[index++];
		limitedTime = int.Parse(gc.data[index++]);
		string strFirstReward = gc.data[index++];
		string strStarOneReward = gc.data[index++];
		string strStarTwoReward = gc.data[index++];
		string strStarThreeReward = gc.data[index++];

		mapSolution = new Dictionary<int, string>();
		int mapIndex = 1;
		// The Contains test is case-sensitive; the loop stops at the end of the list or at the
		// first row without "Map".
		while (start < gcList.Count && gcList[start].data[0].Contains("Map"))
		{
			DataConfig gcMap = gcList[start++];
			string mapSolutionPath = gcMap.data[0];
			mapSolution.Add(mapIndex++, mapSolutionPath);
		}
		// Zero when no map rows follow the header.
		stageMax = mapSolution.Count;
		AnalyseFormula(out firstReward, strFirstReward);
		AnalyseFormula(out starOneReward, strStarOneReward);
		AnalyseFormula(out starTwoReward, strStarTwoReward);
		AnalyseFormula(out starThreeReward, strStarThreeReward);
	}

	/// <summary>
	/// Characters other than ':' and '|' build up a number; ':' closes an id and '|' closes an
	/// amount. Example: "101:5|102:3" gives {101: 5, 102: 3}, and the last amount is taken after
	/// the loop because the string has no trailing '|'. An empty string gives an empty dictionary.
	/// </summary>
	private void AnalyseFormula(out Dictionary<int, int> rewardDictionary, string reward)
	{
		List<int> idArry = new List<int>();
		List<int> amountArry = new List<int>();
		rewardDictionary = new Dictionary<int, int>();
		System.Text.StringBuilder intString = null;
		string currentString;
		bool isAmount = false;

		foreach (var c in reward)
		{
			if (c == ':')
			{
				if (intString != null)
				{
					idArry.Add(int.Parse(intString.ToString()));
					intString = null;
				}

				isAmount = true;
			}
			else if (c == '|')
			{
				if (intString != null)
				{
					currentString = intString.ToString();
					if (isAmount)
					{
						isAmount = false;
						amountArry.Add(int.Parse(currentString));
						intString = null;
					}
				}
			}
			else
			{
				if (null == intString)
				{
					intString = new System.Text.StringBuilder();
				}

				intString.Append(c);
			}
		}

		if (null != intString)
		{
			currentString = intString.ToString();
			if (isAmount)
			{
				amountArry.Add(int.Parse(currentString));
			}
		}

		// Ids and amounts pair up by position; a repeated id makes Add throw.
		for (int i = 0; i < idArry.Count; ++i)
		{
			rewardDictionary.Add(idArry[i], amountArry[i]);
		}
	}

	public override string ToString()
	{
		// Concatenating onto null treats it as empty; the output leaves out stageId and stageMax.
		string result = null;
		result += mapLocation + " ,";
		result += limitedTime + " ,";
		foreach (KeyValuePair<int, int> pair in firstReward)
		{
			result += pair.Key + " : " + pair.Value + " ,";
		}
		foreach (KeyValuePair<int, int> pair in starOneReward)
		{
			result += pair.Key + " : " + pair.Value + " ,";
		}
		foreach (KeyValuePair<int, int> pair in starTwoReward)
		{
			result += pair.Key + " : " + pair.Value + " ,";
		}
		foreach (KeyValuePair<int, int> pair in starThreeReward)
		{
			result += pair.Key + " : " + pair.Value + " ,";
		}
		foreach (KeyValuePair<int, string> pair in mapSolution)
		{
			result += pair.Key + " : " + pair.Value + " ,";
		}
		return result;
	}
}
