/*
 * Like SpawnerExplode, but without audio. Explode arms the trigger, and each rigidbody entering
 * within damageTime takes non-fire damage through its Health. After lifeTime the object goes back
 * to Spawner.
 */
using UnityEngine;

[AddComponentMenu("General/Spawner Explode Enemy")]
public class SpawnerExplodeEnemy : MonoBehaviour
{
    public BoxCollider damageCollider;

    public float damageTime = 0.5f;
    public float lifeTime = 2;

    float d_spawnTime;
    float d_damage;
    void Update()
    {
        if (Time.time > d_spawnTime + lifeTime)
        {
            Spawner.Kill(gameObject);
        }
        else if (Time.time > d_spawnTime + damageTime)
        {
            damageCollider.gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Colliders without a rigidbody are ignored, and Health is looked up on the rigidbody's
        // object, not on the collider.
        if (other.attachedRigidbody)
        {
            Health health = other.attachedRigidbody.GetComponent<Health>();
            if (health)
            {
                // This goes through Health's killTYpe scaling like any other non-fire hit.
                health.OnDamage(d_damage, false);
            }
        }

    }

    public void Explode(float damage)
    {
        d_damage = damage;
        damageCollider.gameObject.SetActive(true);

        d_spawnTime = Time.time;
    }
}
