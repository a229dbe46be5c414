/*
 * Marks a target spot near the player, then flies a missile to it and explodes. Fire places the
 * spot 3 units ahead of the player in z with a small random x offset, detaches and shows the
 * marker, and starts targeting. During targeting, Update keeps the spot at the same offset from
 * the moving player and pulses the marker colour. After d_targetTimeout seconds it removes the
 * marker and launches the missile facing back along z. In flight the missile turns toward the spot
 * and explodes there, near the player, or when d_liveTime ends.
 */
using UnityEngine;

[AddComponentMenu("Props/Missile")]
public class HelicopterMissile : MonoBehaviour
{
    public GameObject   fireEffect;
    public GameObject   explosionPrefab;
    public Transform    m_targetArea;

    float d_targetTime = -10;
    float d_targetTimeout = 2;

    float d_liveTime = 1;
    float d_spawnTime = -10;

    float d_startZ;

    Vector3 d_target;
    Quaternion d_fromLerp;

    float d_field;
    float d_damage;
    float d_speed;

    bool d_start = false;
    bool d_targeting = false;

    Transform _transform;

    public  bool isFired { get; set; }

    void Start()
    {
        _transform = transform;
    }

    void Update()
    {
        if (d_start)
        {
            float newStartZ = ShootManager.instance.playerTransform.position.z;
            float offsetZ = newStartZ - d_startZ;
            d_startZ = newStartZ;

            // Adding the player's z change each frame keeps the target at a fixed offset from the
            // player, during targeting and in flight alike.
            d_target += Vector3.forward * offsetZ;

            if (d_targeting)
            {
                m_targetArea.position = d_target;

                if (Time.time > d_targetTime + d_targetTimeout)
                {
                    Destroy(m_targetArea.gameObject);

                    _transform.parent = null;
                    _transform.rotation = Quaternion.LookRotation(-Vector3.forward);

                    d_fromLerp = _transform.rotation;
                    // Speed is set to the current distance to the target, so with d_liveTime at 1
                    // the missile covers that distance in about one second.
                    d_speed = (_transform.position - d_target).magnitude;
                    _transform.Translate(0, 0, d_speed * Time.deltaTime);

                    d_spawnTime = Time.time;

                    d_targeting = false;
                    fireEffect.SetActive(true);
                    isFired = true;
                }
                else
                {
                    // frac runs at double time and reaches 4 over the 2-second timeout. In the
                    // first second the marker fades from red to pink; in the second it fades back
                    // to red.
                    float frac = (Time.time - d_targetTime) * 2;
                    if (frac < d_targetTimeout)
                        m_targetArea.renderer.material.color = Color.Lerp(Color.red, new Color(1, 100.0f / 255.0f, 100.0f / 255.0f), frac / d_targetTimeout);
                    else
                        m_targetArea.renderer.material.color = Color.Lerp(new Color(1, 100.0F / 255.0F, 100.0F / 255.0F), Color.red, (frac - d_targetTimeout) / d_targetTimeout);
                }
            }
            else if (Time.time > d_spawnTime + d_liveTime)
            {
                // Out of time: explode at ground height (y = 0) under the missile and remove it.
                Vector3     pos     =   _transform.position;
                pos.y=  0;
                GameObject obj =  Spawner.Spawn(explosionPrefab, pos, Quaternion.identity);
                SpawnerExplode se = obj.GetComponent<SpawnerExplode>();
                se.Explode(d_damage, 3);

                Destroy(this.gameObject);

            }
            else
            {
                // The turn toward the target goes from the launch rotation to full aim as the
                // lifetime passes, so the path bends in gradually.
                _transform.rotation = Quaternion.Lerp(d_fromLerp, Quaternion.LookRotation(d_target - _transform.position), (Time.time - d_spawnTime) / d_liveTime);
                _transform.Translate(0, 0, d_speed * Time.deltaTime);

                // The missile travels toward decreasing z, so reaching or passing the target's z
                // counts as arrival. Coming within d_field of the player also sets it off.
                if ((d_target.z >= _transform.position.z) || ((_transform.position - ShootManager.instance.playerTransform.position).magnitude < d_field))
                {
                    Vector3 pos =   _transform.position;
                    pos.y   =   0;

                    GameObject obj = Spawner.Spawn(explosionPrefab, pos, Quaternion.identity);
                    SpawnerExplode se = obj.GetComponent<SpawnerExplode>();

                    se.Explode(d_damage, 3);

                    Destroy(this.gameObject);
                }
            }
        }

    }

    void OnDestroy()
    {
        // The marker was unparented in Fire, so it would outlive the missile unless removed here,
        // for example when the missile is destroyed during targeting.
        if (m_targetArea != null)
            Destroy(m_targetArea.gameObject);
    }


    public void Fire(BarrierData bd)
    {
        d_target = ShootManager.instance.playerTransform.position + new Vector3(Random.Range(-0.3f, 0.3f), 0, 3.0f);
        d_startZ = ShootManager.instance.playerTransform.position.z;

        m_targetArea.parent = null;
        m_targetArea.gameObject.SetActive(true);
        m_targetArea.position = d_target;
        m_targetArea.rotation = Quaternion.identity;

        d_damage = bd.weaponExDamage;
        d_field = bd.weaponExInfo;

        isFired = false;
        d_targeting = true;
        d_targetTime = Time.time;
        d_start = true;
    }
}
