/*
 * A projectile that Config sets up from WeaponData. It flies forward at a constant speed while a
 * vertical speed decays by gravity, which traces an arc. Touching a Player or Map collider spawns
 * an explosion carrying its damage and returns the missile to Spawner. Otherwise it dies after
 * range / speed seconds. OnDisable shows Model and FX again and clears the explosion flag, so a
 * reused missile starts whole.
 */
using UnityEngine;

public class SpawnerMissile : MonoBehaviour
{
    public GameObject explosionEffect;
    float d_damage;
    float d_speed;
    float d_speedY;
    float d_gravity;
    float d_lifeTime;
    float d_spawnTime;

    bool d_isExplosion;

    Transform _transform;

    void Update()
    {
        if (Time.time > d_spawnTime + d_lifeTime)
        {
            Spawner.Kill(gameObject);
        }
        else
        {
            if (d_isExplosion)
                return;

            // A simple per-frame integration. With speedY 10, gravity 20 and a 0.02 s frame, the
            // missile rises 0.2 and speedY becomes 9.6.
            float dist = d_speed * Time.deltaTime;
            float distVy = d_speedY * Time.deltaTime;
            d_speedY -= d_gravity * Time.deltaTime;

            // Moves in local space, so forward is the direction the missile faces.
            _transform.Translate(0, distVy, dist);
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (explosionEffect != null)
            {
                GameObject go = Spawner.Spawn(explosionEffect, _transform.position, _transform.rotation);
                SpawnerExplode s = go.GetComponent<SpawnerExplode>();
                s.Explode(d_damage, 10);
            }

            Spawner.Kill(gameObject);
        }
        if (other.tag == "Map")
        {
            if (explosionEffect != null)
            {
                GameObject go = Spawner.Spawn(explosionEffect, _transform.position, _transform.rotation);
                SpawnerExplode s = go.GetComponent<SpawnerExplode>();
                s.Explode(d_damage, 10);
            }
            // A map hit hides the visuals before the missile is returned to the pool.
            d_isExplosion = true;
            GameObject model = GenericHelper.FindChildByName(gameObject, "Model", true);

            model.SetActive(false);

            GameObject fx = GenericHelper.FindChildByName(gameObject, "FX", true);

            fx.SetActive(false);

            

            Spawner.Kill(gameObject);
        }
    }

    void OnDisable()
    {
        GameObject model = GenericHelper.FindChildByName(gameObject, "Model", true);
        if(model!=null)
            model.SetActive(true);

        GameObject fx = GenericHelper.FindChildByName(gameObject, "FX", true);
        if (fx != null)
            fx.SetActive(true);

        d_isExplosion = false;
    }

    public void Config(WeaponData wd)
    {
        _transform = transform;

        // With range 100 and speed 50, the lifetime is 2 s. A speed of 0 gives an infinite
        // lifetime, or NaN when range is also 0.
        d_lifeTime = wd.range / wd.speed;
        d_speed = wd.speed;
        d_speedY = wd.speedY;
        d_gravity = wd.gravity;
        d_damage = wd.damage;

        // Config has to run on each spawn, because it sets both the start time and _transform,
        // which Update uses.
        d_spawnTime = Time.time;
    }
}
