/*
 * Returns itself to Spawner lifeTime seconds after each enable. The timer resets in OnEnable, so a
 * pooled reuse starts fresh.
 */
using UnityEngine;


[AddComponentMenu("General/Spawner Seed")]
public class SpawnerSeed : MonoBehaviour
{
    public float lifeTime = 0.5f;
    float d_spawnTime;

    void OnEnable()
    {
        d_spawnTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > d_spawnTime + lifeTime)
        {
            Spawner.Kill(gameObject);
        }
    }
}
