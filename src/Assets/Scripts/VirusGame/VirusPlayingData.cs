/*
 * Holds the state of one match; LoadGamePanel replaces it with a fresh instance for each new game.
 * Input code feeds selections in through SetSelect, SetContain and CancelSelect, and MoveToOne
 * sends the collected bases toward the target and then clears the selection. Ownership changes
 * arrive through ChangeHaveBase, which updates robot base lists and, on a loss, lets CheckGameOver
 * decide the match by checking bases here plus units on the units panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VirusGame
{
    /// <summary>
    /// 一局战斗的数据：据点、玩家、选择、胜负
    /// </summary>
    public class VirusPlayingData
    {
        /// <summary>
        /// Passed unchanged to the result screen; this class never advances it.
        /// </summary>
        public int UseTime = 0;//用时 秒
        public LevelInfo ChooseLevel;
        public Dictionary<int, VirusBase> AllVirusBases = new Dictionary<int, VirusBase>();
        public Dictionary<int, PlayerInfo> PlayerInfoDic = new Dictionary<int, PlayerInfo>();
        public List<VirusBase> EnterVirusBases = new List<VirusBase>();//选中的出兵据点
        public VirusBase TargetVirus;//拖动指向的据点
        public bool IsChoose = false;//正在从自己的据点拖动

        /// <summary>
        /// Colours taken this match, including explicitly requested ones; the list is never cleared
        /// because the whole object is replaced per match.
        /// </summary>
        private List<int> usedColors = new List<int>();
        private bool isGameOver = false;

        public VirusBase GetVirusBaseByIndex(int index)
        {
            VirusBase virusBase;
            // TryGetValue leaves the out value at its default on a miss, so an unknown index gives
            // null instead of an exception.
            AllVirusBases.TryGetValue(index, out virusBase);
            return virusBase;
        }

        public PlayerInfo GetPlayer(int uid)
        {
            PlayerInfo player;
            PlayerInfoDic.TryGetValue(uid, out player);
            return player;
        }

        /// <summary>
        /// 占用颜色：-1 时随机一个本局没人用的颜色(1-5)
        /// </summary>
        public int GetColor(int cor)
        {
            // Example: with {2,4} used, the free list is {1,3,5} and one is picked; the int form
            // of Random.Range excludes its upper bound, so every free entry is reachable. At least
            // one colour from 1 to 5 must still be free.
            if (cor == -1)
            {
                List<int> freeColors = new List<int>();
                for (int i = 1; i <= 5; i++)
                {
                    if (!usedColors.Contains(i))
                    {
                        freeColors.Add(i);
                    }
                }
                cor = freeColors[Random.Range(0, freeColors.Count)];
            }
            // An explicit colour is recorded without a check, so the same value can appear twice.
            usedColors.Add(cor);
            return cor;
        }

        /// <summary>
        /// 本局玩家属性临时增加自身的 rate 比例，0 结束加成
        /// </summary>
        public void ChangePlayerBaseAttribute(AttributeType type, float rate)
        {
            UserInfo user = SimpleSingleton<VirusData>.Instance.User;
            PlayerInfo player = GetPlayer(user.PlayerID);
            if (player == null)
            {
                Debug.Log("ChangePlayerBaseAttribute-player=null");
                return;
            }
            // The bonus is the user's base stat times rate, e.g. Speed 10 with rate 0.2 adds 2 to
            // this match's player; Null changes nothing.
            if (type == AttributeType.Speed)
            {
                player.AddSpeed(user.Speed * rate);
            }
            else if (type == AttributeType.Defense)
            {
                player.AddDefense(user.Defense * rate);
            }
            else if (type == AttributeType.Strength)
            {
                player.AddStrength(user.Strength * rate);
            }
            else if (type == AttributeType.Breed)
            {
                player.AddBreed(user.Breed * rate);
            }
        }

        #region 选择
        /// <summary>
        /// 指向据点：自己的据点加入出兵，据点成为目标
        /// </summary>
        public void SetSelect(VirusBase virusBase)
        {
            // Only the local player's bases are collected as senders, while any base becomes the
            // target; the Contains check keeps out duplicates.
            if (virusBase.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID && !EnterVirusBases.Contains(virusBase))
            {
                EnterVirusBases.Add(virusBase);
            }
            TargetVirus = virusBase;
        }

        /// <summary>
        /// 据点加入出兵，不再是目标
        /// </summary>
        public void SetContain(VirusBase virusBase)
        {
            // Unlike SetSelect, no owner check is made here.
            if (!EnterVirusBases.Contains(virusBase))
            {
                EnterVirusBases.Add(virusBase);
            }
            if (TargetVirus == virusBase)
            {
                TargetVirus = null;
            }
        }

        /// <summary>
        /// 据点不再是目标
        /// </summary>
        public void CancelSelect(VirusBase virusBase)
        {
            if (TargetVirus == virusBase)
            {
                TargetVirus = null;
            }
            virusBase.ChangeSelectType(SelectType.None, 10);
        }

        /// <summary>
        /// 所有出兵据点(目标除外)向目标出兵，然后取消选择
        /// </summary>
        public void MoveToOne(int index)
        {
            VirusBase target = GetVirusBaseByIndex(index);
            // The target is skipped even if it is among the senders. The index must exist, because
            // target is dereferenced for every other sender.
            for (int i = 0; i < EnterVirusBases.Count; i++)
            {
                if (EnterVirusBases[i].Index != index)
                {
                    EnterVirusBases[i].MoveTo(target.GetVirusInfo(), true);
                }
            }
            // Clearing afterwards makes each drag send troops once, and the next drag starts from
            // an empty selection.
            CancelAllSelect();
        }

        public void CancelAllSelect()
        {
            IsChoose = false;
            foreach (var item in AllVirusBases.Values)
            {
                item.ChangeSelectType(SelectType.None, 11);
            }
            EnterVirusBases.Clear();
            TargetVirus = null;
        }
        #endregion

        #region 胜负
        /// <summary>
        /// 据点易主：通知机器人，失去据点时检查胜负
        /// </summary>
        public void ChangeHaveBase(int uid, VirusBase virusBase, bool have)
        {
            VirusRobot robot = SimpleSingleton<VirusRobotManager>.Instance.GetIsRobot(uid);
            if (robot != null)
            {
                if (have)
                {
                    robot.AddVirusBase(virusBase);
                }
                else
                {
                    robot.RemoveVirusBase(virusBase);
                }
            }
            //占领据点(包括开局分配)不决定胜负
            if (have)
            {
                return;
            }
            // A robot is knocked out, and the match rechecked with isLost false, only once it has
            // neither bases nor units on the move. The player's case passes the real loss state,
            // so a player who still has units can win here once every robot is gone.
            if (robot != null)
            {
                if (!HaveBaseOrUnits(uid))
                {
                    robot.ReceiveRobot();
                    CheckGameOver(uid + "-ChangeHaveBase-", false);
                }
            }
            else if (uid == SimpleSingleton<VirusData>.Instance.User.PlayerID)
            {
                CheckGameOver(uid + "-ChangeHaveBase-", CheckRealPlayerIsLost());
            }
        }

        /// <summary>
        /// 玩家没有据点，也没有在路上的病毒
        /// </summary>
        public bool CheckRealPlayerIsLost()
        {
            return !HaveBaseOrUnits(SimpleSingleton<VirusData>.Instance.User.PlayerID);
        }

        /// <summary>
        /// Bases are scanned first, then the units panel's owner list, so a side whose troops are
        /// still travelling counts as alive.
        /// </summary>
        private bool HaveBaseOrUnits(int uid)
        {
            foreach (var item in AllVirusBases.Values)
            {
                if (item.userId == uid)
                {
                    return true;
                }
            }
            return SimpleSingleton<VirusApp>.Instance.VirusUnitsPanelScript.GetAllUserid().Contains(uid);
        }

        /// <summary>
        /// 检查胜负，一局只判定一次
        /// </summary>
        public void CheckGameOver(string from, bool isLost)
        {
            if (isGameOver)
            {
                return;
            }
            int winner = SimpleSingleton<VirusData>.Instance.User.PlayerID;
            if (isLost)
            {
                // On a loss the winner is the first robot key in dictionary order; the loop stops
                // after one entry.
                foreach (var robotId in SimpleSingleton<VirusRobotManager>.Instance.VirusRobotDic.Keys)
                {
                    winner = robotId;
                    break;
                }
            }
            else
            {
                // Otherwise any robot that still holds a base or units means play goes on, and
                // nothing is marked over.
                foreach (var robotId in SimpleSingleton<VirusRobotManager>.Instance.VirusRobotDic.Keys)
                {
                    if (HaveBaseOrUnits(robotId))
                    {
                        return;
                    }
                }
            }
            Debug.Log("CheckGameOver " + from + " winner:" + winner);
            // Set before the result is shown, so a later call, e.g. from another base changing
            // owner, returns at once.
            isGameOver = true;
            SimpleSingleton<VirusApp>.Instance.VirusGamePanelScripts.ShowGameResult(winner, UseTime, ChooseLevel.level);
        }
        #endregion
    }
}
