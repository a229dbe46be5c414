/*
 * Lobs a shell from a boss port in an arc toward a lane beside the player, and shows a warning
 * marker where it will land. Fire randomises the side and upward speeds and spawns the marker at
 * once. Update waits delay seconds, then StartFire turns this object into the shell and OnTrack
 * flies it. ResetTarget recomputes the landing spot from the player's current position every
 * frame, so the spot and the marker follow the player. The shell explodes once it drops to the
 * target's height, and sends its damage to the player when the two are within explode_range in x.
 */
using Assets.Scripts.InfoGame;
using UnityEngine;

namespace Assets.Scripts.Battle.Bullet
{
    class BulletAimed : BulletBase
    {
        private float z_offset = 3.5f;
        GameObject aim;
        GameObject model;
        protected GameObject uiRoot;
        GameObject boom_Alarm;
        /// <summary>
        /// Lane offset from the viewport; ResetTarget adds MapLoop's vpPosition.x to this to get
        /// the world x of the landing spot.
        /// </summary>
        public float x;

        private bool isOnFire = false;

        private BoxCollider damageCollider;
        private float beofreCount;
        private bool lastState;
        private bool isDamage = false;
        public void Init(BulletGameInfo bulletInfo, float x)
        {
            base.Init(bulletInfo);
            this.x = x;
        }
        private static int cnt = 0;
        int index = 0;
        bool m_fire = false;
        /// <summary>
        /// Only the marker appears here; StartFire builds the shell later. Without an fx_target
        /// prefab no marker is spawned, and OnTrack and ResetAlarm then skip it.
        /// </summary>
        public override void Fire(float delay = 0)
        {
            this.delay = delay;
            // Runs once before any flight, because it overwrites speedX and speedY in place.
            CalculateSpeed();
            GameObject shootObj = Resources.Load<GameObject>(bulletInfo.fx_target);
            if (shootObj != null)
            {
                boom_Alarm = Spawner.Spawn(shootObj, transform.position, Quaternion.identity);
                ResetTarget();
                ResetAlarm();
                boom_Alarm.GetComponent<ParticleSystem>().Play();
            }
        }
        protected override bool OnTrack(float delta)
        {
            if (boom_Alarm != null)
            {
                // Until the shell flies, CalculateParams does not aim it, so the target is worked
                // out here for the marker.
                if (!isOnFire)
                    ResetTarget();
                ResetAlarm();
            }
            if (!isOnFire)
            {
                return false;
            }

            // Only a downward crossing counts: the shell must have been above the target's height
            // on the previous frame and be at or below it now.
            if (lastState && uiRoot.transform.position.y <= targetPos.y)
            {
                return true;
            }
            lastState = uiRoot.transform.position.y > targetPos.y;

            CalculateParams(Time.deltaTime);
            float sx = speedX * delta;
            float sy = speedY * delta;
            float sz = speedZ * delta;
            // Translate moves along uiRoot's own axes, which ResetTarget keeps pointed at the
            // target. speedZ therefore carries the shell toward the target, while speedX and
            // speedY bend the path sideways and upward.
            uiRoot.transform.Translate(sx, sy, sz);
            return false;
        }
        private void ResetAlarm()
        {
            if (boom_Alarm != null)
            {
                boom_Alarm.transform.rotation = MapLoop.instance.vpRotation;
                boom_Alarm.transform.position = targetPos;
                if (GameScore.hp > 0)
                    boom_Alarm.transform.position += new Vector3(0, 0, -1);
            }
        }
        private void ResetTarget()
        {
            targetPos = ShootManager.instance.playerTransform.position;
            // x is replaced by the lane, y is raised 0.1 and z is pushed z_offset ahead, so the
            // target keeps following the player's height and depth.
            targetPos.x = x + MapLoop.instance.vpPosition.x;
            targetPos.y += 0.1f;
            targetPos.z += z_offset;

            // Before StartFire there is no uiRoot to turn yet.
            if (uiRoot != null)
                uiRoot.transform.LookAt(targetPos);
        }
        void CreateModel()
        {
            uiRoot = gameObject;
            uiRoot.transform.parent = null;
            uiRoot.transform.localScale = Vector3.one;

            GameObject modelRes = Resources.Load<GameObject>(bulletInfo.model);
            NGUITools.AddChild(uiRoot, modelRes);
            model = GenericHelper.FindChildByName(uiRoot, "Model");
            damageCollider = model.GetComponent<BoxCollider>();
            if (damageCollider == null)
            {
                damageCollider = model.AddComponent<BoxCollider>();
                damageCollider.size = new Vector3(3, 3, 3);
            }
            CalculateParams(0);
        }
        void StartFire()
        {
            // With no boss, or a dead one, the shell is never built, and DestroyObj clears the
            // marker and this component.
            if (BossBase.instance == null || BossBase.instance.Hp <= 0)
            {
                StartCoroutine(DestroyObj(0));
                return;
            }
            CreateModel();
            isOnFire = true;
        }
        public override void OnExplode()
        {
            if (!isOnFire)
                return;

            GameObject fx_explode = Resources.Load<GameObject>(bulletInfo.fx_explode);
            if (fx_explode != null)
            {
                NGUITools.AddChild(uiRoot, fx_explode);
            }
            MusicCommon.CreateNewMusic("BomMan_explode");
            if (model)
                Destroy(model);

            if (boom_Alarm)
                Destroy(boom_Alarm);

            if (Mathf.Abs(uiRoot.transform.position.x - ShootManager.instance.playerTransform.position.x)< bulletInfo.explode_range)
            {
                ShootManager.instance.playerTransform.gameObject.SendMessage("OnExplode", bulletInfo.damage, SendMessageOptions.DontRequireReceiver);
            }
            StartCoroutine(DestroyObj(3));
            isOnFire = false;
        }

        System.Collections.IEnumerator DestroyObj(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (uiRoot)
                Destroy(uiRoot);

            if (boom_Alarm)
                Destroy(boom_Alarm.gameObject);
            Destroy(this);
        }
        void Update()
        {
            beofreCount += Time.deltaTime;
            if (!m_fire && beofreCount > delay)
            {
                StartFire();
                m_fire = true;
            }

            if (OnTrack(Time.deltaTime))
            {
                OnExplode();
            }
        }
        
        private void CalculateSpeed()
        {
            // Example: SpeedX 2 and SpeedY 6 become a side speed anywhere from -2 to 2 and an
            // upward speed from 3 to 6, so each shell takes a different arc.
            speedX = Random.Range(-speedX, speedX);
            speedY = Random.Range(speedY / 2, speedY);
        }

        private void CalculateParams(float deltaTime)
        {
            ResetTarget();

            Vector3 directionVector3 = targetPos - model.transform.position;
            // Within 5 units of the target in z, t would shrink toward zero and the correction
            // would grow large. Instead, the speeds and heading are left as they are for the last
            // stretch.
            if (Mathf.Abs(directionVector3.z) < 5)
                return;
            // t is the estimated seconds left at speedZ. Slowing a speed v by 2v/t per second
            // carries it from +v to -v in t seconds, so the rise is undone by arrival. Example: 20
            // units away at speedZ 10 gives t = 2, and speedY 6 gives ay = 6, so a 0.1 s frame
            // lowers speedY by 0.6. speedX is bent the same way.
            float t = directionVector3.magnitude / speedZ;
            float ay = 2 * speedY / t;
            float ax = 2 * speedX / t;
            speedY -= ay * deltaTime;
            speedX -= ax * deltaTime;

            if (aim == null)
            {
                aim = new GameObject("aim");
                aim.transform.parent = uiRoot.transform;
            }
            // The aim child sits at the velocity vector in uiRoot's space, so the model faces the
            // way it moves.
            aim.transform.localPosition = new Vector3(speedX, speedY, speedZ);

            model.transform.LookAt(aim.transform.position);
        }
    }
}
