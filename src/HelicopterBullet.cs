/*
 * Moves a projectile toward a point while it rides along with the player's z motion. Fire aims it
 * and sets speed, damage and lifetime. Each frame, Update shifts it by the player's z change since
 * the last frame, moves it forward along its facing, and hands it to Spawner.Kill when its time
 * runs out.
 */
using UnityEngine;

public class HelicopterBullet : MonoBehaviour {

    float d_liveTime = 3;
    float d_spawnTime = -10;

    float d_startZ;

    float d_speed;
    float d_damage;

    Transform _transform;

    void Start ()
    {
        _transform = transform;
    }
	
    void Update ()
    {
        if (Time.time > d_spawnTime + d_liveTime)
        {
            Spawner.Kill(this.gameObject);
            return;
        }

        float newStartZ = ShootManager.instance.playerTransform.position.z;
        float offsetZ = newStartZ - d_startZ;
        d_startZ = newStartZ;

        _transform.position = new Vector3(_transform.position.x, _transform.position.y, _transform.position.z + offsetZ);
        _transform.Translate(0, 0, d_speed * Time.deltaTime);
    }


    void OnTriggerEnter(Collider other)
    {
        // Only colliders tagged Player receive OnExplode with the damage, and the bullet keeps
        // flying after a hit.
        if (other.tag == "Player")
        {
            other.gameObject.SendMessage("OnExplode", d_damage, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Fire(BarrierData ed, Vector3 target)
    {
        _transform = transform;

        //async to player
        target += Vector3.forward * (ShootManager.instance.playerTransform.position.z - target.z);

        d_startZ = ShootManager.instance.playerTransform.position.z;

        Vector3 targetVector = target - _transform.position;

        _transform.rotation = Quaternion.LookRotation(target - _transform.position);

        d_speed = ed.weaponInfo;
        d_damage = ed.weaponDamage;
        d_spawnTime = Time.time;
        // Lifetime is 1.2 times the straight travel time: 10 units at speed 5 gives 2.4 seconds.
        d_liveTime = 1.2f * targetVector.magnitude / d_speed;
    }
}
