/*
 * A bomb that Fire arms and that then falls at 30 units per second. Each frame it casts a ray down
 * to find ground. On a hit, it spawns a SpawnerExplodeEnemy at the hit point with its damage and
 * kills itself. Otherwise it is removed after 5 s.
 */
using UnityEngine;

[AddComponentMenu("General/Spawner Pinpoint Bomb")]
public class SpawnerPinpointBomb : MonoBehaviour
{
    public GameObject explosionPrefab;
    public LayerMask groundLayer;

    float d_spawnTime;
    float d_damage;

    Transform _transform;

    float d_speed = -30.0f;

    float d_lifeTime = 5;

    void Update()
    {
        float dist = d_speed * Time.deltaTime;

        _transform.Translate(0, dist, 0);

        RaycastHit hit;

        // The ray starts 5 above the bomb and is 5 long, so it finds ground the bomb passed this
        // frame. At 30 units per second, frames up to about 0.16 s are covered.
        if (Physics.Raycast(_transform.position + Vector3.up * 5, Vector3.down, out hit, 5, groundLayer.value))
        {
            GameObject explo = Spawner.Spawn(explosionPrefab, hit.point, Quaternion.identity);
            SpawnerExplodeEnemy s = explo.GetComponent<SpawnerExplodeEnemy>();
            s.Explode(d_damage);

            Spawner.Kill(gameObject);
        }

        if (Time.time > d_spawnTime + d_lifeTime)
        {
            Spawner.Kill(gameObject);
        }

    }

    /// <summary>
    /// Must be called before Update runs, since it sets _transform.
    /// </summary>
    public void Fire(float damage)
    {
        _transform = transform;
        d_spawnTime = Time.time;
        d_damage = damage;
    }
}
