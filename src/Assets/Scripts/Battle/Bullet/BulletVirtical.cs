/*
 * Drops a bomb onto a lane beside the player. The bomb rises straight up from the port, hangs for
 * delay seconds, then moves over the landing spot and falls. Fire builds the model and the warning
 * marker and sets the flight time from the z distance. OnTrack runs the phases each frame,
 * re-targeting the player's current position. OnExplode sends damage to the player when the two
 * are within explode_range in x.
 */
using Assets.Scripts.InfoGame;
using UnityEngine;

namespace Assets.Scripts.Battle.Bullet
{
    class BulletVirtical : BulletBase
    {
        float flyTime = 0;
        /// <summary>
        /// Signed vertical speed: +speedY while rising and -speedY once falling.
        /// </summary>
        float speed;
        /// <summary>
        /// Seconds for rise and fall together; the rise takes the first half.
        /// </summary>
        float duration;
        GameObject uiRoot;
        GameObject model;
        private float z_offset = 3.5f;
        Vector3 targetPosition;
        float x;
        bool isOnFire = false;
        ParticleSystem boom_Alarm;
        bool lastState;
        public void Init(BulletGameInfo bulletInfo, float x)
        {
            base.Init(bulletInfo);
            this.x = x;
        }

        void CreateModel()
        {
            uiRoot = gameObject;
            uiRoot.transform.parent = null;
            uiRoot.transform.localScale = Vector3.one;
            
            GameObject modelRes = Resources.Load<GameObject>(bulletInfo.model);
            NGUITools.AddChild(uiRoot, modelRes);
            model = GenericHelper.FindChildByName(uiRoot, "Model");
            // Points the model upward for the rising phase. OnTrack flips it downward.
            model.transform.LookAt(model.transform.position+uiRoot.transform.up);

            GameObject shootObj = Resources.Load<GameObject>(bulletInfo.fx_target);
            if (shootObj != null)
            {
                GameObject shootBoom = Spawner.Spawn(shootObj, transform.position, Quaternion.identity);
                boom_Alarm = shootBoom.GetComponent<ParticleSystem>();
            }
        }

        private void ResetTarget()
        {
            targetPosition = ShootManager.instance.playerTransform.position;
            targetPosition.x = x + MapLoop.instance.vpPosition.x;
            targetPosition.y += 0.1f;
            targetPosition.z += z_offset;
        }

        public override void Fire(float delay = 0)
        {
            speed = speedY;
            CreateModel();
            ResetTarget();
            // Example: a target 30 units ahead in z with speedZ 10 gives a duration of 3, so the
            // bomb climbs for 1.5 s.
            duration = (targetPosition - uiRoot.transform.position).z / speedZ;
            isOnFire = true;
        }

        protected override bool OnTrack(float delta)
        {
            if (!isOnFire)
            {
                return false;
            }
            ResetTarget();

            flyTime += Time.deltaTime;

            // Continuing the example with delay 0.5: from 1.5 s to 2 s the branch below returns
            // early, freezing the bomb and its marker, and after 2 s it falls. delay here is the
            // field set on the bullet before Fire, not Fire's argument.
            if (flyTime > duration / 2 + delay)
            {
                speed = -speedY;
                // Every falling frame snaps x and z to the current target, so the bomb lands on
                // the lane even if the player moved during the rise.
                uiRoot.transform.position = new Vector3(targetPosition.x, uiRoot.transform.position.y, targetPosition.z);

                model.transform.LookAt(model.transform.position - uiRoot.transform.up);
                // The marker starts playing only once the fall begins.
                if (!boom_Alarm.isPlaying)
                    boom_Alarm.Play();
            }
            else if (flyTime > duration / 2)
            {
                return false;
            }
            ResetAlarm();

            uiRoot.transform.Translate(0, speed * delta, 0);

            // lastState records whether the bomb was above target height on the previous frame, so
            // only a downward crossing triggers the explosion.
            if (lastState && uiRoot.transform.position.y <= targetPosition.y)
            {
                return true;
            }
            lastState = uiRoot.transform.position.y > targetPosition.y;

            return false;
        }
        private void ResetAlarm()
        {
            boom_Alarm.transform.rotation = MapLoop.instance.vpRotation;
            boom_Alarm.transform.position = targetPosition;
            // The marker stands 1 unit nearer in z while the player has hp.
            if (GameScore.hp > 0)
                boom_Alarm.transform.position += new Vector3(0, 0, -1);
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

            Destroy(boom_Alarm.gameObject);

            // Only the x gap decides whether the player is hit.
            if (Mathf.Abs(uiRoot.transform.position.x - ShootManager.instance.playerTransform.position.x) < bulletInfo.explode_range)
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
                Destroy(boom_Alarm);
            Destroy(this);
        }
    }
}
