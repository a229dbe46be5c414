/*
 * A drop that, on collection, calls the collector's OnCure with dropData.buff as the first
 * argument and zero as the second.
 */
using UnityEngine;

[AddComponentMenu("Drop/Hp Ration")]
public class HpRation : Drop
{
    // Use this for initialization
    void Start()
    {
        InitDrop();
    }

    protected override void CustomCollect(GameObject go)
    {
        PlayerShoot ps = go.GetComponent<PlayerShoot>();
        if (ps != null)
        {
            ps.OnCure(dropData.buff, 0);
        }
        Destroy(gameObject);
    }
}
