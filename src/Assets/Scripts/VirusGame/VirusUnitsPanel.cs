/*
 * Owns every moving virus group on the board. ShowMoveAction clones the units template, gives the
 * clone a fresh Index and passes it the send order, and the clone then spawns and routes its own
 * units. Each FixedUpdate first destroys groups whose Index was queued through VirusUnitsReaching,
 * then calls MoveAction on the rest. Queuing keeps groups out of virusUnitsObjList changes while
 * that list is being looped over. The panel registers itself on VirusApp in Awake and answers
 * queries about which users still have units in flight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VirusGame
{
    public class VirusUnitsPanel : MonoBehaviour
    {
        private void Awake()
        {
            // Registering here lets groups report arrival through VirusApp; if a second panel
            // woke, it would replace this one.
            SimpleSingleton<VirusApp>.Instance.VirusUnitsPanelScript = this;
            this.VirusGame = this.transform.parent;
            // The units child is the template for every group; adding the component here means
            // each clone already carries one.
            this.Units = this.transform.Find("units").gameObject;
            this.Units.AddComponent<VirusUnits>();
        }

        private void Start()
        {
        }

        private void FixedUpdate()
        {
            if (this.virusUnitsObjList.Count <= 0)
            {
                return;
            }
            // Takes a snapshot of the queue, so ids that MoveAction adds later in this step are
            // handled on the next one.
            List<long> reachingList = new List<long>(this.VirusUnitsReachingList);
            for (int i = 0; i < reachingList.Count; i++)
            {
                for (int j = 0; j < this.virusUnitsObjList.Count; j++)
                {
                    // Each queued Index matches at most one group because ids come from a counter;
                    // the break stops right after RemoveAt shifts the list.
                    if (this.virusUnitsObjList[j].GetComponent<VirusUnits>().Index == reachingList[i])
                    {
                        this.virusUnitsObjList[j].GetComponent<VirusUnits>().Reaching();
                        this.virusUnitsObjList.RemoveAt(j);
                        break;
                    }
                }
            }
            // Only the snapshot's ids are removed, so ids queued during this step stay for the
            // next one.
            for (int k = 0; k < reachingList.Count; k++)
            {
                for (int l = 0; l < this.VirusUnitsReachingList.Count; l++)
                {
                    if (this.VirusUnitsReachingList[l] == reachingList[k])
                    {
                        this.VirusUnitsReachingList.Remove(reachingList[k]);
                        break;
                    }
                }
            }
            if (this.virusUnitsObjList.Count <= 0)
            {
                return;
            }
            // A group may queue its own Index during this loop but stays in the list until the
            // next step.
            for (int m = 0; m < this.virusUnitsObjList.Count; m++)
            {
                this.virusUnitsObjList[m].GetComponent<VirusUnits>().MoveAction();
            }
        }

        /// <summary>
        /// Called by a group when its last unit lands; a repeated Index is only logged, so each
        /// group is queued once.
        /// </summary>
        public void VirusUnitsReaching(long index)
        {
            if (!this.VirusUnitsReachingList.Contains(index))
            {
                this.VirusUnitsReachingList.Add(index);
                return;
            }
            Debug.Log(string.Format("移动病毒单位{0}添加待移除缓存,已存在", index));
        }

        /// <summary>
        /// Returns the user ids of groups still walking. Finished groups return -1, and ids of 0 or
        /// less are dropped; one id can appear several times if that user has several groups out.
        /// </summary>
        public List<int> GetAllUserid()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < this.virusUnitsObjList.Count; i++)
            {
                int userId = this.virusUnitsObjList[i].GetComponent<VirusUnits>().GetUserId();
                if (userId > 0)
                {
                    list.Add(userId);
                }
            }
            return list;
        }

        /// <summary>
        /// Adds the Count of the first entry owned by leftId to leftCount and returns true, so
        /// later entries for the same user are not added. When nothing matches, it returns false
        /// and leaves leftCount unchanged.
        /// </summary>
        public bool GetEqualIdHave(int leftId, ref int leftCount)
        {
            for (int i = 0; i < this.UnitsWalkInfoList.Count; i++)
            {
                if (this.UnitsWalkInfoList[i].Units.UnitsInfo.UserId == leftId)
                {
                    leftCount += this.UnitsWalkInfoList[i].Units.UnitsInfo.Count;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts one group: uid owns it, count units are sent, corIndex (1 to 5) picks the unit
        /// template, and startIndex and endIndex are base indices passed to GetVirusBaseByIndex.
        /// </summary>
        public void ShowMoveAction(int uid, int count, int corIndex, int startIndex, int endIndex)
        {
            GameObject unitsObj = UnityEngine.Object.Instantiate<GameObject>(this.Units);
            unitsObj.transform.SetParent(base.transform);
            unitsObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
            unitsObj.transform.localScale = Vector3.one;
            // Zero offsets put the clone's rect edges exactly on its anchors.
            unitsObj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            unitsObj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            // The counter is incremented first, so the first group gets Index 1; it is never
            // reset, so ids stay unique for this panel's lifetime.
            this.index += 1L;
            unitsObj.name = "Units_" + this.index;
            VirusUnits virusUnits;
            // Adds the component only if the template lacked it, so each clone ends up with
            // exactly one VirusUnits.
            if (unitsObj.GetComponent<VirusUnits>())
            {
                virusUnits = unitsObj.GetComponent<VirusUnits>();
            }
            else
            {
                virusUnits = unitsObj.AddComponent<VirusUnits>();
            }
            // Init runs before SetInfo because Create names units with Index, and activating first
            // makes sure the clone's Awake has found its item templates.
            virusUnits.Init(this.index);
            unitsObj.SetActive(true);
            this.virusUnitsObjList.Add(unitsObj);
            VirusUnitsInfo virusUnitsInfo = new VirusUnitsInfo();
            virusUnitsInfo.UserId = uid;
            virusUnitsInfo.Index = startIndex;
            virusUnitsInfo.TargetIndex = endIndex;
            virusUnitsInfo.Cor = corIndex;
            virusUnitsInfo.Count = count;
            virusUnits.SetInfo(virusUnitsInfo);
        }

        /// <summary>
        /// Snaps unit to the start base's centre and plans its route from there.
        /// </summary>
        private List<Vector3> GetMoveRoute(VirusUnitsInfo _info, GameObject unit)
        {
            VirusBase startBase = SimpleSingleton<VirusPlayingData>.Instance.GetVirusBaseByIndex(_info.Index);
            VirusBase endBase = SimpleSingleton<VirusPlayingData>.Instance.GetVirusBaseByIndex(_info.TargetIndex);
            unit.transform.position = startBase.transform.position;
            return this.GetRouteList(startBase, endBase, unit);
        }

        /// <summary>
        /// Distance and bearing run from the start base's centre to the target's centre, minus the
        /// target radius, with z left as it is. Points are offset from the unit's local position
        /// every 50 units, plus one at the full distance, so a gap of 120 gives 50, 100 and 120.
        /// </summary>
        public List<Vector3> GetRouteList(VirusBase myVirus, VirusBase end, GameObject unit)
        {
            Debug.Log("GetRouteList");
            Vector3 startPos = this.VirusGame.InverseTransformPoint(myVirus.transform.position);
            Vector3 endPos = this.VirusGame.InverseTransformPoint(end.transform.position);
            float distance = Vector3.Distance(startPos, endPos) - end.Radius;
            double radian = SimpleSingleton<VirusTools>.Instance.GetAngle(startPos, endPos) / 180.0 * Math.PI;
            List<Vector3> routePos = new List<Vector3>();
            float step = 50f;
            while (step < distance)
            {
                double addY = step * Math.Sin(radian);
                double addX = step * Math.Cos(radian);
                Vector3 item = new Vector3((float)(unit.transform.localPosition.x + addX), (float)(unit.transform.localPosition.y + addY), 0f);
                routePos.Add(item);
                step += 50f;
            }
            Vector3 lastPos = new Vector3((float)(unit.transform.localPosition.x + distance * Math.Cos(radian)), (float)(unit.transform.localPosition.y + distance * Math.Sin(radian)), 0f);
            routePos.Add(lastPos);
            return new List<Vector3>(this.GetRingPos(myVirus, end, routePos));
        }

        /// <summary>
        /// Walks the straight route and swaps any point inside a third base's circle for rim
        /// points: a run of two or more becomes an arc, a single point is projected onto the rim,
        /// and the first matching base wins.
        /// </summary>
        private List<Vector3> GetRingPos(VirusBase myVirus, VirusBase end, List<Vector3> routePos)
        {
            List<Vector3> list = new List<Vector3>();
            for (int i = 0; i < routePos.Count; i++)
            {
                bool isOutside = true;
                foreach (VirusBase virusBase in SimpleSingleton<VirusPlayingData>.Instance.AllVirusBases.Values)
                {
                    if (virusBase.Index != myVirus.Index && virusBase.Index != end.Index && Vector3.Distance(this.VirusGame.InverseTransformPoint(virusBase.transform.position), routePos[i]) <= virusBase.Radius)
                    {
                        int endIndex = -1;
                        List<Vector3> inside = this.CheckHaveNearCount(routePos, virusBase, i, ref endIndex);
                        if (inside.Count > 1)
                        {
                            // Moving i to the run's last index lets the for-loop continue with the
                            // first point past that base.
                            if (endIndex > 0 && endIndex < routePos.Count)
                            {
                                Debug.Log("多个点在圆内：" + (endIndex - i + 1));
                                while (i < endIndex)
                                {
                                    i++;
                                }
                            }
                            List<Vector3> lineByTwoSpotAndCenter = this.GetNewSpotWithTwo(virusBase, inside);
                            list.AddRange(lineByTwoSpotAndCenter);
                        }
                        else
                        {
                            Debug.Log("只有一个点在圆内-直接取和圆上交点");
                            Vector3 item = this.GetCircularSpot(virusBase, routePos[i]);
                            list.Add(item);
                        }
                        isOutside = false;
                        break;
                    }
                }
                if (isOutside)
                {
                    list.Add(routePos[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the run of points strictly inside the base, starting at startIndex. endIndex
        /// stays -1 when startIndex itself is on or outside the rim.
        /// </summary>
        private List<Vector3> CheckHaveNearCount(List<Vector3> routePos, VirusBase nearVirus, int startIndex, ref int endIndex)
        {
            List<Vector3> list = new List<Vector3>();
            if (startIndex < 0 || startIndex >= routePos.Count)
            {
                return list;
            }
            for (int i = startIndex; i < routePos.Count; i++)
            {
                if (Vector3.Distance(this.VirusGame.InverseTransformPoint(nearVirus.transform.position), routePos[i]) >= nearVirus.Radius)
                {
                    break;
                }
                list.Add(routePos[i]);
                endIndex = i;
            }
            return list;
        }

        /// <summary>
        /// Keeps the bearing from the base centre to spot and sets its length to the radius.
        /// </summary>
        private Vector3 GetCircularSpot(VirusBase virus, Vector3 spot)
        {
            Vector3 center = this.VirusGame.InverseTransformPoint(virus.transform.position);
            center.z = 0f;
            double radian = SimpleSingleton<VirusTools>.Instance.GetAngle(center, spot) / 180.0 * Math.PI;
            double addY = virus.Radius * Math.Sin(radian);
            double addX = virus.Radius * Math.Cos(radian);
            return new Vector3((float)(virus.transform.localPosition.x + addX), (float)(virus.transform.localPosition.y + addY), 0f);
        }

        /// <summary>
        /// GetRingPos only calls this with two or more points, so the null returns do not reach its
        /// AddRange from there.
        /// </summary>
        private List<Vector3> GetNewSpotWithTwo(VirusBase nearVirus, List<Vector3> inside)
        {
            if (inside == null || inside.Count < 2)
            {
                Debug.Log("GetNewSpotWithTwo-inside-null");
                return null;
            }
            if (nearVirus == null)
            {
                Debug.Log("GetNewSpotWithTwo-nearVirus-null");
                return null;
            }
            return this.GetLineByTwoSpotAndCenter(nearVirus, this.GetCircularSpot(nearVirus, inside[0]), this.GetCircularSpot(nearVirus, inside[inside.Count - 1]));
        }

        /// <summary>
        /// The angle is stepped by 20 degrees before each point, so the arc starts one step after
        /// oneSpot and can end up to 20 degrees beyond twoSpot.
        /// </summary>
        private List<Vector3> GetLineByTwoSpotAndCenter(VirusBase virus, Vector3 oneSpot, Vector3 twoSpot)
        {
            List<Vector3> list = new List<Vector3>();
            float oneAngle = SimpleSingleton<VirusTools>.Instance.GetAngle(virus.transform.localPosition, oneSpot);
            float twoAngle = SimpleSingleton<VirusTools>.Instance.GetAngle(virus.transform.localPosition, twoSpot);
            bool isAnticlockwise = this.GetAngle(ref oneAngle, ref twoAngle);
            if (oneAngle == twoAngle)
            {
                list.Add(oneSpot);
                return list;
            }
            if (isAnticlockwise)
            {
                while (oneAngle <= twoAngle)
                {
                    oneAngle += 20f;
                    double radian = oneAngle / 180.0 * Math.PI;
                    double addY = virus.Radius * Math.Sin(radian);
                    double addX = virus.Radius * Math.Cos(radian);
                    Vector3 item = new Vector3((float)(virus.transform.localPosition.x + addX), (float)(virus.transform.localPosition.y + addY), 0f);
                    list.Add(item);
                }
            }
            else
            {
                while (oneAngle >= twoAngle)
                {
                    oneAngle -= 20f;
                    double radian = oneAngle / 180.0 * Math.PI;
                    double addY = virus.Radius * Math.Sin(radian);
                    double addX = virus.Radius * Math.Cos(radian);
                    Vector3 item = new Vector3((float)(virus.transform.localPosition.x + addX), (float)(virus.transform.localPosition.y + addY), 0f);
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns true when the angle should rise (anticlockwise). Mixed signs whose gap through 0
        /// exceeds 180 get 360 added to the negative one so the arc crosses 180; for example, 170
        /// and -170 become 170 and 190.
        /// </summary>
        private bool GetAngle(ref float _one, ref float _two)
        {
            if (_one >= 0f && _two >= 0f)
            {
                return _one < _two;
            }
            if (_one < 0f && _two < 0f)
            {
                return _one < _two;
            }
            if (_one >= 0f && _two < 0f)
            {
                if (_one + Mathf.Abs(_two) > 180f)
                {
                    _two += 360f;
                    return true;
                }
                return false;
            }
            else
            {
                // Reached with _one negative and _two zero or above; a _two of exactly 0 is logged
                // as an error and treated as anticlockwise with no wrapping.
                if (_one >= 0f || _two <= 0f)
                {
                    Debug.LogError("GetAngle-_one:" + _one + "-_two:" + _two);
                    return true;
                }
                if (_two + Mathf.Abs(_one) > 180f)
                {
                    _one += 360f;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Read by GetEqualIdHave to total a user's walking units.
        /// </summary>
        private List<UnitsWalkInfo> UnitsWalkInfoList = new List<UnitsWalkInfo>();

        /// <summary>
        /// Live group objects in creation order, driven and pruned in FixedUpdate.
        /// </summary>
        private List<GameObject> virusUnitsObjList = new List<GameObject>();

        private Vector3 velocity = Vector3.zero;

        private float speed = 100f;

        /// <summary>
        /// The game root; the route helpers measure base positions in its space.
        /// </summary>
        private Transform VirusGame;

        /// <summary>
        /// The last Index handed out by ShowMoveAction.
        /// </summary>
        private long index;

        /// <summary>
        /// The template group object cloned by ShowMoveAction.
        /// </summary>
        private GameObject Units;

        /// <summary>
        /// Indices of groups whose units have all landed, waiting to be destroyed in the next
        /// FixedUpdate.
        /// </summary>
        private List<long> VirusUnitsReachingList = new List<long>();
    }
}
