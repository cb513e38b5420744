/*
 * Runs one base on the game board. The base holds a unit count, an owner, a colour and one of four
 * birth attributes, and it draws its ring, its count text and a direction line. Awake and SetInfo
 * set up the child objects once and reset the base for play. ChangeUser sets the owner and the
 * breed bonus. NewUnitsArrival either adds arriving units or fights them, weighing the attacker's
 * strength against the defender's defence. The pointer handlers and LineFollow/LinePointTo drive
 * ChangeSelectType, which queues nested state requests, and they coordinate selection with other
 * bases through the shared VirusPlayingData singleton.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VirusGame
{
    public class VirusBase : MonoBehaviour
    {
        /// <summary>
        /// Stays -1 until SetInfo runs. It is then the base's identity in Info.Index, in MoveTo and
        /// in VirusPlayingData.MoveToOne.
        /// </summary>
        public int Index = -1;
        /// <summary>
        /// -1 after SetInfo means unowned. NewUnitsArrival treats only values above zero as owned
        /// by a player, and ChangeColor hides colorObj0 only when this is exactly -1.
        /// </summary>
        public int userId = -1;
        private Transform VirusGame;
        public int Count;

        /// <summary>
        /// SetInfo sets this to Radius + 10. The ring, the line's start point and the colour
        /// sprites all use this larger radius.
        /// </summary>
        private float RingRadius = 1f;
        public float Radius = 1;
        /// <summary>
        /// Init replaces this object and SetInfo fills in its fields; GetVirusInfo hands this
        /// object out.
        /// </summary>
        private VirusBaseInfo Info = new VirusBaseInfo();
        public GameObject circleCenter;
        private GameObject Ring;
        private GameObject dotGetPos;
        private Image line;
        private Image ThisImg;
        private Text CountTxt;
        /// <summary>
        /// SetInfo sets this to null, so GetCount, which reads playerInfo.Defense, depends on
        /// ChangeUser having set an owner. NewUnitsArrival calls GetCount only when userId &gt; 0.
        /// </summary>
        public PlayerInfo playerInfo = new PlayerInfo();

        /// <summary>
        /// Mirrors whether the Choose state is active; LineFollow does nothing unless it is true.
        /// </summary>
        private bool isChoose = false;
        private bool isOperate = false;
        public GameObject IsMeObj;

        public int CorIndex = 0;

        public AttributeType A_Type = AttributeType.Null;
        /// <summary>
        /// Set while ChangeSelectType is running, so that nested calls are queued in waitChangeType
        /// instead of running at once.
        /// </summary>
        private bool isChangeType;
        /// <summary>
        /// The states currently applied. Above can sit alongside Operate, while Choose and None
        /// replace the whole list.
        /// </summary>
        private System.Collections.Generic.List<SelectType> selectType = new System.Collections.Generic.List<SelectType>();
        private System.Collections.Generic.List<SelectType> waitChangeType = new System.Collections.Generic.List<SelectType>();

        private bool isInit;
        private int _time;
        /// <summary>
        /// Set by ChangeUser when the effective breed is above 1; UpdateBreed adds extra units only
        /// in that case.
        /// </summary>
        private bool isHigherBreed;
        private float extraBreedRate;
        private float extraBreedCount;

        private GameObject SpeedObj;
        private GameObject DefenseObj;
        private GameObject StrengthObj;
        private GameObject BreedObj;

        /// <summary>
        /// One sprite per owner colour index; ChangeColor switches colorObj1 to colorObj5 by index.
        /// </summary>
        private GameObject colorObj0;
        private GameObject colorObj1;
        private GameObject colorObj2;
        private GameObject colorObj3;
        private GameObject colorObj4;
        private GameObject colorObj5;

        /// <summary>
        /// Init has a guard, so SetInfo can safely call it as well, even if SetInfo runs before
        /// Awake.
        /// </summary>
        void Awake()
        {
            Init();
        }

        private void Init()
        {
            if (isInit) { return; }
            isInit = true;

            // The grandparent is the board space; every position, distance and angle in this class
            // is taken in its local coordinates.
            VirusGame = transform.parent.parent;
            colorObj0 = transform.Find("virus0").gameObject;
            colorObj1 = transform.Find("virus1").gameObject;
            colorObj2 = transform.Find("virus2").gameObject;
            colorObj3 = transform.Find("virus3").gameObject;
            colorObj4 = transform.Find("virus4").gameObject;
            colorObj5 = transform.Find("virus5").gameObject;

            IsMeObj = transform.Find("isme").gameObject;
            line = transform.Find("line").GetComponent<Image>();
            Ring = transform.Find("ring").gameObject;
            circleCenter = transform.Find("ring/circleCenter").gameObject;
            dotGetPos = transform.Find("ring/dotGetPos").gameObject;

            SpeedObj = transform.Find("attribute/Speed").gameObject;
            DefenseObj = transform.Find("attribute/Defense").gameObject;
            StrengthObj = transform.Find("attribute/Strength").gameObject;
            BreedObj = transform.Find("attribute/Breed").gameObject;

            CountTxt = transform.Find("CountTxt").GetComponent<Text>();
            Info = new VirusBaseInfo();
            // Stores the ring centre in board coordinates once, at setup.
            Info.RelativePos = VirusGame.InverseTransformPoint(circleCenter.transform.position);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="index"></param>
        /// <param name="_radius"></param>
        /// <param name="max"></param>
        /// <param name="attribute"></param>
        public void SetInfo(int index, float _radius, int max, int attribute)
        {
            Init();

            this.Index = index;
            this.Radius = _radius;
            // The ring sits 10 units outside the body. For example, Radius 30 gives RingRadius 40,
            // so the ring is 80 wide and the body 60.
            this.RingRadius = _radius + 10;
            this.Count = 0;
            this.userId = -1;
            this.RefreshCountTxt();
            // Resets to a neutral, empty base. Count 0 makes RefreshCountTxt show an empty label.
            this.playerInfo = null;
            this.A_Type = (AttributeType)attribute;

            this.ShowBaseAttribute();
            // Only the birth attribute's icon is shown; this overload has no body.
            this.ShowAttribute(this.A_Type, this.Radius + 1);

            transform.GetComponent<RectTransform>().sizeDelta = new Vector2(Radius * 2, Radius * 2);
            Ring.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(RingRadius * 2, RingRadius * 2);
            // Places the local-player marker on the body's top edge.
            IsMeObj.transform.localPosition = new Vector3(0, Radius, 0);
            // The colour sprites take the ring's size, not the body's.
            this.SetColorAndSize(RingRadius);

            this.Info.MaxCount = max;
            this.Info.Index = this.Index;
            this.Info.Radius = this.Radius;
            this.Info.RingRadius = this.RingRadius;

            CountTxt.text = "";
        }
        /// <summary>
        /// 显示出生属性
        /// </summary>
        private void ShowBaseAttribute()
        {
            // At most one icon is active; AttributeType.Null hides all four.
            transform.Find("attribute/Speed").gameObject.SetActive(A_Type == AttributeType.Speed);
            transform.Find("attribute/Defense").gameObject.SetActive(A_Type == AttributeType.Defense);
            transform.Find("attribute/Strength").gameObject.SetActive(A_Type == AttributeType.Strength);
            transform.Find("attribute/Breed").gameObject.SetActive(A_Type == AttributeType.Breed);
        }

        public void ChangeUser(PlayerInfo player, int _Count)
        {
            // A null player is logged and ignored, so the owner and colour stay unchanged.
            if (player == null) { Debug.LogError("ChangeUser-player=null"); return; }
            // A zero count is only logged. The existing Count is then kept, because the assignment
            // below needs a count above zero.
            if (_Count == 0) { Debug.LogError($"ChangeUser-_Count=0:{player.Id}"); }

            // This runs before userId is reassigned, so ChangeColor sees the previous owner.
            ChangeColor(player.Cor);
            this.userId = player.Id;
            playerInfo = player;
            // The marker is shown only when the new owner is the local player.
            IsMeObj.SetActive(this.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID);

            if (_Count > 0) { this.Count = _Count; RefreshCountTxt(); }

            // A Breed-attribute base adds 5 to the owner's breed. The extra-breed rate is
            // breed/20, capped at 1. For example, breed 3 on a Breed base gives 8, so the rate is
            // 0.4; breed 25 gives 1.
            var playerBreed = playerInfo.Breed;
            if (A_Type == AttributeType.Breed) { playerBreed += 5; }
            this.isHigherBreed = playerBreed > 1;
            // Resetting the accumulator means a fraction left over from the previous owner is not
            // carried over.
            this.extraBreedCount = 0;
            if (isHigherBreed)
            {
                if (playerBreed >= 20) { extraBreedRate = 1; }
                else if (playerBreed >= 0) { extraBreedRate = playerBreed / 20f; }
                else { extraBreedRate = 0; }
            }
            else
            {
                this.extraBreedCount = 0;
                this.extraBreedRate = 0;
            }
        }
        /// <summary>
        /// 接收其他据点移动过来的星球
        /// </summary>
        /// <param name="info"></param>
        public void NewUnitsArrival(VirusUnitsInfo info)
        {
            // Covers reinforcement, and also units whose UserId equals the base's current userId,
            // such as -1 on both sides.
            if (info.UserId == this.userId) // 如果属于自己 或为野生据点
            {
                this.Count += info.Count;
                RefreshCountTxt();
            }
            else  // 如果是敌人的据点
            {
                var attackCount = info.Count;
                var _PlayingData = SimpleSingleton<VirusPlayingData>.Instance;
                var startUser = _PlayingData.GetPlayer(info.UserId);

                // Owned bases fight; any other base, such as a neutral one, is taken outright by
                // all the arriving units, and its old count is discarded.
                if (userId > 0)
                {
                    var startBase = _PlayingData.GetVirusBaseByIndex(info.Index);

                    // A result of zero or more means the defender holds with that many units; a
                    // zero leaves the defender in place with an empty base.
                    int countResult = GetCount(startBase, startUser, Count, info.Count);
                    if (countResult >= 0)
                    {
                        this.Count = countResult;
                        RefreshCountTxt();
                        bool checkIsVsLost = false;
                        // The defeat check runs only when the local player was the attacker.
                        if (info.UserId == SimpleSingleton<VirusData>.Instance.User.PlayerID) { checkIsVsLost = _PlayingData.CheckRealPlayerIsLost(); }
                        _PlayingData.CheckGameOver($"{this.userId}-NewUnitsArrival-", checkIsVsLost);
                    }
                    else
                    {
                        // A negative result is the attacker's surplus. For example, 10 defenders
                        // hit by an adjusted 12 gives -2, so the attacker takes the base with 2
                        // units.
                        this.Count = Math.Abs(countResult);
                        // The old owner is saved before ChangeUser overwrites userId, so the base
                        // can be removed from that owner's list.
                        var oldPlayer = userId;
                        ChangeUser(startUser, this.Count);
                        // The base is removed from the loser's list before it is added to the
                        // winner's.
                        _PlayingData.ChangeHaveBase(oldPlayer, this, false);

                        this.userId = info.UserId;
                        _PlayingData.ChangeHaveBase(info.UserId, this, true);
                    }
                }
                else
                {
                    this.Count = attackCount;
                    ChangeUser(startUser, this.Count);
                    this.userId = info.UserId;
                    _PlayingData.ChangeHaveBase(info.UserId, this, true);
                }
            }
        }
        /// <summary>
        /// Returns the defender count minus the attack count scaled by 1 + rate. rate is (attacker
        /// Strength, +5 if the sending base has the Strength attribute, minus defender Defense, +5
        /// if this base has the Defense attribute) / 100, clamped to between -0.2 and 0.2. For
        /// example, with strength 13 and defence 3, rate is 0.1: 20 attackers count as 22, so 15
        /// defenders end at -7.
        /// </summary>
        private int GetCount(VirusBase startBase, PlayerInfo _Player, int oldCount, int newCount)
        {
            var oldAttribute = playerInfo.Defense;
            if (A_Type == AttributeType.Defense) { oldAttribute += 5; }

            var curAttribute = _Player.Strength;
            if (startBase.A_Type == AttributeType.Strength) { curAttribute += 5; }

            float rate = 0.1f;
            var dif = curAttribute - oldAttribute;

            if (dif >= 20) { rate = 0.2f; }
            else if (dif > -20) { rate = dif / 100f; }
            else { rate = -0.2f; }

            // The cast truncates, so 9 units at rate 0.15 give (int)10.35, which is 10.
            int addCount = (int)(newCount * (1 + rate));
            return oldCount - addCount;
        }
        #region 鼠标事件
        /// <summary>
        /// Only the local player's own base can start a drag; it sets the global drag flag and
        /// enters the Operate state.
        /// </summary>
        public void PointerDown(PointerEventData arg0)
        {
            if (userId == SimpleSingleton<VirusData>.Instance.User.PlayerID)
            {
                SimpleSingleton<VirusPlayingData>.Instance.IsChoose = true;
                ChangeSelectType(SelectType.Operate, 1);
            }
        }
        public void PointerUp(PointerEventData arg0)
        {
            // Releasing without an active drag just clears this base's highlight.
            if (!SimpleSingleton<VirusPlayingData>.Instance.IsChoose)
            {
                ChangeSelectType(SelectType.None, 17);
                return;
            }

            if (SimpleSingleton<VirusPlayingData>.Instance.IsChoose)
            {
                // With no target entered, the drag is cancelled for every base.
                if (SimpleSingleton<VirusPlayingData>.Instance.EnterVirusBases.Count <= 0)
                {
                    ChangeSelectType(SelectType.None, 2);
                    SimpleSingleton<VirusPlayingData>.Instance.CancelAllSelect();
                    return;
                }
                // With targets entered, VirusPlayingData.MoveToOne is called with this base's
                // Index.
                SimpleSingleton<VirusPlayingData>.Instance.MoveToOne(Index);
            }
        }
        public void PointerEnter(PointerEventData arg0)
        {
            // During a drag, hovering adds this base as a selection; the hover ring shows either
            // way.
            if (SimpleSingleton<VirusPlayingData>.Instance.IsChoose)
            {
                SimpleSingleton<VirusPlayingData>.Instance.SetSelect(this);
            }
            ChangeSelectType(SelectType.Above, 3);
        }
        public void PointerExit(PointerEventData arg0)
        {
            if (!SimpleSingleton<VirusPlayingData>.Instance.IsChoose)
            {
                ChangeSelectType(SelectType.None, 4);
                return;
            }

            // Leaving one's own base mid-drag switches it to Choose, which shows the direction
            // line. Leaving any other base drops it from the selection.
            if (SimpleSingleton<VirusData>.Instance.User.PlayerID == userId)
            {
                ChangeSelectType(SelectType.Choose, 16);
            }
            else
            {
                SimpleSingleton<VirusPlayingData>.Instance.CancelSelect(this);
            }
        }
        #endregion
        /// <summary>
        /// 改变样式
        /// </summary>
        /// <param name="_type"></param>
        public void ChangeSelectType(SelectType _type, int way)
        {
            // Calls made from inside a state change, for example through SetSelect or SetContain
            // callbacks, are queued and run in order after the current one finishes.
            if (isChangeType)
            {
                waitChangeType.Add(_type);
                return;
            }

            isChangeType = true;
            // A state that is already applied is skipped, but the queue is still drained.
            if (selectType.Contains(_type)) { ExecuteWaitChangeType(); return; }

            // None clears every flag and hides the ring and line. The line is also shrunk to a
            // near-zero size, so nothing is left drawn when it is shown again.
            if (_type == SelectType.None)
            {
                selectType.Clear();
                selectType.Add(_type);
                isChoose = false;
                isOperate = false;
                Ring.SetActive(false);
                line.gameObject.SetActive(false);
                line.GetComponent<RectTransform>().sizeDelta = new Vector2(0.01f, 0.01f);
            }
            else if (_type == SelectType.Above)
            {
                Ring.SetActive(true);
                line.gameObject.SetActive(false);
                selectType.Remove(SelectType.Choose);
                selectType.Remove(SelectType.None);
                selectType.Add(SelectType.Above);
            }
            else if (_type == SelectType.Choose)
            {
                // Choose is exclusive: it registers the base through SetContain and replaces all
                // other states.
                if (isChoose) { ExecuteWaitChangeType(); return; }
                isChoose = true;
                isOperate = false;
                SimpleSingleton<VirusPlayingData>.Instance.SetContain(this);
                Ring.SetActive(true);
                line.gameObject.SetActive(true);
                selectType.Clear();
                selectType.Add(SelectType.Choose);
            }
            else if (_type == SelectType.Operate)
            {
                if (isOperate) { ExecuteWaitChangeType(); return; }
                isOperate = true;
                isChoose = false;
                // Operate registers this base as a selection and hides the line while keeping the
                // ring.
                SimpleSingleton<VirusPlayingData>.Instance.SetSelect(this);
                Ring.SetActive(true);
                line.gameObject.SetActive(false);
                selectType.Remove(SelectType.Choose);
                selectType.Remove(SelectType.None);
                selectType.Add(SelectType.Operate);
            }
            ExecuteWaitChangeType();
        }

        private void ExecuteWaitChangeType()
        {
            // The guard is cleared before dequeuing, so the queued request runs for real. Each
            // call drains one entry, and the recursion drains the rest.
            isChangeType = false;
            if (waitChangeType.Count > 0)
            {
                var doChangeType = waitChangeType[0];
                waitChangeType.RemoveAt(0);
                ChangeSelectType(doChangeType, 6);
            }
        }

        #region 线的指向逻辑
        /// <summary>
        /// 显示介绍特殊据点
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowAttribute(bool isShow)
        {
            // Only writes a log line.
            Debug.Log(isShow + "显示介绍特殊据点" + this.A_Type);
        }
        public void LineFollow()
        {
            // Runs only while in the Choose state. A cursor back inside the body radius switches
            // to Operate, which hides the line.
            if (!isChoose) { return; }

            Vector3 worldPos = Vector3.zero;
            Vector3 centerPos = Vector3.zero;
            double angle = 0;
            var pos = GetRingSpot(RingRadius, true, ref worldPos, ref centerPos, ref angle);
            var distance = Vector3.Distance(centerPos, worldPos);

            if (distance <= Radius)
            {
                ChangeSelectType(SelectType.Operate, 7); return;
            }

            // The line starts on the ring in the cursor's direction and runs out to the cursor.
            // For example, with RingRadius 40 and the cursor 100 away, the line is 60 long.
            dotGetPos.transform.localPosition = pos;
            line.transform.position = dotGetPos.transform.position;
            line.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, (float)angle));
            line.GetComponent<RectTransform>().sizeDelta = new Vector2(distance - RingRadius, 5);
            // Skips a redundant state change once Choose is already in the list.
            if (selectType.Contains(SelectType.Choose)) { return; }
            ChangeSelectType(SelectType.Choose, 8);
        }
        /// <summary>
        /// Returns the point at distance _r from circleCenter, along the angle (in degrees) from
        /// the centre to the target. For example, 90° gives (cx, cy + _r). circleCenter and
        /// dotGetPos share the ring as parent, so the local result can be assigned straight to
        /// dotGetPos. With getPos false, the passed-in positions are used instead.
        /// </summary>
        private Vector3 GetRingSpot(float _r, bool getPos, ref Vector3 worldPos, ref Vector3 centerPos, ref double angle)
        {
            if (getPos)
            {
                var mousePos = Input.mousePosition;
                var world = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, 0));
                worldPos = VirusGame.InverseTransformPoint(world);
                centerPos = VirusGame.InverseTransformPoint(circleCenter.transform.position);
                // z is zeroed so that distances and angles are purely 2D.
                worldPos.z = 0; centerPos.z = 0;
            }


            angle = SimpleSingleton<VirusTools>.Instance.GetAngle(centerPos, worldPos);
            var addA = angle / 180 * Math.PI;
            var addY = _r * Math.Sin(addA);
            var addX = _r * Math.Cos(addA);
            var point = new Vector3((float)(circleCenter.transform.localPosition.x + addX), (float)(circleCenter.transform.localPosition.y + addY), 0);
            return point;
        }

        /// <summary>
        /// 连线指向另一个
        /// </summary>
        /// <param name="otherIndex"></param>
        /// <param name="endPos"></param>
        /// <param name="r_Radius"></param>
        public void LinePointTo(int otherIndex, Vector3 endPos, float r_Radius)
        {
            // endPos must be in board coordinates. The line spans only the gap between the two
            // rings; for example, centres 200 apart with rings of 40 and 50 give a length of 110.
            endPos.z = 0;
            var worldPos = VirusGame.InverseTransformPoint(circleCenter.transform.position);
            worldPos.z = 0;
            var angle = SimpleSingleton<VirusTools>.Instance.GetAngle(worldPos, endPos);
            var angle_A = angle / 180 * Math.PI;
            var _Y = RingRadius * Math.Sin(angle_A);
            var _X = RingRadius * Math.Cos(angle_A);
            var point = new Vector3((float)(circleCenter.transform.localPosition.x + _X), (float)(circleCenter.transform.localPosition.y + _Y), 0);
            dotGetPos.transform.localPosition = point;
            line.transform.position = dotGetPos.transform.position;
            line.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, (float)angle));
            var lineLength = Vector3.Distance(worldPos, endPos) - RingRadius - r_Radius;
            line.GetComponent<RectTransform>().sizeDelta = new Vector2(lineLength, 5);
            if (selectType.Contains(SelectType.Choose)) { return; }
            ChangeSelectType(SelectType.Choose, 9);
        }
        #endregion

        /// <summary>
        /// 返回数据
        /// </summary>
        /// <returns></returns>
        public VirusBaseInfo GetVirusInfo()
        {
            return Info;
        }
        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="_info"></param>
        /// <param name="isPlayer"></param>
        public void MoveTo(VirusBaseInfo _info, bool isPlayer)
        {
            // Integer division sends the smaller half: 7 units send 3 and keep 4, and a single
            // unit sends 0.
            var halfCount = Count / 2;
            this.Count -= halfCount;
            RefreshCountTxt();
            // The board panel animates the units, using Info.corIndex for their colour.
            SimpleSingleton<VirusApp>.Instance.VirusUnitsPanelScript.ShowMoveAction(userId, halfCount, Info.corIndex, this.Index, _info.Index);
        }

        /// <summary>
        /// 据点驻扎人数自增
        /// </summary>
        public void UpdateBreed()
        {
            // Below MaxCount the base grows by one per call, and at or above it shrinks by one.
            // With MaxCount 50 a full base alternates between 49 and 50, and bonus units above the
            // cap decay away.
            if (Count >= Info.MaxCount) { Count--; }
            else { Count++; }

            if (isHigherBreed)
            {
                // Fractional rates build up over calls. With rate 0.4 the totals go 0.4, 0.8, 1.2
                // (one extra unit, leaving 0.2), 0.6, 1.0 (another extra): two extra units every
                // five calls.
                extraBreedCount += extraBreedRate;
                if (extraBreedCount >= 1)
                {
                    extraBreedCount--;
                    Count++;
                }
            }
            RefreshCountTxt();
        }
        private void RefreshCountTxt()
        {
            // Counts of 0 and 1 show no number.
            if (Count > 1)
            {
                CountTxt.text = Count.ToString();
            }
            else
            {
                CountTxt.text = "";
            }
        }

        /// <summary>
        /// 展示属性
        /// </summary>
        /// <param name="type"></param>
        public void ShowAttribute(AttributeType type, float _radius)
        {
        }

        /// <summary>
        /// 是否已经是最大数量
        /// </summary>
        /// <returns></returns>
        public bool IsMaxCount()
        {
            // The 95% threshold means that with MaxCount 100, a count of 95 already reports as
            // full.
            if (Info == null) { return false; }
            return this.Count >= (Info.MaxCount * 0.95f);
        }

        public void SetColorAndSize(float radius)
        {
            // Every colour sprite gets the same diameter, so swapping colours never changes the
            // size.
            colorObj0.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(radius * 2, radius * 2);
            colorObj1.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(radius * 2, radius * 2);
            colorObj2.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(radius * 2, radius * 2);
            colorObj3.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(radius * 2, radius * 2);
            colorObj4.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(radius * 2, radius * 2);
            colorObj5.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(radius * 2, radius * 2);
        }

        /// <summary>
        /// 改变颜色
        /// </summary>
        /// <param name="corIndex"></param>
        public void ChangeColor(int corIndex)
        {
            CorIndex = corIndex;
            // Only an unowned base (-1) has colorObj0 turned off. A first capture through
            // ChangeUser meets this case, because userId still holds the -1 set by SetInfo.
            if (userId == -1)
            {
                colorObj0.SetActive(false);
            }
            // Indexes 1 to 5 show one sprite; any other value hides all five.
            colorObj1.SetActive(corIndex == 1);
            colorObj2.SetActive(corIndex == 2);
            colorObj3.SetActive(corIndex == 3);
            colorObj4.SetActive(corIndex == 4);
            colorObj5.SetActive(corIndex == 5);
            Info.corIndex = corIndex;
        }
    }
}
