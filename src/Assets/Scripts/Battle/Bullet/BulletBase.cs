/*
 * Shared base for boss bullets. Init copies the three speeds and the bullet data. Each frame,
 * Update calls OnUpdate, which asks OnTrack whether the bullet has arrived and calls OnExplode
 * whenever it says so.
 */
using Assets.Scripts.Common.GameInfo.InfoGame;
using Assets.Scripts.InfoGame;
using UnityEngine;

namespace Assets.Scripts.Battle.Bullet
{
    abstract class BulletBase:MonoBehaviour
    {
        protected BulletGameInfo bulletInfo;//Bullet info
        protected Vector3 targetPos;//target position
        public float delay;
        protected float speedX;
        protected float speedY;
        protected float speedZ;
        public Vector3 orgRotate;
        private float flyTime;
        private bool isOnFire;
        public virtual void Init(BulletGameInfo bulletInfo)
        {
            // Speeds are copied into fields so that subclasses can change them in flight while
            // bulletInfo keeps the starting values.
            speedX = bulletInfo.SpeedX;//XY 抛物线
            speedY = bulletInfo.SpeedY;
            speedZ = bulletInfo.SpeedZ;
            this.bulletInfo = bulletInfo;
        }
        public abstract void Fire(float delay = 0);
        public virtual void OnExplode()
        {
        }
        protected virtual void OnUpdate()
        {
            if (OnTrack(Time.deltaTime))
            {
                OnExplode();
            }
        }
        /// <summary>
        /// By default a bullet never arrives, so it never explodes.
        /// </summary>
        protected virtual bool OnTrack(float delta)
        {
            return false;
        }

        void Update()
        {
            OnUpdate();
        }
    }
}
