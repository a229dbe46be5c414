/*
 * Sends a bullet in a straight line along its facing. Fire turns it to the port's starting
 * rotation plus orgRotate. OnTrack moves it forward each frame until it is within explode_range of
 * the player in z. OnExplode then checks for a hit and removes the bullet a second later.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Battle.Bullet
{
    class BulletStraight : BulletBase
    {
        protected GameObject uiRoot;
        protected bool isOnFire = false;
        public Quaternion startRotation;
        private bool isDamaged = false;
        public override void Fire(float delay = 0)
        {
            CreateModel();
            uiRoot.transform.rotation = startRotation;
            // orgRotate adds a fan or sweep angle on top of the port's direction at the moment it
            // fired.
            uiRoot.transform.Rotate(orgRotate);
            uiRoot.transform.localScale = Vector3.one;
            isOnFire = true;
        }

        protected virtual void CreateModel()
        {
            uiRoot = gameObject;
            GameObject modelRes = Resources.Load<GameObject>(bulletInfo.model);
            NGUITools.AddChild(gameObject, modelRes);
            uiRoot.transform.parent = null;
        }
        protected override bool OnTrack(float delta)
        {
            if (!isOnFire)
                return false;

            float dist = speedZ * Time.deltaTime;
            uiRoot.transform.Translate(0, 0, dist);

            // This stays true on every frame after arrival, so the base class calls OnExplode
            // repeatedly. isDamaged limits the effect to the first call, and the bullet keeps
            // moving until DestroyObj removes it.
            return uiRoot.transform.position.z - ShootManager.instance.playerTransform.position.z < bulletInfo.explode_range;
        }
        public override void OnExplode()
        {
            if (isDamaged)
                return;
            isDamaged = true;
            // A hit needs the x gap to be under explode_range and the bullet's height to lie
            // strictly between the player's y and 2 units above it.
            if (Mathf.Abs(uiRoot.transform.position.x - ShootManager.instance.playerTransform.position.x) < bulletInfo.explode_range)
            {
                if (uiRoot.transform.position.y > ShootManager.instance.playerTransform.position.y)
                {
                    if (uiRoot.transform.position.y < ShootManager.instance.playerTransform.position.y + 2f)
                        ShootManager.instance.playerTransform.gameObject.SendMessage("OnExplode", bulletInfo.damage, SendMessageOptions.DontRequireReceiver);
                }
            }

            StartCoroutine(DestroyObj(1));
            //destroy uiRoot; fx and model
        }
        IEnumerator DestroyObj(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (uiRoot)
                Destroy(uiRoot);
            Destroy(this);
        }
    }
}
