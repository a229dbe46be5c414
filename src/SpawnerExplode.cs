/*
 * A pooled explosion. Explode plays its audio at the user's volume, stores the damage and enables
 * a 3×3×3 trigger. Objects that enter within damageTime get OnExplode with that damage. After
 * lifeTime the object goes back to Spawner.
 */
using UnityEngine;

[AddComponentMenu("General/Spawner Explode")]
public class SpawnerExplode : MonoBehaviour
{
    public BoxCollider damageCollider;

    public float damageTime = 0.5f;
    public float lifeTime = 2;

    float d_spawnTime;
    float d_damage;

    private AudioSource _boomAudio;

    void Update()
    {
        // Lifetime is checked first. With the defaults, the collider turns off at 0.5 s and the
        // object is killed at 2 s.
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
        // Objects with no OnExplode receiver are ignored.
        other.gameObject.SendMessage("OnExplode", d_damage, SendMessageOptions.DontRequireReceiver);
    }

    public void Explode(float damage, float field)
    {
        _boomAudio = this.gameObject.GetComponent<AudioSource>();
        if(_boomAudio != null)
        {
            _boomAudio.volume = GameDataMng.UserSetting.AudioVolume;
            _boomAudio.Play();
        }
        d_damage = damage;
        damageCollider.size = new Vector3(3.0f, 3.0f, 3.0f);
        damageCollider.gameObject.SetActive(true);

        d_spawnTime = Time.time;
    }
}
