/*
 * Builds the level's bases, runs the fixed-step game clock, and routes pointer input to bases on
 * this panel. InitCreateVirusBase clones the template, registers each base both here and in
 * VirusPlayingData, assigns bases to the user and robots, and then attaches the pointer listeners.
 * FixedUpdate steers the selection lines on every physics tick. Every 50 ticks it also advances
 * UseTime, breeds owned bases and runs robot checks. Pointer handlers find the base under the
 * pointer with a circle test in panel-local space and forward the event to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
namespace VirusGame
{
    public class VirusPanel : MonoBehaviour
    {
        /// <summary>
        /// Maps each base component to its clone. Hit-testing reads positions from these objects,
        /// so only bases created here can be picked.
        /// </summary>
        private Dictionary<VirusBase, GameObject> VirusBases = new Dictionary<VirusBase, GameObject>();
        private GameObject VirusBaseObj;
        /// <summary>
        /// Counts FixedUpdate ticks since the last slow update and is reset to 0 after reaching 50.
        /// </summary>
        private int _time = 0;
        private void Awake()
        {
            SimpleSingleton<VirusApp>.Instance.VirusPanelScript = this;
            // The panel needs a direct child named VirusBase as the clone template; without it,
            // Find returns null and .gameObject throws.
            VirusBaseObj = transform.Find("VirusBase").gameObject;
        }
        void Start()
        {

        }
        /// <summary>
        /// Order matters: CreatePlayer matches bases by Index, so the bases must exist first, and
        /// input is only wired once the level is populated.
        /// </summary>
        public void InitCreateVirusBase(LevelInfo levelInfo)
        {
            for (int i = 0; i < levelInfo.VirusBaseList.Count; i++)
            {
                GameObject obj = GameObject.Instantiate(VirusBaseObj);
                obj.transform.SetParent(transform);
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                obj.transform.localPosition = levelInfo.VirusBaseList[i].pos;
                VirusBase virusBase = obj.AddComponent<VirusBase>();
                // The first argument is i + 1, so list entry 0 is passed 1 and entry 2 is passed
                // 3. PlayerList baseid values are compared against Index.
                obj.GetComponent<VirusBase>().SetInfo(i + 1, levelInfo.VirusBaseList[i].radius, levelInfo.VirusBaseList[i].max, levelInfo.VirusBaseList[i].attribute);
                obj.SetActive(true);
                VirusBases[virusBase] = obj;
                SimpleSingleton<VirusPlayingData>.Instance.AllVirusBases[virusBase.Index] = virusBase;
            }
            // 创建各自据点的病菌
            CreatePlayer(levelInfo.PlayerList, levelInfo.level);
            SetTrigger();
        }
        /// <summary>
        /// Player 0 is always the local user, built from VirusData.User. Every later player copies
        /// its info from a robot for this level. Each player gets the first base whose Index equals
        /// its baseid. A player whose baseid has no match is skipped and never reaches
        /// PlayerInfoDic.
        /// </summary>
        public void CreatePlayer(List<LevelPlayer> PlayerList, int level)
        {
            for (int i = 0; i < PlayerList.Count; i++)
            {
                foreach (var item in VirusBases.Keys)
                {
                    if (item.Index == PlayerList[i].baseid)
                    {
                        PlayerInfo playerInfo = new PlayerInfo();
                        if (i == 0)
                        {
                            playerInfo.Id = SimpleSingleton<VirusData>.Instance.User.PlayerID;
                            playerInfo.Cor = SimpleSingleton<VirusData>.Instance.User.Cor;
                            playerInfo.Speed = SimpleSingleton<VirusData>.Instance.User.Speed;
                            playerInfo.Defense = SimpleSingleton<VirusData>.Instance.User.Defense;
                            playerInfo.Strength = SimpleSingleton<VirusData>.Instance.User.Strength;
                            playerInfo.Breed = SimpleSingleton<VirusData>.Instance.User.Breed;
                            SimpleSingleton<VirusPlayingData>.Instance.GetColor(SimpleSingleton<VirusData>.Instance.User.Cor);
                            item.ChangeUser(playerInfo, PlayerList[i].count);
                            SimpleSingleton<VirusPlayingData>.Instance.ChangeHaveBase(playerInfo.Id, item, true);
                        }
                        else
                        {
                            playerInfo = SimpleSingleton<VirusRobotManager>.Instance.GetRobot(level).Info;
                            item.ChangeUser(playerInfo, PlayerList[i].count);
                            SimpleSingleton<VirusPlayingData>.Instance.ChangeHaveBase(playerInfo.Id, item, true);
                        }
                        // Keyed by Id, so two players sharing an Id leave only the last one
                        // stored.
                        SimpleSingleton<VirusPlayingData>.Instance.PlayerInfoDic[playerInfo.Id] = playerInfo;
                        break;
                    }
                }
            }
        }
        private void FixedUpdate()
        {
            _time++;
            // With no target, each entered base's line follows the pointer. Otherwise every
            // entered base except the target points its line at the target's ring.
            if (SimpleSingleton<VirusPlayingData>.Instance.TargetVirus == null)
            {
                for (int i = 0; i < SimpleSingleton<VirusPlayingData>.Instance.EnterVirusBases.Count; i++)
                {
                    SimpleSingleton<VirusPlayingData>.Instance.EnterVirusBases[i].LineFollow();
                }
            }
            else
            {
                var virusInfo = SimpleSingleton<VirusPlayingData>.Instance.TargetVirus.GetVirusInfo();
                for (int i = 0; i < SimpleSingleton<VirusPlayingData>.Instance.EnterVirusBases.Count; i++)
                {
                    if (SimpleSingleton<VirusPlayingData>.Instance.EnterVirusBases[i].Index != virusInfo.Index)
                    {
                        SimpleSingleton<VirusPlayingData>.Instance.EnterVirusBases[i].LinePointTo(virusInfo.Index, virusInfo.RelativePos, virusInfo.RingRadius);
                    }
                }
            }
            // The code below runs once per 50 ticks, which is one second at Unity's default 0.02 s
            // fixed step.
            if (_time < 50)
            {
                return;
            }
            SimpleSingleton<VirusPlayingData>.Instance.UseTime++;
            SimpleSingleton<VirusApp>.Instance.VirusGamePanelScripts?.ShowUseTime();
            _time = 0;
            foreach (var item in SimpleSingleton<VirusPlayingData>.Instance.AllVirusBases.Values)
            {
                // Null entries are only logged. Breeding needs an owner with a positive Id, so
                // bases without a player stay unchanged.
                if (item == null)
                {
                    Debug.LogError("VirusPanel-Update-AllVirusBases-null");
                }
                else if (item.playerInfo != null &&
                         item.playerInfo.Id > 0)
                {
                    item.UpdateBreed();
                }
            }
            // Robots re-evaluate on the same once-per-50-ticks rhythm as breeding.
            foreach (var item in SimpleSingleton<VirusRobotManager>.Instance.VirusRobotDic.Values)
            {
                item.UpdateCheck();
            }
        }
        public void SetTrigger()
        {
            AddEventHelper.Instance.AddTriggerListener(gameObject, EventTriggerType.PointerDown, PointerDown);
            AddEventHelper.Instance.AddTriggerListener(gameObject, EventTriggerType.PointerUp, PointerUp);
            AddEventHelper.Instance.AddTriggerListener(gameObject, EventTriggerType.Drag, Drag);
        }
        private void PointerDown(BaseEventData arg0)
        {
            // A press outside every base circle is ignored.
            VirusBase enterVirus = GetVirusBaseByPos(((PointerEventData)arg0).position);
            if (enterVirus == null)
            {
                return;
            }
            enterVirus.PointerDown((PointerEventData)arg0);
        }
        private void PointerUp(BaseEventData arg0)
        {
            var virusBase = GetVirusBaseByPos(((PointerEventData)arg0).position);
            // Clears the drag-hover base before dispatching. Releasing over empty space cancels
            // every selection instead.
            SetEnterVirusNull();
            if (virusBase == null)
            {
                SimpleSingleton<VirusPlayingData>.Instance.CancelAllSelect();
                return;
            }
            virusBase.PointerUp((PointerEventData)arg0);
        }
        /// <summary>
        /// The base the current drag is over, so each base gets one PointerEnter and a PointerExit
        /// when the pointer leaves.
        /// </summary>
        VirusBase enterVirus;
        private void Drag(BaseEventData arg0)
        {
            var thisVirus = GetVirusBaseByPos(((PointerEventData)arg0).position);
            // On leaving a base this event only sends Exit and clears the field. A base newly
            // under the pointer gets Enter on the next Drag event.
            if (enterVirus != null)
            {
                if (enterVirus != thisVirus)
                {
                    enterVirus.PointerExit((PointerEventData)arg0);
                    SetEnterVirusNull();
                }
            }
            else if (thisVirus != null)
            {
                thisVirus.PointerEnter((PointerEventData)arg0);
                enterVirus = thisVirus;
            }
        }
        public void SetEnterVirusNull()
        {
            enterVirus = null;
        }
        /// <summary>
        /// If circles overlap, the first match in dictionary enumeration order wins.
        /// </summary>
        private VirusBase GetVirusBaseByPos(Vector3 pos)
        {
            foreach (var virusBase in VirusBases.Keys)
            {
                if (CheckIsContain(pos, VirusBases[virusBase].transform.localPosition, virusBase.Radius)) return virusBase;
            }
            return null;
        }
        private bool CheckIsContain(Vector3 pos, Vector3 virusPos, float radius)
        {
            // The screen point is taken to world space through the main camera, then into
            // panel-local space with z dropped, so the test is 2D. Example: base at (100, 0) with
            // radius 50 and a pointer mapping to (140, 30) gives distance 50, which counts as
            // inside because the check is <=.
            var convertPos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
            var newPos = transform.InverseTransformPoint(convertPos);
            newPos.z = 0;
            float dis = Vector3.Distance(newPos, virusPos);
            return dis <= radius;
        }
    }
}
