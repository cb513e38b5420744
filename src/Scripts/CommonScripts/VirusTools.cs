/*
 * Stateless helpers for formatting durations and measuring directions.
 */
using System;
using UnityEngine;

namespace VirusGame
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public class VirusTools
    {
        /// <summary>
        /// 秒数转为 时:分:秒
        /// </summary>
        public string GetTimeStr(int seconds)
        {
            // For example, 3725 gives 01:02:05; hours do not wrap, so 90000 gives 25:00:00.
            return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }

        /// <summary>
        /// from指向to的角度：x轴正向起逆时针，范围(-180,180]
        /// </summary>
        public float GetAngle(Vector3 from, Vector3 to)
        {
            // Atan2 covers every quadrant, e.g. toward (0,1) gives 90 and toward (-1,0) gives 180.
            return (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180 / Math.PI);
        }
    }
}
