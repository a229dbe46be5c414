/*
 * A drop that, on collection, calls the collector's OnCure with zero as the first argument and
 * dropData.buff as the second.
 */
using UnityEngine;

[AddComponentMenu("Drop/Hp Percentage")]
public class HpPercentage : Drop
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
            ps.OnCure(0, dropData.buff);
        }
        // Reports the reward to the score module even when the collector has no PlayerShoot
        // component.
        GSModuleScore.instance.OnSetRewardNumber(dropData);
        Destroy(gameObject);
    }
}
