/*
 * Drives a stationary enemy that fires one burst of missiles or bullets the first time it is found
 * ahead of the player, and is disposed once passed. Barrier.Update calls CustomIdle on each Idle
 * frame, which starts FireSerialBullet once. CustomDie stops every coroutine before the base death
 * handling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Barrier/Armed Static Enemy")]
public class ArmedStaticEnemy : Barrier
{
    public GameObject m_bulletPrefab = null; // 开火子弹类型
    public GameObject m_bulletEffect = null; // 开火特效
    public Transform m_bulletMuzzle = null; // 子弹发射点
    private AudioSource _enemyDead;

    public bool isMissile = true; //导弹飞行，子弹则为false
    private bool isFight = false;
    private bool isFirst = true;
    void Start()
    {
        InitBarrier();
        _enemyDead = gameObject.GetComponent<AudioSource>();
    }
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        float product = Vector3.Dot(player_forward, toward_barrier);
        if (product > 0.0f)
        {
            if (null != gameObject.GetComponent<Health>())
            {
                Health health = gameObject.GetComponent<Health>();
                if (!health.IsFirstHit())
                {
                    DisplayHpBar(true);
                    UpdateHpBar();
                }
            }
            // isFight is true only on the first frame ahead, because isFirst is cleared when the
            // burst starts.
            if (!isFight && isFirst)
            {
                isFight = true;
            }
            else
            {
                isFight = false;
            }
        }
        else
        {
            DisplayHpBar(false);
            // This class does not override CustomDisposed, so once passed the enemy stays where it
            // is and does nothing further.
            d_state = BarrierState.Disposed;
        }
        if (isFight)
        {
            isFirst = false;
            StartCoroutine("FireSerialBullet");
        }
    }
    IEnumerator FireSerialBullet()
    {
        int i = 100;
        float st = 0f;
        while (i > 0)
        {
            if (Time.time > st + barrierData.weaponCD)
            {
                // The muzzle effect is optional here; a missing one is skipped when showing and
                // when hiding.
                if (m_bulletEffect)
                {
                    m_bulletEffect.SetActive(true);
                }

                // The attack animation replays on every shot, and idle is restored after each
                // 0.3-second wait.
                barrierAnimation.OnAttack();
                GameObject go = Spawner.Spawn(m_bulletPrefab, m_bulletMuzzle.position, m_bulletMuzzle.rotation);
                WeaponData wd = new WeaponData
                {
                    damage = barrierData.weaponDamage,
                    speed = barrierData.weaponInfo,
                    speedY = barrierData.speedY,
                    range = barrierData.weaponDistance,
                };
                // gravity is set so that a vertical speed of speedY turns into -speedY after
                // g_time seconds: speedY 10 and g_time 2 give 10. A g_time near 0 skips this so
                // nothing is divided by it.
                if (!Mathf.Approximately(barrierData.g_time, 0f))
                {
                    wd.gravity = 2f * wd.speedY / barrierData.g_time;
                }
                // isMissile picks which component on the spawned prefab receives the weapon data,
                // so the prefab must carry the matching one.
                if (isMissile)
                {
                    SpawnerMissile missile = go.GetComponent<SpawnerMissile>();
                    missile.Config(wd);
                } 
                else
                {
                    SpawnerVirtualBullet bullet = go.GetComponent<SpawnerVirtualBullet>();
                    bullet.Config(wd);
                    bullet.dist = 1000f;
                }
                st = Time.time;
                --i;
            }
            yield return new WaitForSeconds(0.3f);
            barrierAnimation.OnIdle();
            if (m_bulletEffect)
            {
                m_bulletEffect.SetActive(false);
            }
        }
    }

    protected override void CustomDie()
    {
        //emit the 'Explode' sound when destroy
        if (_enemyDead != null)
        {
            _enemyDead.volume = GameDataMng.UserSetting.AudioVolume*0.5f;
            _enemyDead.Play();
        }
        string name = transform.gameObject.name;
        if (name.Contains("RPGSoldier"))
        {
            MissionManager.Share.Count("RPG");
        }
        // StopAllCoroutines ends the burst along with any other coroutine running on this
        // component.
        StopAllCoroutines();
        base.CustomDie();
    }
}
