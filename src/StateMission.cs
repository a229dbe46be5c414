/*
 * Builds the daily mission list the first time the state is entered, wiring the return button and
 * cloning the template row once per mission; later entries only reactivate the object. Reset
 * clears the guard and destroys the rows, so the next entry rebuilds the list from current data.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateMission : SceneState
{
    bool m_start = false;
    List<UIMissionItem> missionList = new List<UIMissionItem>();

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
        if (m_start) return;
        m_start = true;
        Init();
        InitMissionList();
    }

    void Init()
    {
        GameObject btnReturn = GenericHelper.FindChildByName(this.gameObject, "Button - Return");
        UIEventListener.Get(btnReturn).onClick = OnButtonReturn;
    }
    
    /// <summary>
    /// 每日任务列表显示
    /// </summary>
    void InitMissionList()
    {
        GameObject gridParent = GenericHelper.FindChildByName(this.gameObject, "Grid");
        GameObject templateMission = GenericHelper.FindChildByName(gridParent, "Template_Item");

        foreach (var item in GameDataMng.UserInfo.userMissions)
        {
            GameObject itemMission = NGUITools.AddChild(gridParent, templateMission);
            itemMission.SetActive(true);
            UIMissionItem missionItem = itemMission.AddComponent<UIMissionItem>();
            missionItem.Init(item.Value);
            missionList.Add(missionItem);
        }

        // Tells the UIGrid to lay out the newly added rows.
        gridParent.GetComponent<UIGrid>().repositionNow = true;
    }

    void OnButtonReturn(GameObject go)
    {
        mStateParent.ToStateLast();
    }

    public void Reset()
    {
        m_start = false;

        foreach (var item in missionList)
        {
            // Skips rows whose objects were already destroyed, since a destroyed Unity object
            // tests as false.
            if (item)
            {
                Object.Destroy(item.gameObject);
            }
        }
        missionList.Clear();
    }
}
