/*
 * A drop that sends itself to the collector as "OnGetWeapon", then destroys itself.
 */
using UnityEngine;

[AddComponentMenu("Drop/WeaponItem")]
public class WeaponItem : Drop
{
    // Use this for initialization
    void Start()
    {
        InitDrop();
    }

    protected override void CustomCollect(GameObject go)
    {
        // send up-level message
        go.SendMessage("OnGetWeapon", this, SendMessageOptions.DontRequireReceiver);
        // Closing the collect box before Destroy prevents another trigger during the rest of this
        // frame.
        m_collectBox.SetActive(false);
        Destroy(gameObject);
    }
}
