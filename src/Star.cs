/*
 * A drop that adds its buff to the score, increments the star count and reports a star reward.
 */
using UnityEngine;

[AddComponentMenu("Drop/Star")]
public class Star : Drop
{
    // Use this for initialization
    void Start()
    {
        InitDrop();
    }

    protected override void CustomCollect(GameObject go)
    {
        GameScore.score += (int)dropData.buff;
        GameScore.stars++;
        GSModuleScore.instance.OnSetRewardNumberStar(dropData);
        Destroy(gameObject);
    }
}
