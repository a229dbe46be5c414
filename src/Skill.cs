/*
 * A drop that sends its DropData to the collector as "OnSkill", then destroys itself.
 */
using UnityEngine;

[AddComponentMenu("Drop/Skill")]
public class Skill : Drop
{

	// Use this for initialization
	void Start () {
        InitDrop();
	}

    protected override void CustomCollect(GameObject go)
    {
        go.SendMessage("OnSkill", dropData, SendMessageOptions.DontRequireReceiver);
        m_collectBox.SetActive(false);
        Destroy(gameObject);
    }
}
