/*
 * Holds one boss's configuration, built from a single config row whose columns are read in a fixed
 * order. The constructor parses each column in turn; the port, timeline and track columns are text
 * lists split by ';' into entries and by '~' into fields. The X and Z track columns are kept as
 * time-to-track-id maps. They are resolved into TrackConfig objects only on first access, by
 * looking each id up in GameDataMng.GameInfo.TrackConfig, and the result is then cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.InfoGame
{
    /// <summary>
    /// 游戏中出现的boss信息
    /// </summary>
    public class BossGameInfo
    {
        /// <summary>
        /// BOSS ID
        /// </summary>
        public int ID;
        /// <summary>
        /// BOSS Model
        /// </summary>
        public string model;
        /// <summary>
        /// 挂点信息
        /// </summary>
        public Dictionary<int, Dictionary<string, int>> PortsConfig;
        /// <summary>
        /// 发射子弹时刻表 int 为PortID
        /// </summary>
        public Dictionary<float, int> AtkTimeLine;
        /// <summary>
        /// 轨迹产生入口，默认为case0
        /// </summary>
        public int TrackEntry;
        /// <summary>
        /// 用于BOSS选中提示的比例
        /// </summary>
        public float choosePercent = 0.5f;
        /// <summary>
        /// 一个BOSS最大床位数量
        /// </summary>
        public int slotMax = 4;

        /// <summary>
        /// Seconds; read from the fifth config column, after slotMax.
        /// </summary>
        public float AngryTime = 30f;

        /// <summary>
        /// Raw X-track schedule (time to track id), kept until trackXLine first resolves it.
        /// </summary>
        private Dictionary<float, int> tempXTrack;
        /// <summary>
        /// Cached X-track schedule; it stays null until trackXLine is first read.
        /// </summary>
        private Dictionary<float, TrackConfig> mXTrackLine;

        /// <summary>
        /// Raw Z-track schedule (time to track id), kept until trackZLine first resolves it.
        /// </summary>
        private Dictionary<float, int> tempZTrack;
        /// <summary>
        /// Cached Z-track schedule; it stays null until trackZLine is first read.
        /// </summary>
        private Dictionary<float, TrackConfig> mZTrackLine;

        

        /// <summary>
        /// Columns must appear in exactly this order; int.Parse and float.Parse throw on malformed
        /// text, and a short row throws on the index.
        /// </summary>
        public BossGameInfo(DataConfig config)
        {
            int index = 0;
            ID = int.Parse(config.data[index++]);
            model = config.data[index++];
            choosePercent = float.Parse(config.data[index++]);
            slotMax = int.Parse(config.data[index++]);
            AngryTime = float.Parse(config.data[index++]);
            PortsConfig = ParsePort(config.data[index++]);
            AtkTimeLine = ParseTimeLine(config.data[index++]);
            TrackEntry = int.Parse(config.data[index++]);
            tempXTrack = ParseTrack(config.data[index++]);
            tempZTrack = ParseTrack(config.data[index++]);
        }

        /// <summary>
        /// Resolved once: GameInfo.TrackConfig must already be filled before the first read, since
        /// later additions to it are not picked up by the cache.
        /// </summary>
        public Dictionary<float, TrackConfig> trackXLine
        {
            get
            {
                if (mXTrackLine == null)
                {
                    mXTrackLine = new Dictionary<float, TrackConfig>();
                    foreach (var v in tempXTrack)
                    {
                        TrackConfig cfg;
                        // Ids with no TrackConfig entry, or with a null entry, are skipped, so the
                        // result can hold fewer keys than tempXTrack.
                        if (GameDataMng.GameInfo.TrackConfig.TryGetValue(v.Value, out cfg) && cfg != null)
                        {
                            mXTrackLine.Add(v.Key, cfg);
                        }
                    }
                }
                return mXTrackLine;
            }
        }

        /// <summary>
        /// Z-axis counterpart of trackXLine, with the same lazy resolve-and-cache rule.
        /// </summary>
        public Dictionary<float, TrackConfig> trackZLine
        {
            get
            {
                if (mZTrackLine == null)
                {
                    mZTrackLine = new Dictionary<float, TrackConfig>();
                    foreach (var v in tempZTrack)
                    {
                        TrackConfig cfg;
                        if (GameDataMng.GameInfo.TrackConfig.TryGetValue(v.Value, out cfg) && cfg != null)
                        {
                            mZTrackLine.Add(v.Key, cfg);
                        }
                    }
                }
                return mZTrackLine;
            }
        }

        /// <summary>
        /// Parses "portId~slot~slot;..." into port id to a set of slot names, each slot value 0;
        /// for example "1~a~b;2~c" gives {1:{a,b}, 2:{c}}.
        /// </summary>
        Dictionary<int, Dictionary<string, int>> ParsePort(string str)
        {
            var ret = new Dictionary<int, Dictionary<string, int>>();
            var tmpArry1 = str.Split(';');
            foreach (var v1 in tmpArry1)
            {
                // Blank entries, such as the one after a trailing ';', are ignored.
                if (string.IsNullOrEmpty(v1.Trim()))
                    continue;
                var tmpArry2 = v1.Split('~');

                int pId = 0;
                var dic = new Dictionary<string, int>();
                for (int i = 0; i < tmpArry2.Length; i++)
                {
                    var v2 = tmpArry2[i];
                    if (i == 0)
                    {
                        // If the first field is not an integer, the loop stops, pId stays 0 and
                        // the entry is stored under id 0 with no slots.
                        if (!int.TryParse(v2.Trim(), out pId))
                        {
                            Debug.LogError("Parse port failed with config: " + v1);
                            break;
                        }
                    }
                    else
                    {
                        var sName = v2.Trim();
                        if (dic.ContainsKey(sName))
                        {
                            Debug.LogError("Multiple slot names with config: " + v1);
                        }
                        else
                        {
                            dic.Add(sName, 0);
                        }
                    }
                }

                // A repeated port id keeps the first entry and only logs an error.
                if (ret.ContainsKey(pId))
                {
                    Debug.LogError("Multiple port id: " + pId);
                }
                else
                {
                    ret.Add(pId, dic);
                }
            }
            return ret;
        }

        /// <summary>
        /// Parses "time~portId;..." pairs; both fields are required, and a missing '~' throws on
        /// tmpArry2[1].
        /// </summary>
        Dictionary<float, int> ParseTimeLine(string str)
        {
            var ret = new Dictionary<float, int>();
            var tmpArry1 = str.Split(';');
            foreach (var v1 in tmpArry1)
            {
                if (string.IsNullOrEmpty(v1.Trim()))
                    continue;
                var tmpArry2 = v1.Split('~');

                float t = 0;
                int p = 0;

                t = float.Parse(tmpArry2[0].Trim());
                p = int.Parse(tmpArry2[1].Trim());

                // Float keys must be unique, so a repeated time is nudged forward by 0.01 until it
                // is free; for example 1.0 twice gives 1.0 and 1.01.
                while (ret.ContainsKey(t))
                {
                    t += 0.01f;
                }
                ret.Add(t, p);
            }
            return ret;
        }

        /// <summary>
        /// Same "time~trackId" format as the timeline parser.
        /// </summary>
        Dictionary<float, int> ParseTrack(string str)
        {
            var ret = new Dictionary<float, int>();
            var tmpArry1 = str.Split(';');
            foreach (var v1 in tmpArry1)
            {
                if (string.IsNullOrEmpty(v1.Trim()))
                    continue;
                var tmpArry2 = v1.Split('~');

                float t = 0;
                int p = 0;

                t = float.Parse(tmpArry2[0].Trim());
                p = int.Parse(tmpArry2[1].Trim());
                // Unlike the timeline parser, a repeated time here is dropped, and the first entry
                // wins.
                if (ret.ContainsKey(t))
                    continue;
                ret.Add(t, p);
            }
            return ret;
        }
    }
}
