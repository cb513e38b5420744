/*
 * Two plain holders of per-walker movement state: one pairs a VirusUnits with a list of route
 * points, the other pairs a GameObject with route points and a carry count. Each keeps an index
 * into its route, starting at 0.
 */
using System.Collections.Generic;
using UnityEngine;
namespace VirusGame
{
    public class UnitsWalkInfo
    {
        // 单位信息
        public VirusUnits Units;
        // 走到第几个点 
        public int WalkIndex;
        // 行走路线点 
        public List<Vector3> WalkRoutePos = new List<Vector3>();

        public UnitsWalkInfo(VirusUnits units, List<Vector3> routePos)
        {
            this.Units = units;
            // The caller's list is stored by reference, not copied, so later changes to that list
            // show up in the route.
            this.WalkRoutePos = routePos;
            WalkIndex = 0;
        }
    }
    public class ObjWalkInfo
    {
        // 物品
        public GameObject obj;
        // 活动中的下标
        public int walkIndex;
        // 携带量
        public int carryCount;
        // 行走的路点
        public List<Vector3> walkPos = new List<Vector3>();
        // 速度
        public float speed = 200f;

        /// <summary>
        /// walkIndex is not set here and so starts at its default of 0; speed keeps its field
        /// default of 200 unless changed later.
        /// </summary>
        public ObjWalkInfo(GameObject _obj, List<Vector3> _pos, int _count)
        {
            obj = _obj;
            walkPos = _pos;
            carryCount = _count;
        }
    }
}
