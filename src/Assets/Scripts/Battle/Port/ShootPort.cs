/*
 * Runs one boss turret. Fire records the current rotation, the target lanes and a delay, and
 * returns how long the port fires. Update then shoots once straight away and again after each
 * interval until that duration has passed, showing the FX_Bullet effect meanwhile. ShootBullet
 * creates bullets by bullet type: straight, vertical, aimed, a fan of straight bullets, or a
 * straight bullet on a sweeping angle. Shooting pauses while the parent's health is zero or less,
 * and resumes once health is back above zero.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Bullet;
using Assets.Scripts.Common.GameInfo.InfoGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battle.Port
{
    class ShootPort: MonoBehaviour
    {
        public BossBase bossParent;
        public Health parentHp;
        public BarrierData bd;
        private PortGameInfo portInfo;
        bool isOnFire;
        public int GetPortType()
        {
            return portInfo.type;
        }
        public void Init(PortGameInfo portInfo)
        {
            this.portInfo = portInfo;
            speedAngle = portInfo.angleSpeed;
            // fx_fire is null when the port has no FX_Bullet child; Update checks for this before
            // toggling it.
            fx_fire = GenericHelper.FindChildByName(this.gameObject, "FX_Bullet");
        }
        float fireTime = 0;
        GameObject fx_fire;
        float delay;
        Quaternion startRotation;
        List<float> xs;
        float durTime = 0;
        float deltaTime;
        bool hasShoot;
        /// <summary>
        /// Current type 5 sweep angle relative to startRotation. Fire does not reset it or
        /// speedAngle, so a sweep carries on from where the last volley ended.
        /// </summary>
        float lastAngle;
        float speedAngle;

        /// <summary>
        /// Fire normal
        /// </summary>
        /// <returns>duration time(s)</returns>
        public float Fire(List<float> xs, float delay = 0)
        {
            // Without bullet data, the port reports 0 seconds and is not armed.
            if (portInfo.bulletInfo == null)
            {
                Debug.LogError("Port " + portInfo.ID + " can't find its bullet by bId " + portInfo.bID);
                return 0;
            }
            // Bullets take this rotation, so whatever turns the port before Fire sets the
            // direction of the whole volley.
            this.startRotation = transform.rotation;
            deltaTime = 0;
            durTime = 0;
            hasShoot = false;

            this.xs = xs;
            this.delay = delay;
            isOnFire = true;
            return portInfo.duration;
        }
        void Update()
        {
            if (!isOnFire)
                return;
            if (parentHp.HealthValue <= 0)
                return;
            durTime += Time.deltaTime;
            deltaTime += Time.deltaTime;
            // hasShoot forces a shot on the first active frame, before interval has passed and
            // even when duration is already over.
            if (!hasShoot ||
                (durTime < portInfo.duration && deltaTime > portInfo.interval))
            {
                ShootBullet(deltaTime);
                // deltaTime counts from the last shot, so the type 5 sweep steps by the time
                // between shots.
                deltaTime = 0;
                hasShoot = true;
            }
            if (durTime < portInfo.duration)
            {
                if (fx_fire != null && !fx_fire.activeSelf)
                    fx_fire.SetActive(true);
            }
            else
            {
                isOnFire = false;
                if (fx_fire != null && fx_fire.activeSelf)
                    fx_fire.SetActive(false);
            }
        }
        IEnumerator FireAni(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Plays the fire animation after the same number of seconds the aimed shell waits
            // before launching.
            bossParent.BarrierAnimation.OnFire();
        }
        private void ShootBullet(float deltaTime)
        {
            if (portInfo.bulletInfo.type == 1)
            {
                BulletStraight bullet = NGUITools.AddChild<BulletStraight>(gameObject);
                bullet.Init(portInfo.bulletInfo);
                bullet.startRotation = startRotation;
                bullet.delay = delay;
                bullet.Fire();

                if (!bossParent.IsAttackLoop())
                    bossParent.BarrierAnimation.OnAttack();
            }
            else if (portInfo.bulletInfo.type == 2)
            {
                BulletVirtical bullet = NGUITools.AddChild<BulletVirtical>(gameObject);
                bullet.Init(portInfo.bulletInfo, GetTargetX());
                // For vertical bombs the delay is scaled by interval, so the factory's delay
                // counts firing intervals.
                bullet.delay = delay * portInfo.interval;
                bullet.Fire();
            }
            else if (portInfo.bulletInfo.type == 3)
            {
                BulletAimed bullet = NGUITools.AddChild<BulletAimed>(gameObject);
                bullet.Init(portInfo.bulletInfo, GetTargetX());
                bullet.Fire(delay);
                
                StartCoroutine(FireAni(delay));
            }
            if (portInfo.bulletInfo.type == 4)
            {
                // Spreads arryCnt bullets evenly across range, centred on the port. Example: range
                // 60 and arryCnt 5 give 15° steps at -30, -15, 0, 15 and 30.
                float angleOff = portInfo.range / (portInfo.arryCnt - 1);
                for (int i = 0; i < portInfo.arryCnt; i++)
                {
                    BulletStraight bullet = NGUITools.AddChild<BulletStraight>(gameObject);
                    bullet.Init(portInfo.bulletInfo);
                    bullet.startRotation = startRotation;
                    bullet.delay = delay;
                    bullet.orgRotate = new Vector3(0, -portInfo.range/2 + i * angleOff, 0);
                    bullet.Fire();

                    if (!bossParent.IsAttackLoop())
                        bossParent.BarrierAnimation.OnAttack();
                }
            }else if(portInfo.bulletInfo.type == 5)
            {
                BulletStraight bullet = NGUITools.AddChild<BulletStraight>(gameObject);
                bullet.startRotation = startRotation;
                bullet.Init(portInfo.bulletInfo);
                bullet.delay = delay;
                float maxAngle = portInfo.range/2;
                // The angle advances by speedAngle times the time since the last shot and bounces
                // at ±range/2. Example: range 90, angleSpeed 30 and shots 0.5 s apart step 15° per
                // shot. From 45 the next step would reach 60, so the angle is held at 45 and
                // speedAngle turns negative.
                float curAngle = speedAngle*deltaTime;
                float nextAngle = lastAngle + curAngle;

                if (nextAngle > maxAngle)
                {
                    speedAngle = -Mathf.Abs(portInfo.angleSpeed);
                    // The port turns to startRotation plus the sweep angle, the direction the
                    // bullet takes; the port's own turn does not change bullet direction.
                    transform.rotation = startRotation * Quaternion.Euler(0, maxAngle, 0);
                    lastAngle = maxAngle;
                }
                else if (nextAngle < -maxAngle)
                {
                    speedAngle = Mathf.Abs(portInfo.angleSpeed);
                    transform.rotation = startRotation * Quaternion.Euler(0, -maxAngle, 0);
                    lastAngle = -maxAngle;
                }
                else
                {
                    transform.rotation = startRotation * Quaternion.Euler(0, nextAngle, 0);
                    lastAngle = nextAngle;
                }
                bullet.orgRotate = new Vector3(0, lastAngle, 0);
                bullet.Fire();

                if (!bossParent.IsAttackLoop())
                    bossParent.BarrierAnimation.OnAttack();
            }
        }

        private float GetTargetX()
        {
            if (xs == null||xs.Count == 0)
            {
                return 0;
            }
            // Picks one of the given lanes at random, or returns 0 when none were given.
            int index = Random.Range(0, xs.Count);
            return xs[index];
        }
    }
}
