/*
 * Shows a notice panel whose confirm button, wired once on first entry, moves on to the daily
 * reward state and then deactivates this panel.
 */
using UnityEngine;

public class StateNotice : SceneState
{
    public GameObject buttonConfirm;
    private UILabel labelBrief;
    private UILabel labelTop;
    private UILabel labelContent;
    private NoticeConfig noticeInfo;
    private int curIdx;

    bool m_start = false;

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        // Hides the shared common UI while the notice is up.
        UIStateManager.share.ShowCommon(false);

        Start();
    }

    void Start()
    {
        if (m_start) return;
        m_start = true;

        UIEventListener.Get(buttonConfirm).onClick = OnConfirm;
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    void OnConfirm(GameObject go)
    {
        UIStateManager.share.ToDailyReward();
        OnLeave();
    }
}
