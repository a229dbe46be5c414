/*
 * Runs a turret-like enemy that fires one bullet along a laser line. Within display distance it
 * shows its body, draws a laser from the model out to 1.1 times the display distance, and spawns a
 * bullet half a second later. Idle frames pull the laser's start point to the bullet, so the beam
 * shrinks as the bullet travels. The dead, damage, bump and die hooks are overridden with empty
 * bodies, so they do nothing for this enemy.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Barrier/Virtual Enemy")]
public class VirtualEnemy : Barrier 
{
    public LineRenderer m_laser;
    public GameObject m_bulletPrefab;

    private Transform d_bullet;

	void Start()
	{
        InitBarrier();
	}

    protected override void CustomInactive(Vector3 toward_barrier)
    {
        if (toward_barrier.magnitude < this.barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running)
        {
            DisplayBody(true, true);
            m_laser.SetPosition(0, Vector3.zero);
            m_laser.SetPosition(1, Vector3.forward * this.barrierData.displayDistance * 1.1f);
            // The bullet is fired by a coroutine, so d_bullet stays null for the first half second
            // of Idle.
            StartCoroutine(FireBullet());

            d_state = BarrierState.Idle;
        }
    }

    IEnumerator FireBullet()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject go = Spawner.Spawn(m_bulletPrefab, m_model.transform.position, m_model.transform.rotation);
        d_bullet = go.transform;

        SpawnerMissile missile = go.GetComponent<SpawnerMissile>();
        WeaponData wd = new WeaponData();
        wd.damage = this.barrierData.weaponDamage;
        wd.speed = this.barrierData.weaponInfo;
        // The bullet's range matches the laser length of 1.1 times the display distance.
        wd.range = this.barrierData.displayDistance * 1.1f;
        missile.Config(wd);
    }

    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        if (d_bullet != null && d_bullet.gameObject.activeSelf)
        {
            // The bullet position is converted into the model's local space before it is written
            // as the laser's start point.
            m_laser.SetPosition(0, m_model.transform.InverseTransformPoint(d_bullet.position));
        }
    }

    protected override void CustomDead()
    {
        
    }

    protected override void CustomDamage()
    {
        
    }

	protected override void CustomBump()
	{
	}
    protected override void CustomDie()
    {

    }

}
