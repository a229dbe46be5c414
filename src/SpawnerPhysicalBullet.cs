/*
 * A bullet that falls under gravity. OnEnable resets its timer and vertical speed. Each Update
 * moves it, then checks a sphere of d_radius against hitLayers and damages the Health on the
 * parent of each overlapping collider. A normal bullet then spawns an explosion and is killed. A
 * kindled bullet passes through and deals fire damage, skipping a repeat on the body it last hit.
 * Either kind dies after range / speed seconds.
 */
using UnityEngine;

[AddComponentMenu("General/Spawner Physical Bullet")]
public class SpawnerPhysicalBullet : MonoBehaviour
{
    public GameObject explosionPrefab;
    public LayerMask hitLayers;

    float d_damage;
    float d_radius;
    float d_speed;
    float d_gravity;
    float d_lifeTime;
    float d_spawnTime;

    public bool isKindled;

    float d_verticalSpeed;

    Transform _transform;

    Health LastBodyHealth;

    void OnEnable()
    {
        _transform = transform;

        d_spawnTime = Time.time;
        d_verticalSpeed = 0.0f;
    }
    void Update()
    {
        // The vertical speed starts at 0 and grows downward. With gravity 9.8, it reaches -9.8
        // after 1 s.
        d_verticalSpeed -= Time.deltaTime * d_gravity;
        _transform.Translate(0, d_verticalSpeed * Time.deltaTime, d_speed * Time.deltaTime);

        Collider[] cols = Physics.OverlapSphere(_transform.position, d_radius, hitLayers.value);

        bool exploded = false;

        foreach (var v in cols)
        {
            // Health is read from the collider's parent transform.
            Health health = v.transform.parent.GetComponent<Health>();
            if (health)
            {
                if (!isKindled)
                {
                    health.OnDamage(d_damage, false);
                }
                else
                {
                    // Only the most recent body is remembered, so a path through A, then B, then A
                    // damages A twice.
                    if (health != LastBodyHealth)
                    {
                        health.OnDamage(d_damage, true);
                        LastBodyHealth = health;
                    }
                }
            }
            // Any overlap counts, even one with no Health.
            exploded = true;
        }
        // Kindled bullets never explode here, so only the lifetime ends them.
        if ( exploded && !isKindled ) {
            Spawner.Spawn( explosionPrefab, transform.position, transform.rotation );
            Spawner.Kill( gameObject );
        }

        if (Time.time > d_spawnTime + d_lifeTime)
        {
            Spawner.Kill(gameObject);
        }
    }

    public void OnDisable()
    {
        // Cleared so a pooled bullet can hit the same body again on its next flight.
        LastBodyHealth = null;
    }

    public void Config(WeaponInfo wd)
    {
        d_lifeTime = wd.GetBaseData().range / wd.GetBaseData().speed;
        d_speed = wd.GetBaseData().speed;
        d_gravity = wd.GetBaseData().gravity;
        d_radius = wd.GetBaseData().radius;
        d_damage = wd.GetDamage();
    }
}
