/*
 * A drop that adds its buff to the global score, reports the reward and counts "Emerald" toward
 * missions.
 */
using UnityEngine;

[AddComponentMenu("Drop/Score")]
public class Score : Drop
{
    // Use this for initialization
    void Start()
    {
        InitDrop();
    }

    protected override void CustomCollect(GameObject go)
    {
        GameScore.score += (int)dropData.buff;
        // A buff of exactly 10 uses OnSetRewardNumber; any other value uses the star variant.
        if ((int)dropData.buff == 10)
        {
            GSModuleScore.instance.OnSetRewardNumber(dropData);
        }
        else
        {
            GSModuleScore.instance.OnSetRewardNumberStar(dropData);
        }
        MissionManager.Share.Count("Emerald");
        Destroy(gameObject);
    }
}
