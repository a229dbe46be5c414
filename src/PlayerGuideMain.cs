/*
 * Shows one tutorial step at a time on screen. InitData asks GuideManager.CheckGuide whether the
 * step may start, which also records its start. If it may, InitData creates a holder object with a
 * PlayerGuide component and lays out that step's prompt, marking GuideManager as guiding.
 * DestroyNewPlayerGuide finishes any pending started step through GuideManager, tears down the
 * prompt and holder, clears the shared instance and destroys this object.
 */
using UnityEngine;
using System;

/// <summary>
/// 功能：新手指引的控制管理器
/// </summary>
public class PlayerGuideMain : MonoBehaviour {

    private PlayerGuide guide;
    protected GameObject newPlayerGuideObj = null;
    private Transform mParent;
    private Transform mEventTF;
    private Action mDestoryAction;
    protected static PlayerGuideMain mShare = null;

    public PlayerGuide getGuide
    {
        get
        {
            return guide;
        }
    }

    /// <summary>
    /// DestroyNewPlayerGuide clears mShare, so the next access after a teardown builds a fresh
    /// object.
    /// </summary>
    public static PlayerGuideMain share{
        get{
            if (mShare == null) {
                GameObject go = new GameObject ();
                mShare = go.AddComponent<PlayerGuideMain> ();
                go.name = "UserGuide";
            }
            return mShare;
        }
    }
    void Awake(){
        mShare = this;
    }

    /// <summary>
    /// 新手指导
    /// </summary>
    /// <param name="parent">相关父控件 一般作为object的父控件</param>
    /// <param name="eventTF">需要加速点击响应的目标(点击objectFinger 之后的 响应位置)</param>
    /// <param name="type">指导类型</param>
    /// <param name="callback">回调方法（当前步骤结束之后的回调）</param>
    /// <param name="destroySelf">是否当前步骤结束后销毁自身</param>
    /// <returns>是否满足新手指导条件</returns>
    public bool InitData(Transform parent,Transform eventTF ,GuideManager.GuideType type , System.Action callback = null , bool destroySelf = false){
        mParent = parent;
        mEventTF = eventTF;
        //判断新手引导是否满足 “类型”条件
        if (GuideManager.Share.CheckGuide(type)) {
            //调取新手引导预设
            if (newPlayerGuideObj == null){
                createPlayerGuidePre();
            }
            //设置新手引导
            if(newPlayerGuideObj != null){
                // The wrapper runs the caller's callback, then tears down the guide when
                // destroySelf is set. Only the FirstBattleAmmo case passes it on to
                // GuidePlayerStep.
                SetNewPlayerData(type,()=>{
                    if(callback != null){
                        callback();
                    }
                    if(destroySelf){
                        DestroyNewPlayerGuide();
                    }
                });
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// 新手指导的数据设置
    /// </summary>
    /// <param name="type">新手指导类型</param>
    private void SetNewPlayerData(GuideManager.GuideType type , Action callback = null){
        // Every laid-out step uses the same positions and scales and differs only in its prompt
        // text. end_guide and any other type leave isInit false, so IsGuiding stays unchanged.
        guide.id = (int)type;
        bool isInit = true;

        switch (type){
            case GuideManager.GuideType.FirstBattlePrepareFight: 
                guide.GuidePlayerStep(newPlayerGuideObj, "点击这里\n准备战斗", mParent, mEventTF,new Vector3(0, 100, 0), new Vector3(0,0,0), new Vector3(-300, 240, 0),
                                      new Vector3(1,1,0), new Vector3(0, 0, 0), new Vector3(2.5f, 2.5f, 0));
                break;
            case GuideManager.GuideType.FirstBattleBuyItems: 
                guide.GuidePlayerStep(newPlayerGuideObj, "点击这里\n购买道具",mParent, mEventTF,new Vector3(0, 100, 0), new Vector3(0,0,0), new Vector3(-300, 240, 0),
                                      new Vector3(1,1,0), new Vector3(0, 0, 0), new Vector3(2.5f, 2.5f, 0));
                break;
            case GuideManager.GuideType.FirstBattleStartFight: 
                guide.GuidePlayerStep(newPlayerGuideObj, "点击这里\n开始战斗", mParent , mEventTF,new Vector3(0, 100, 0), new Vector3(0,0,0), new Vector3(-300, 240, 0),
                                      new Vector3(1,1,0), new Vector3(0, 0, 0), new Vector3(2.5f, 2.5f, 0));
                break;
            case GuideManager.GuideType.FirstBattleControlMove: 
                guide.GuidePlayerStep(newPlayerGuideObj, "按住这里\n控制人物移动和准星", mParent,mEventTF, new Vector3(0, 100, 0), new Vector3(0,0,0), new Vector3(-300, 240, 0),
                                      new Vector3(1,1,0), new Vector3(0, 0, 0), new Vector3(2.5f, 2.5f, 0));
                break;
            case GuideManager.GuideType.FirstBattleFight: 
                guide.GuidePlayerStep(newPlayerGuideObj, "按住这里\n开始射击", mParent, mEventTF,new Vector3(0, 100, 0), new Vector3(0,0,0), new Vector3(-300, 240, 0),
                                      new Vector3(1,1,0), new Vector3(0, 0, 0), new Vector3(2.5f, 2.5f, 0));
                break;
            case GuideManager.GuideType.FirstBattleAmmo: 
                guide.GuidePlayerStep(newPlayerGuideObj, "当弹夹打光时\n松开射击键即可恢复弹量", mParent, mEventTF,new Vector3(0, 100, 0), new Vector3(0,0,0), new Vector3(-300, 240, 0),
                                      new Vector3(1,1,0), new Vector3(0, 0, 0), new Vector3(2.5f, 2.5f, 0),false,0f,1,callback);
                break;
            case GuideManager.GuideType.end_guide:
                isInit = false;
                break;
            default:
                isInit = false;
                break;
        }
        if (isInit) {
            GuideManager.Share.IsGuiding = true;
        }
    }

    private void createPlayerGuidePre(){
        newPlayerGuideObj = new GameObject("PlayerGuideMain");
        guide = newPlayerGuideObj.AddComponent<PlayerGuide>();
    }

    /// <summary>
    /// OnCheckGuideFinish runs before OnLeave so that a started step is recorded as finished before
    /// the prompt goes away. GuideManager.OnClick also calls this after finishing the tapped step.
    /// </summary>
    public void DestroyNewPlayerGuide() {
        if(mDestoryAction != null)
        {
            mDestoryAction();
        }
        if (guide != null) {
            GuideManager.Share.OnCheckGuideFinish();
            guide.OnLeave();
        }
        if(mShare != null)
        {
            mShare = null;
        }
        if (null != newPlayerGuideObj) {
            GameObject.Destroy (newPlayerGuideObj);
        }
        // Removes this manager's own object as well, so a later step needs a new one through
        // share.
        GameObject.Destroy(gameObject);
    }
    /// <summary>
    /// 销毁新手引导预设
    /// </summary>
    public void OnLeave(){
        DestroyNewPlayerGuide();
    }

}
