/*
 * Tracks progress through the first-battle tutorial steps. InitGuideDatum builds a local table of
 * step definitions (stGuide) giving each step's parent, prerequisite and maximum count. Progress
 * records (Guide) live in the user's guide info list, or in a private list when mDebug is true.
 * CheckGuide decides whether a step may start and records that start. FinishGuide marks a step
 * done, saves it and, for a step flagged as an end, finishes its parent as well. Share creates the
 * manager lazily and sets the first-login flag from whether any guide records exist; Reset drops
 * the instance so the next access rebuilds it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Local definition of one tutorial step. parentId groups steps, sucessIds lists steps that must
/// have succeeded first, max caps how often the step may run, and end equal to 1 makes finishing
/// the step also finish its parent.
/// </summary>
public class stGuide
{
    public int id;
    public int parentId;
    public int end;
    public List<int> sucessIds;
    public int max;
    //客户端
    public int start;
    public int success;
    public int num;
}
public class GuideManager
{
    public enum GuideType
    {
        Null,
        //新手指导流程
        GuideFirstBattle,
        FirstBattlePrepareFight,
        FirstBattleBuyItems,
        FirstBattleStartFight,
        FirstBattleControlMove,
        FirstBattleFight,
        FirstBattleAmmo,
        End_firstbattle,
        end_guide,
    }

    /// <summary>
    /// Scanned in insertion order by OnCheckGuideFinish, so earlier steps are finished before later
    /// ones.
    /// </summary>
    List<int> checkFinishIds = new List<int>();

    bool firstlogin = true;

    /// <summary>
    /// When true, guide records are read from and added to mDebugGuide, and no updates are sent to
    /// the user info.
    /// </summary>
    bool mDebug;
    List<Guide> mDebugGuide = new List<Guide>();
    List<stGuide> mGuideData = new List<stGuide>();
    int mCurType;
    bool mIsGuiding;

    private GuideManager()
    {
        mIsGuiding = false;
    }
    protected static GuideManager mShare = null;
    public static GuideManager Share
    {
        get
        {
            if (mShare == null)
            {
                mShare = new GuideManager();
                // A user with no guide records at all is treated as logging in for the first time.
                if (GameDataMng.UserInfo.GetGuideInfo().Count > 0)
                {
                    mShare.firstlogin = false;
                }
                else {
                    mShare.firstlogin = true;
                }

                mShare.InitGuideDatum();
            }
            return mShare;
        }
    }
    /// <summary>
    /// Passing GuideType.Null (value 0) as the prerequisite leaves sucessIds empty, meaning the
    /// step has no prerequisite.
    /// </summary>
    void AddGuideData(GuideType id, GuideType parentid, GuideType sucessid, int max, int end)
    {
        stGuide p = new stGuide();
        p.id = (int)id;
        p.parentId = (int)parentid;
        p.sucessIds = new List<int>();
        if ((int)sucessid > 0)
        {
            p.sucessIds.Add((int)sucessid);
        }
        p.max = max;
        p.end = end;

        mGuideData.Add(p);
    }
    void InitGuideDatum()
    {
        // GuideFirstBattle is the root and the others are its children. ControlMove and Fight both
        // require StartFight, and only FirstBattleAmmo has end set, so finishing it also finishes
        // the root.
        AddGuideData(GuideType.GuideFirstBattle, GuideType.Null, GuideType.Null, 1, 0);
        AddGuideData(GuideType.FirstBattlePrepareFight, GuideType.GuideFirstBattle, GuideType.Null, 1, 0);
        AddGuideData(GuideType.FirstBattleBuyItems, GuideType.GuideFirstBattle, GuideType.FirstBattlePrepareFight, 1, 0);
        AddGuideData(GuideType.FirstBattleStartFight, GuideType.GuideFirstBattle, GuideType.FirstBattleBuyItems, 1, 0);
        AddGuideData(GuideType.FirstBattleControlMove, GuideType.GuideFirstBattle, GuideType.FirstBattleStartFight, 1, 0);
        AddGuideData(GuideType.FirstBattleFight, GuideType.GuideFirstBattle, GuideType.FirstBattleStartFight, 1, 0);
        AddGuideData(GuideType.FirstBattleAmmo, GuideType.GuideFirstBattle, GuideType.FirstBattleFight, 1, 1);
        // These are the ids OnCheckGuideFinish scans, the steps FirstBattlePrepareFight through
        // FirstBattleAmmo.
        checkFinishIds.Add((int)GuideType.FirstBattlePrepareFight);
        checkFinishIds.Add((int)GuideType.FirstBattleBuyItems);
        checkFinishIds.Add((int)GuideType.FirstBattleStartFight);
        checkFinishIds.Add((int)GuideType.FirstBattleControlMove);
        checkFinishIds.Add((int)GuideType.FirstBattleFight);
        checkFinishIds.Add((int)GuideType.FirstBattleAmmo);

    }

    /// <summary>
    /// Finishes at most one step per call: the first listed step that has started but not
    /// succeeded. It does nothing if no step is in that state.
    /// </summary>
    public void OnCheckGuideFinish()
    {
        foreach (int item in checkFinishIds)
        {
            Guide g = GetServerGuide(item);
            if (g != null && g.start == 1 && g.success == 0)
            {
                FinishGuide(item);
                return;
            }
        }
    }

    public int CurType
    {
        get { return mCurType; }
        set { mCurType = value; }
    }
    public Boolean IsGuiding
    {
        get { return mIsGuiding; }
        set { mIsGuiding = value; }
    }

    public Boolean isfirstlogin
    {
        get { return this.firstlogin; }
    }

    public void setfirstlogin(Boolean first)
    {
        this.firstlogin = first;
    }
    stGuide GetLocalGuide(int id)
    {
        stGuide guide = null;
        foreach (stGuide item in mGuideData)
        {
            if (item.id == id)
            {
                guide = item;
                break;
            }
        }
        return guide;
    }
    /// <summary>
    /// Returns the first record with the id, or null if the step has never been started.
    /// </summary>
    Guide GetServerGuide(int id)
    {
        List<Guide> guides = null;
        if (mDebug)
        {
            guides = mDebugGuide;
        }
        else
        {
            guides = GameDataMng.UserInfo.GetGuideInfo();
        }
        Guide guide = null;
        foreach (Guide item in guides)
        {
            if (item.id == id)
            {
                guide = item;
                break;
            }
        }
        return guide;
    }
    void AddServerGuide(Guide result)
    {
        List<Guide> guides = null;
        if (mDebug)
        {
            guides = mDebugGuide;
        }
        else
        {
            guides = GameDataMng.UserInfo.GetGuideInfo();
        }
        guides.Add(result);
    }
    /// <summary>
    /// Ids missing from the local table are ignored. num is set to 1 rather than incremented, so
    /// with every step's max at 1, success becomes 1. Finishing also clears IsGuiding and sends a
    /// copy of the record to the user info.
    /// </summary>
    void FinishGuide(int id)
    {
        stGuide localguide = GetLocalGuide(id);
        if (localguide == null)
        {
            return;
        }
        Guide guide = GetServerGuide(id);
        if (guide == null)
        {
            guide = new Guide();
            AddServerGuide(guide);
        }
        guide.id = id;
        guide.num = 1;
        guide.start = 1;
        if (guide.num >= localguide.max)
        {
            guide.success = 1;
        }
        else
        {
            guide.success = 0;
        }
        mIsGuiding = false;
        if (!mDebug)
        {
            GameDataMng.UserInfo.UpdateGuideInfo(new Guide() { id = localguide.id, start = guide.start, success = guide.success, num = guide.num });
        }

        if (localguide.end == 1)
        {
            // The recursion stops at the parent unless it too has end set. FirstBattleAmmo leads
            // to GuideFirstBattle (1), whose end is 0. Parent 0 means there is no parent.
            int toCheck = localguide.parentId;
            if (toCheck > 0)
            {
                FinishGuide(toCheck);
            }
        }
    }
    /// <summary>
    /// Get adds the component if it is missing, so t is never null here. A newly added component
    /// has id 0, which FinishGuide ignores. The on-screen guide is torn down either way.
    /// </summary>
    public void OnClick(GameObject go)
    {
        GuideClickEvent t = GuideClickEvent.Get(go);
        if (t != null)
        {
            int id = t.id;
            FinishGuide(id);
            PlayerGuideMain.share.DestroyNewPlayerGuide();
        }
    }
    /// <summary>
    /// True only when a record exists for the step and its success is above 0. A started but
    /// unfinished step counts as not clicked.
    /// </summary>
    public Boolean IsClicked(GuideType guideid)
    {
        int id = (int)guideid;
        List<Guide> guides = null;
        if (mDebug)
        {
            guides = mDebugGuide;
        }
        else
        {
            guides = GameDataMng.UserInfo.GetGuideInfo();
        }
        Guide guide = null;
        foreach (Guide item in guides)
        {
            if (item.id == id)
            {
                guide = item;
                break;
            }
        }
        if (guide != null && guide.success > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns false for a step missing from the local table, one that already succeeded, one whose
    /// prerequisite is absent or unsucceeded, or one whose count has reached max. Otherwise it
    /// ensures a start record exists and returns true.
    /// </summary>
    public Boolean CheckGuide(GuideType guideid)
    {
        int id = (int)guideid;
        List<Guide> guides = null;
        if (mDebug)
        {
            guides = mDebugGuide;
        }
        else
        {
            guides = GameDataMng.UserInfo.GetGuideInfo();
        }
        stGuide localguide = GetLocalGuide(id);
        if (localguide == null)
        {
            return false;
        }

        Guide guide = null;
        foreach (Guide item in guides)
        {
            if (item.id == id)
            {
                guide = item;
                break;
            }
        }
        if (guide != null && guide.success > 0)
        {
            return false;
        }
        // exist starts at 1 and takes each prerequisite's success value. A missing prerequisite
        // forces 0. For example, BuyItems needs PrepareFight: if PrepareFight's record has success
        // 0, the check fails. Steps without prerequisites keep 1.
        int exist = 1;
        foreach (int item in localguide.sucessIds)
        {
            Boolean exit = false;
            foreach (Guide g in guides)
            {
                if (g.id == item)
                {
                    exit = true;
                    exist = g.success;
                    break;
                }
            }
            if (exist == 0)
            {
                break;
            }
            if (exit == false)
            {
                exist = 0;
                break;
            }
        }
        if (exist == 0)
        {
            return false;
        }

        if (localguide.max > 0 && guide != null && guide.num >= localguide.max)
        {
            return false;
        }
        // A record with start 1, success 0 and num 0 is exactly what this method creates, so
        // re-entering a started step does not resend it. A new record is added to the local list
        // and also sent through AddGuideInfo.
        Boolean needsave = true;
        if (guide != null)
        {
            if (guide.start == 1 && guide.success == 0 && guide.num == 0)
            {
                needsave = false;
            }
        }
        else
        {
            guide = new Guide() { id = localguide.id, start = 1 };
            guides.Add(guide);
        }
        if (!mDebug)
        {
            if (needsave)
            {
                GameDataMng.UserInfo.AddGuideInfo(new Guide() { id = localguide.id, start = 1 });
            }
        }

        return true;
    }

    /// <summary>
    /// mGuideData.Count - 1 is the number of steps excluding the root (6 with the current table),
    /// compared against the user's recorded progress.
    /// </summary>
    public Boolean CheckFinish()
    {
        return (GameDataMng.UserInfo.CheckGuideFinish() && mGuideData.Count - 1 == (GameDataMng.UserInfo.GetGuideProcess()));

    }

    public Boolean CheckSuccess(GuideType guideId)
    {
        return GameDataMng.UserInfo.CheckGuideSuccess((int)guideId);
    }

    /// <summary>
    /// Clearing the shared instance makes the next Share access rebuild the step table and reread
    /// the first-login state. GC.Collect forces a full collection.
    /// </summary>
    public void Reset()
    {
        GuideManager.mShare = null;

        GC.Collect();
    }
}

/// <summary>
/// Carries the guide step id on a clickable object so that GuideManager.OnClick can tell which step
/// was tapped.
/// </summary>
public class GuideClickEvent : MonoBehaviour
{
    public int id;
    public static GuideClickEvent Get(GameObject go)
    {
        GuideClickEvent t = go.GetComponent<GuideClickEvent>();
        if (t == null)
        {
            t = go.AddComponent<GuideClickEvent>();
        }
        return t;
    }
}
