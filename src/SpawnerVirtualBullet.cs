/*
 * A straight bullet with no gravity. Each frame it moves speed × deltaTime along its local z and
 * subtracts that step from dist. It is killed when its lifetime passes or dist drops below 0. The
 * two Config overloads read the same values from WeaponInfo or WeaponData, and entering a Player
 * trigger sends OnDamage.
 */
using UnityEngine;

[AddComponentMenu("General/Spawner Virtual Bullet")]
public class SpawnerVirtualBullet : MonoBehaviour
{
    float d_damage;
    float d_speed;
    float d_lifeTime;
    float d_spawnTime;

    Transform _transform;

    public float dist { get; set; }
	
    void OnEnable()
    {
        _transform = transform;

        d_spawnTime = Time.time;
    }

    void Update()
    {
        float step = d_speed * Time.deltaTime;

        _transform.Translate(0, 0, step);
        // The caller sets dist. With dist 12, speed 50 and 60 fps (a step of about 0.83), dist
        // reaches about -0.5 on frame 15 and the bullet is killed, overshooting by less than one
        // step.
        this.dist -= step;

        if (Time.time > d_spawnTime + d_lifeTime || this.dist < 0)
        {
            Spawner.Kill(gameObject);
        }
    }

    public void Config(WeaponInfo wd)
    {
        d_lifeTime = wd.GetBaseData().range / wd.GetBaseData().speed;
        d_speed = wd.GetBaseData().speed;
        d_damage = wd.GetDamage();
    }

    public void Config(WeaponData wd)
    {
        d_lifeTime = wd.range / wd.speed;
        d_speed = wd.speed;
        d_damage = wd.damage;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Any method named OnDamage on the player object gets d_damage. Objects with no
            // receiver are ignored.
            other.gameObject.SendMessage("OnDamage", d_damage, SendMessageOptions.DontRequireReceiver);
        }
    }
}
