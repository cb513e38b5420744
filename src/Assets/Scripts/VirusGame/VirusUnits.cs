/*
 * Moves one group of virus units from a start base to a target base and hands their load over when
 * they arrive. SetInfo splits the sent count into small chunks and clones one unit per chunk from
 * the template chosen by corIndex. It turns each unit toward the target and plans a waypoint route
 * that bends around any other base in the way. The owning panel calls MoveAction once per physics
 * step, and each unit walks its waypoints with growing speed, delivers its chunk through
 * NewUnitsArrival and is destroyed. When the last unit lands, the group reports its Index to the
 * panel, which later calls Reaching to destroy the group object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VirusGame
{
    public class VirusUnits : MonoBehaviour
    {
        private void Awake()
        {
            // The parent's parent is used as the shared coordinate space for route planning;
            // ShowMoveAction places group clones under the panel, and the panel's own parent is
            // the game root.
            this.VirusGame = this.transform.parent.parent;
            // The five item children are unit templates picked by corIndex 1 to 5 in Create; each
            // must exist, or Find returns null and the .gameObject access throws.
            this.item1 = this.transform.Find("item1").gameObject;
            this.item2 = this.transform.Find("item2").gameObject;
            this.item3 = this.transform.Find("item3").gameObject;
            this.item4 = this.transform.Find("item4").gameObject;
            this.item5 = this.transform.Find("item5").gameObject;
            this.point = this.transform.Find("point").gameObject;
        }

        /// <summary>
        /// Advances every unit in the group by one step. A unit within 1 unit of its current
        /// waypoint moves on to the next one; after its last waypoint it is removed, destroyed and
        /// its chunk delivered.
        /// </summary>
        public void MoveAction()
        {
            if (this.WalkInfos.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < this.WalkInfos.Count; i++)
            {
                ObjWalkInfo walkInfo = this.WalkInfos[i];
                if (Vector3.Distance(walkInfo.walkPos[walkInfo.walkIndex], walkInfo.obj.transform.localPosition) <= 1f)
                {
                    if (walkInfo.walkIndex < walkInfo.walkPos.Count)
                    {
                        walkInfo.walkIndex++;
                    }
                    if (walkInfo.walkIndex >= walkInfo.walkPos.Count)
                    {
                        // Removing at i and then stepping i back keeps the loop from skipping the
                        // element that shifts into slot i.
                        this.WalkInfos.RemoveAt(i);
                        UnityEngine.Object.Destroy(walkInfo.obj);
                        this.OneReaching(walkInfo);
                        i--;
                        if (this.WalkInfos.Count == 0)
                        {
                            // The panel only queues this Index; destroying the group here would
                            // change the list the panel is looping over in FixedUpdate, so removal
                            // waits for its next step.
                            SimpleSingleton<VirusApp>.Instance.VirusUnitsPanelScript.VirusUnitsReaching(this.Index);
                            return;
                        }
                        continue;
                    }
                }
                // MoveTowards never overshoots, so a unit lands exactly on the waypoint once its
                // step covers the remaining gap. Because this runs from FixedUpdate,
                // Time.deltaTime gives the fixed step length.
                walkInfo.obj.transform.localPosition = Vector3.MoveTowards(walkInfo.obj.transform.localPosition, walkInfo.walkPos[walkInfo.walkIndex], walkInfo.speed * Time.deltaTime);
                // Each call adds 0.1 plus a bonus from the sending player's speed: above 1 the
                // bonus is speed/100, capped at 0.2. For example, speed 15 adds 0.25 per step and
                // speed 50 adds 0.3.
                float extra = 0f;
                if (this.speed > 1f)
                {
                    extra = this.speed / 100f;
                    if (extra >= 0.2f)
                    {
                        extra = 0.2f;
                    }
                }
                walkInfo.speed += 0.1f + extra;
            }
        }

        /// <summary>
        /// Returns -1 once every unit has landed, so the panel's GetAllUserid, which keeps only ids
        /// above 0, stops counting this group.
        /// </summary>
        public int GetUserId()
        {
            if (this.WalkInfos == null || this.WalkInfos.Count <= 0)
            {
                return -1;
            }
            return this.userId;
        }

        /// <summary>
        /// Index names the spawned units and is the key the panel uses to find this group when it
        /// reports arrival; it must be set before SetInfo.
        /// </summary>
        public void Init(long _index)
        {
            this.UnitsIndex = _index;
            this.Index = _index;
        }

        /// <summary>
        /// Resolves the start and target bases from the indices in the info, copies the owner id
        /// and player speed from the start base, then spawns the units.
        /// </summary>
        public void SetInfo(VirusUnitsInfo _info)
        {
            this.UnitsInfo = _info;
            this.start = SimpleSingleton<VirusPlayingData>.Instance.GetVirusBaseByIndex(this.UnitsInfo.Index);
            this.userId = this.start.userId;
            this.speed = this.start.playerInfo.Speed;
            this.end = SimpleSingleton<VirusPlayingData>.Instance.GetVirusBaseByIndex(this.UnitsInfo.TargetIndex);
            this.Create(this.GetCount(_info.Count), _info.Cor, this.end.transform.position);
        }

        /// <summary>
        /// Delivers one unit's chunk: the message carries the group's owner and start index with
        /// that unit's carryCount, so a group of 5 arrives as three messages of 2, 2 and 1.
        /// </summary>
        public void OneReaching(ObjWalkInfo walkInfo)
        {
            VirusUnitsInfo virusUnitsInfo = new VirusUnitsInfo();
            virusUnitsInfo.UserId = this.UnitsInfo.UserId;
            virusUnitsInfo.Index = this.UnitsInfo.Index;
            virusUnitsInfo.Count = walkInfo.carryCount;
            this.end.NewUnitsArrival(virusUnitsInfo);
        }

        /// <summary>
        /// Destroys the whole group object together with any unit clones still parented to it; the
        /// panel calls this after the arrival report.
        /// </summary>
        public void Reaching()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }

        /// <summary>
        /// Splits count into chunks of at most baseCount (2): 5 gives [2, 2, 1], 4 gives [2, 2] and
        /// 1 gives [1]. Zero or less gives an empty list, so no units spawn and MoveAction returns
        /// at once on every call without reporting arrival.
        /// </summary>
        private List<int> GetCount(int count)
        {
            List<int> list = new List<int>();
            while (count > this.baseCount)
            {
                list.Add(this.baseCount);
                count -= this.baseCount;
            }
            if (count > 0)
            {
                list.Add(count);
            }
            return list;
        }

        /// <summary>
        /// corIndex must be 1 to 5; any other value leaves unit null, and the SetParent call then
        /// throws.
        /// </summary>
        private void Create(List<int> _countList, int corIndex, Vector3 target)
        {
            int radius = (int)this.start.Radius;
            for (int i = 0; i < _countList.Count; i++)
            {
                // Scatters each unit around the start base's centre within half of its radius,
                // flattened to z 0.
                Vector3 startPos = this.start.transform.localPosition + this.GetRandomPos(radius);
                startPos.z = 0f;
                GameObject unit = null;
                if (corIndex == 1)
                {
                    unit = UnityEngine.Object.Instantiate<GameObject>(this.item1);
                }
                else if (corIndex == 2)
                {
                    unit = UnityEngine.Object.Instantiate<GameObject>(this.item2);
                }
                else if (corIndex == 3)
                {
                    unit = UnityEngine.Object.Instantiate<GameObject>(this.item3);
                }
                else if (corIndex == 4)
                {
                    unit = UnityEngine.Object.Instantiate<GameObject>(this.item4);
                }
                else if (corIndex == 5)
                {
                    unit = UnityEngine.Object.Instantiate<GameObject>(this.item5);
                }
                unit.transform.SetParent(base.transform);
                unit.transform.localPosition = startPos;
                unit.transform.localScale = Vector3.one;
                unit.transform.localRotation = Quaternion.Euler(Vector3.zero);
                // The angle from the tools is in degrees, as the later /180*PI conversions show;
                // GetUnitAngle turns it into the z rotation applied next.
                double angle = SimpleSingleton<VirusTools>.Instance.GetAngle(unit.transform.localPosition, this.end.transform.localPosition);
                float ang = this.GetUnitAngle(unit.transform.position, this.end.transform.position, (float)angle);
                unit.transform.localRotation = Quaternion.Euler(0f, 0f, ang);
                unit.name = "VirusUnits-Item_" + this.Index + "_" + i;
                unit.SetActive(true);
                // The route is planned after the unit is placed, because GetRouteList starts from
                // the unit's own position.
                List<Vector3> route = this.GetMoveRoute(this.start, this.end, unit);
                this.WalkInfos.Add(new ObjWalkInfo(unit, route, _countList[i]));
                this.UseItems.Add(unit);
            }
        }

        /// <summary>
        /// Turns a bearing into a z rotation. The three negative cases listed are wrapped by adding
        /// 360, so -30 becomes 330. A negative angle with start left of and below end stays
        /// negative and gives 0. Otherwise the result is angle - 90, which points the unit's local
        /// up axis along the bearing: 330 gives 240 and 90 gives 0.
        /// </summary>
        private float GetUnitAngle(Vector3 start, Vector3 end, float angle)
        {
            if (angle < 0f)
            {
                if (start.x > end.x && start.y < end.y)
                {
                    angle = 360f + angle;
                }
                else if (start.x < end.x && start.y > end.y)
                {
                    angle = 360f - Math.Abs(angle);
                }
                else if (start.x > end.x && start.y > end.y)
                {
                    angle = 360f - Math.Abs(angle);
                }
            }
            float result = 0f;
            if (angle <= 90f && angle >= 0f)
            {
                result = angle - 90f;
            }
            else if (angle > 90f && angle <= 180f)
            {
                result = angle - 90f;
            }
            else if (angle > 180f && angle <= 270f)
            {
                result = angle - 90f;
            }
            else if (angle > 270f && angle <= 360f)
            {
                result = angle - 90f;
            }
            return result;
        }

        /// <summary>
        /// Each axis gets an offset from 0 to radius/2 - 1, since the int Range excludes the upper
        /// bound, with its sign picked by an even/odd draw; radius 40 gives offsets from -19 to 19.
        /// </summary>
        private Vector3 GetRandomPos(int radius)
        {
            int x = UnityEngine.Random.Range(0, radius / 2);
            int y = UnityEngine.Random.Range(0, radius / 2);
            bool isPositiveX = UnityEngine.Random.Range(0, 100) % 2 == 0;
            bool isPositiveY = UnityEngine.Random.Range(0, 100) % 2 == 0;
            return new Vector3(isPositiveX ? x : -x, isPositiveY ? y : -y, 0f);
        }

        private List<Vector3> GetMoveRoute(VirusBase start, VirusBase end, GameObject unit)
        {
            return this.GetRouteList(start, end, unit);
        }

        /// <summary>
        /// Builds a straight route to the target's rim. Distance is measured in the game root's
        /// space, minus the target radius, and waypoints go every 50 units along that bearing from
        /// the unit's local position, plus a final point at the full distance. A gap of 180 gives
        /// points at 50, 100, 150 and 180; a gap of 50 or less gives only the final point.
        /// </summary>
        public List<Vector3> GetRouteList(VirusBase myVirus, VirusBase end, GameObject unit)
        {
            Vector3 startPos = this.VirusGame.InverseTransformPoint(unit.transform.position);
            Vector3 endPos = this.VirusGame.InverseTransformPoint(end.transform.position);
            startPos.z = 0f;
            endPos.z = 0f;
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
        /// Replaces waypoints that fall inside a base other than the start or target with points on
        /// that base's circle, and the first base found to contain a point wins. Two or more
        /// consecutive inside points collapse into an arc between their rim projections. A lone
        /// inside point is pushed out to the rim, and points outside every base are kept.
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
                            // Moving i to the last inside point lets the for-loop's i++ resume
                            // just past the run: a run at 3, 4 and 5 leaves i at 5, so point 6 is
                            // checked next.
                            if (endIndex > 0 && endIndex < routePos.Count)
                            {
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
        /// Collects the consecutive points from startIndex that lie strictly inside nearVirus and
        /// sets endIndex to the last of them. A point exactly on the rim passes GetRingPos's &lt;=
        /// test but stops this loop at once, so the list comes back empty and the caller takes the
        /// single-point branch.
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
        /// Projects spot onto the circle of virus by keeping the bearing from the centre to spot
        /// and setting the length to the radius.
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
        /// Returns the arc between the rim projections of the first and last inside points.
        /// GetRingPos only calls this with two or more points and a found base, so the null returns
        /// are not reached from there.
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
        /// Samples the circle in 20-degree steps from oneSpot toward twoSpot, in the direction
        /// GetAngle picks. The angle is stepped before each point, so oneSpot itself is left out
        /// and the last point can lie up to 20 degrees past twoSpot. Going anticlockwise from 10 to
        /// 55 gives points at 30, 50 and 70, and equal angles give just oneSpot.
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
        /// Picks the shorter way round between two signed bearings and returns true when the angle
        /// should rise (anticlockwise). With the same sign, the smaller one goes first. With mixed
        /// signs whose gap through 0 exceeds 180, the negative one gets 360 added so the arc can
        /// cross 180: for 170 and -170, _two becomes 190 and the arc runs from 170 to 190.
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
                if (_one >= 0f || _two < 0f)
                {
                    Debug.LogError("GetAngle-_one:" + _one + "-_two:" + _two);
                    return true;
                }
                // This branch is reached with _one negative and _two zero or above. For -170 and
                // 170, _one becomes 190 and the arc runs clockwise down to 170.
                if (_two + Mathf.Abs(_one) > 180f)
                {
                    _one += 360f;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Set by SetInfo; OneReaching copies its owner and start index, and the panel reads it in
        /// GetEqualIdHave.
        /// </summary>
        public VirusUnitsInfo UnitsInfo;

        /// <summary>
        /// Base centres and distances for route planning are measured in this transform's space.
        /// </summary>
        private Transform VirusGame;

        private GameObject item1;

        private GameObject item2;

        private GameObject item3;

        private GameObject item4;

        private GameObject item5;

        /// <summary>
        /// The base the group leaves from; its Radius sets how widely the units are scattered when
        /// they spawn.
        /// </summary>
        public VirusBase start;

        /// <summary>
        /// The target base, which receives each unit's chunk through NewUnitsArrival.
        /// </summary>
        public VirusBase end;

        /// <summary>
        /// Group id from the panel's counter, matched against the panel's reaching queue.
        /// </summary>
        public long Index;

        private GameObject point;

        /// <summary>
        /// The sending player's speed, copied in SetInfo; it only feeds the acceleration bonus in
        /// MoveAction.
        /// </summary>
        private float speed = 1f;

        /// <summary>
        /// Holds every spawned unit clone; entries stay in it after MoveAction destroys them.
        /// </summary>
        private List<GameObject> UseItems = new List<GameObject>();

        private long UnitsIndex = -1L;

        /// <summary>
        /// Owner id taken from the start base; it is -1 until SetInfo runs.
        /// </summary>
        public int userId = -1;

        /// <summary>
        /// One entry per unit still walking, removed one by one as units land.
        /// </summary>
        private List<ObjWalkInfo> WalkInfos = new List<ObjWalkInfo>();

        /// <summary>
        /// The largest chunk one unit carries, used by GetCount.
        /// </summary>
        private int baseCount = 2;
    }
}
