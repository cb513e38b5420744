using System;
using System.Collections.Generic;
using UnityEngine;

namespace VirusGame
{
    public class VirusUnitsPanel : MonoBehaviour
    {
        private void Awake()
        {
            SimpleSingleton<VirusApp>.Instance.VirusUnitsPanelScript = this;
            this.VirusGame = this.transform.parent;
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
            List<long> list = new List<long>(this.VirusUnitsReachingList);
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < this.virusUnitsObjList.Count; j++)
                {
                    if (this.virusUnitsObjList[j].GetComponent<VirusUnits>().Index == list[i])
                    {
                        this.virusUnitsObjList[j].GetComponent<VirusUnits>().Reaching();
                        this.virusUnitsObjList.RemoveAt(j);
                        break;
                    }
                }
            }
            for (int k = 0; k < list.Count; k++)
            {
                for (int l = 0; l < this.VirusUnitsReachingList.Count; l++)
                {
                    if (this.VirusUnitsReachingList[l] == list[k])
                    {
                        this.VirusUnitsReachingList.Remove(list[k]);
                        break;
                    }
                }
            }
            if (this.virusUnitsObjList.Count <= 0)
            {
                return;
            }
            for (int m = 0; m < this.virusUnitsObjList.Count; m++)
            {
                this.virusUnitsObjList[m].GetComponent<VirusUnits>().MoveAction();
            }
        }

        public void VirusUnitsReaching(long index)
        {
            if (!this.VirusUnitsReachingList.Contains(index))
            {
                this.VirusUnitsReachingList.Add(index);
                return;
            }
            Debug.Log(string.Format("移动病毒单位{0}添加待移除缓存,已存在", index));
        }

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

        public void ShowMoveAction(int uid, int count, int corIndex, int startIndex, int endIndex)
        {
            GameObject gameObject = null;
            gameObject = UnityEngine.Object.Instantiate<GameObject>(this.Units);
            gameObject.transform.SetParent(base.transform);
            gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            gameObject.transform.localScale = Vector3.one;
            gameObject.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            gameObject.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            this.index += 1L;
            gameObject.name = "Units_" + this.index;
            VirusUnits virusUnits;
            if (gameObject.GetComponent<VirusUnits>())
            {
                virusUnits = gameObject.GetComponent<VirusUnits>();
            }
            else
            {
                virusUnits = gameObject.AddComponent<VirusUnits>();
            }
            virusUnits.Init(this.index);
            gameObject.SetActive(true);
            this.virusUnitsObjList.Add(gameObject);
            VirusUnitsInfo virusUnitsInfo = new VirusUnitsInfo();
            virusUnitsInfo.UserId = uid;
            virusUnitsInfo.Index = startIndex;
            virusUnitsInfo.TargetIndex = endIndex;
            virusUnitsInfo.Cor = corIndex;
            virusUnitsInfo.Count = count;
            virusUnits.SetInfo(virusUnitsInfo);
        }

        private List<Vector3> GetMoveRoute(VirusUnitsInfo _info, GameObject unit)
        {
            VirusBase virusBaseByIndex = SimpleSingleton<VirusPlayingData>.Instance.GetVirusBaseByIndex(_info.Index);
            VirusBase virusBaseByIndex2 = SimpleSingleton<VirusPlayingData>.Instance.GetVirusBaseByIndex(_info.TargetIndex);
            unit.transform.position = virusBaseByIndex.transform.position;
            return this.GetRouteList(virusBaseByIndex, virusBaseByIndex2, unit);
        }

        public List<Vector3> GetRouteList(VirusBase myVirus, VirusBase end, GameObject unit)
        {
            Debug.Log("GetRouteList");
            Vector3 position = myVirus.transform.position;
            Vector3 position2 = end.transform.position;
            Vector3 vector = this.VirusGame.InverseTransformPoint(position);
            Vector3 vector2 = this.VirusGame.InverseTransformPoint(position2);
            float num = Vector3.Distance(vector, vector2) - end.Radius;
            double num2 = (double)SimpleSingleton<VirusTools>.Instance.GetAngle(vector, vector2) / 180.0 * 3.1415926535897931;
            List<Vector3> list = new List<Vector3>();
            float num3 = 50f;
            while (num3 < num)
            {
                double num4 = (double)num3 * Math.Sin(num2);
                double num5 = (double)num3 * Math.Cos(num2);
                Vector3 item = new Vector3((float)((double)unit.transform.localPosition.x + num5), (float)((double)unit.transform.localPosition.y + num4), 0f);
                list.Add(item);
                num3 += 50f;
            }
            Vector3 item2 = new Vector3((float)((double)unit.transform.localPosition.x + (double)num * Math.Cos(num2)), (float)((double)unit.transform.localPosition.y + (double)num * Math.Sin(num2)), 0f);
            list.Add(item2);
            return new List<Vector3>(this.GetRingPos(myVirus, end, list));
        }

        private List<Vector3> GetRingPos(VirusBase myVirus, VirusBase end, List<Vector3> routePos)
        {
            List<Vector3> list = new List<Vector3>();
            for (int i = 0; i < routePos.Count; i++)
            {
                bool flag = true;
                foreach (VirusBase virusBase in SimpleSingleton<VirusPlayingData>.Instance.AllVirusBases.Values)
                {
                    if (virusBase.Index != myVirus.Index && virusBase.Index != end.Index && Vector3.Distance(this.VirusGame.InverseTransformPoint(virusBase.transform.position), routePos[i]) <= virusBase.Radius)
                    {
                        int num = -1;
                        List<Vector3> list2 = this.CheckHaveNearCount(routePos, virusBase, i, ref num);
                        if (list2.Count > 1)
                        {
                            if (num > 0 && num < routePos.Count)
                            {
                                Debug.Log("多个点在圆内：" + (num - i + 1));
                                while (i < num)
                                {
                                    int j = i;
                                    i = j + 1;
                                }
                            }
                            List<Vector3> lineByTwoSpotAndCenter = this.GetNewSpotWithTwo(virusBase, list2);
                            list.AddRange(lineByTwoSpotAndCenter);
                        }
                        else
                        {
                            Debug.Log("只有一个点在圆内-直接取和圆上交点");
                            Vector3 item = this.GetCircularSpot(virusBase, routePos[i]);
                            list.Add(item);
                        }
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    list.Add(routePos[i]);
                }
            }
            return list;
        }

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

        private Vector3 GetCircularSpot(VirusBase virus, Vector3 spot)
        {
            Vector3 vector = this.VirusGame.InverseTransformPoint(virus.transform.position);
            vector.z = 0f;
            double num = (double)SimpleSingleton<VirusTools>.Instance.GetAngle(vector, spot) / 180.0 * 3.1415926535897931;
            double num2 = (double)virus.Radius * Math.Sin(num);
            double num3 = (double)virus.Radius * Math.Cos(num);
            return new Vector3((float)((double)virus.transform.localPosition.x + num3), (float)((double)virus.transform.localPosition.y + num2), 0f);
        }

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

        private List<Vector3> GetLineByTwoSpotAndCenter(VirusBase virus, Vector3 oneSpot, Vector3 twoSpot)
        {
            List<Vector3> list = new List<Vector3>();
            float num = SimpleSingleton<VirusTools>.Instance.GetAngle(virus.transform.localPosition, oneSpot);
            float num2 = SimpleSingleton<VirusTools>.Instance.GetAngle(virus.transform.localPosition, twoSpot);
            bool angle = this.GetAngle(ref num, ref num2);
            if (num == num2)
            {
                list.Add(oneSpot);
                return list;
            }
            if (angle)
            {
                while (num <= num2)
                {
                    num += 20f;
                    double num3 = (double)num / 180.0 * 3.1415926535897931;
                    double num4 = (double)virus.Radius * Math.Sin(num3);
                    double num5 = (double)virus.Radius * Math.Cos(num3);
                    Vector3 item = new Vector3((float)((double)virus.transform.localPosition.x + num5), (float)((double)virus.transform.localPosition.y + num4), 0f);
                    list.Add(item);
                }
            }
            else
            {
                while (num >= num2)
                {
                    num -= 20f;
                    double num6 = (double)num / 180.0 * 3.1415926535897931;
                    double num7 = (double)virus.Radius * Math.Sin(num6);
                    double num8 = (double)virus.Radius * Math.Cos(num6);
                    Vector3 item2 = new Vector3((float)((double)virus.transform.localPosition.x + num8), (float)((double)virus.transform.localPosition.y + num7), 0f);
                    list.Add(item2);
                }
            }
            return list;
        }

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

        private List<UnitsWalkInfo> UnitsWalkInfoList = new List<UnitsWalkInfo>();

        private List<GameObject> virusUnitsObjList = new List<GameObject>();

        private Vector3 velocity = Vector3.zero;

        private float speed = 100f;

        private Transform VirusGame;

        private long index;

        private GameObject Units;

        private List<long> VirusUnitsReachingList = new List<long>();
    }
}
