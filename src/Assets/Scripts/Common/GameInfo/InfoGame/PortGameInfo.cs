using Assets.Scripts.InfoGame;
using UnityEngine;

namespace Assets.Scripts.Common.GameInfo.InfoGame
{
    /// <summary>
    /// 游戏中出现的船舱信息
    /// </summary>
    public class PortGameInfo
    {
        /// <summary>
        /// 船舱ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 子弹出膛频率
        /// </summary>
        public float interval;
        /// <summary>
        /// 开火持续时间
        /// </summary>
        public float duration;
        /// <summary>
        /// 轮扫比例
        /// </summary>
        public float range = 20;

        /// <summary>
        /// 射击枪膛数量
        /// </summary>
        public int arryCnt = 5;
        /// <summary>
        /// 枪膛转速
        /// </summary>
        public float angleSpeed = 8;
        /// <summary>
        /// 船舱Model
        /// </summary>
        public string model;
        /// <summary>
        /// 开火FX
        /// </summary>
        public string fx_fire;
        /// <summary>
        /// 船舱类型 0 普通枪， 1加特林
        /// </summary>
        public int type;
        /// <summary>
        /// 开火位置偏差
        /// </summary>
        public float Offset;
        public int bID;
        private BulletGameInfo mbulletInfo;

        /// <summary>
        /// Number of shots in one firing burst. An interval near zero returns 0 so that it never
        /// divides by zero. For example, duration 0.4 and interval 0.2 give 2.
        /// </summary>
        public int repeat
        {
            get
            {
                if (Mathf.Approximately(interval, 0))
                    return 0;
                return (int)(duration / interval);
            }
        }

        public PortGameInfo()
        {
        }

        /// <summary>
        /// Cached after the first successful lookup. A missing bID stays null and is looked up
        /// again on each access.
        /// </summary>
        public BulletGameInfo bulletInfo
        {
            get
            {
                if (mbulletInfo == null)
                {
                    GameDataMng.GameInfo.BulletsConfig.TryGetValue(bID, out mbulletInfo);
                }
                return mbulletInfo;
            }
        }
    }
}
