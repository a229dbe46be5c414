/*
 * A drop that notifies the collector through "OnMission" and counts "Mail" toward missions.
 */
using UnityEngine;

[AddComponentMenu("Drop/Mail")]
public class Mail : Drop
{

    // Use this for initialization
    void Start()
    {
        InitDrop();
    }

    protected override void CustomInactive(Vector3 toward_drop)
    {
        // Replaces the boss gate with a mission gate: the mail appears only while BattleInfo
        // reports no active mission, and the distance and running checks are the same as in the
        // base.
        if (!GameDataMng.BattleInfo.HasMission() && toward_drop.magnitude < dropData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running)
        {
            m_collectBox.SetActive(true);

            if (m_model != null)
            {
                m_model.SetActive(true);

            }
            d_state = DropState.Idle;
        }
    }

    protected override void CustomCollect(GameObject go)
    {
        // DontRequireReceiver means that a collector without an OnMission handler is silently
        // skipped.
        go.SendMessage("OnMission", this, SendMessageOptions.DontRequireReceiver);
        MissionManager.Share.Count("Mail");
        m_collectBox.SetActive(false);
        Destroy(gameObject);
    }
}
