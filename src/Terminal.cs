/*
 * A finish-line drop whose collect box is live from Start; touching it reports the mission finish
 * and counts "Distance".
 */
using UnityEngine;

[AddComponentMenu("Drop/Terminal")]
public class Terminal : Drop
{
    // Use this for initialization
    void Start()
    {
        InitDrop();
        m_collectBox.SetActive(true);
    }

    /// <summary>
    /// The terminal is not destroyed, so each collect trigger reports the finish again.
    /// </summary>
    protected override void CustomCollect(GameObject go)
    {
        GSPanelMain.instance.OnMissionFinish();
        MissionManager.Share.Count("Distance");
    }
    /// <summary>
    /// Left empty so that the terminal is never pulled by a magnet.
    /// </summary>
    protected override void CustomMagnet(GameObject go)
    {

    }
}
