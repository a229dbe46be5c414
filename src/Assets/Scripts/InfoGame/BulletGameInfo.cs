using System;

namespace Assets.Scripts.InfoGame
{
    /// <summary>
    /// 战斗中出现的子弹信息
    /// </summary>
    public class BulletGameInfo
    {
        public int ID;
        /// <summary>
        /// AddBullet forces this to 0 when type is 3.
        /// </summary>
        public int aimType;
        /// <summary>
        /// 0为不追踪,1为追踪, 3为追踪假锁定+自动导航
        /// </summary>
        public int type;
        public int damage;
        /// <summary>
        /// 子弹X方向上的速度
        /// </summary>
        public float SpeedX;
        /// <summary>
        /// 子弹Y方向上的速度
        /// </summary>
        public float SpeedY;
        /// <summary>
        /// 子弹Z方向上的速度
        /// </summary>
        public float SpeedZ;
        /// <summary>
        /// 爆炸半径，为正方体
        /// </summary>
        public float explode_range;
        [Obsolete]
        public float a;
        /// <summary>
        /// 子弹Model
        /// </summary>
        public string model;
        /// <summary>
        /// 子弹可锁定目标时出现的提示FX
        /// </summary>
        public string fx_target;
        /// <summary>
        /// 子弹爆炸FX
        /// </summary>
        public string fx_explode;


        public BulletGameInfo()
        {

        }
    }
}
