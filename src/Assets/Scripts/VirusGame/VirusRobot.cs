/*
 * Drives one computer-controlled player in the virus game. Init keeps a shuffled map of every base
 * from VirusPlayingData. AddVirusBase and RemoveVirusBase keep the list of bases the robot owns.
 * UpdateCheck runs on a countdown and tries one move per turn, in priority order: take an empty
 * base, empty a full base, rest while bases are weak, strike a weak enemy, gather several strong
 * bases into one attack, and now and then hit the local user's weakest base. Each move ends in a
 * MoveTo call on one of the robot's own bases.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace VirusGame
{
    public class VirusRobot
    {
        public PlayerInfo Info;
        public bool IsLive = true;
        public int Grade = 1;
        /// <summary>
        /// Bases this robot owns. The choice methods still check userId against Info.Id before
        /// using an entry.
        /// </summary>
        private List<VirusBase> VirusBaseList = new List<VirusBase>();
        /// <summary>
        /// Every base on the map, keyed by base id, filled in random order by Init.
        /// </summary>
        private Dictionary<int, VirusBase> AllVirusBaseDic = new Dictionary<int, VirusBase>();
        public int Index = 1;
        /// <summary>
        /// Busy flag for AddVirusBase and RemoveVirusBase; while it is set, a new call is handed to
        /// AddUpdate to run later instead of touching the list now.
        /// </summary>
        private bool IsChange;
        private int chooseTime = 0;


        public void Init(PlayerInfo player, int _index, int _grade)
        {
            Index = _index;
            Grade = _grade;
            Info = player;
            IsLive = true;
            // Clearing first means calling Init again rebuilds the map instead of adding to it.
            AllVirusBaseDic.Clear();
            // 打乱的随机数
            List<int> intList = SimpleSingleton<VirusPlayingData>.Instance.AllVirusBases.Keys.ToList();
            System.Random randomIndex = new System.Random();
            // Picks a random remaining key on each pass and removes it, so every key is taken once
            // and they go into the map in shuffled order.
            while (intList.Count > 0)
            {
                int index = randomIndex.Next(0, intList.Count);
                int item = intList[index];
                intList.RemoveAt(index);
                // Keys whose value is missing or null are logged and left out of the map.
                if (SimpleSingleton<VirusPlayingData>.Instance.AllVirusBases.TryGetValue(item, out var value) && value != null)
                {
                    AllVirusBaseDic[item] = value;
                }
                else
                {
                    Debug.Log(string.Format("VirusRobot Init error {0},{1}", item, index));
                }
            }
        }

        public void AddVirusBase(VirusBase virus)
        {
            if (IsChange)
            {
                SimpleSingleton<VirusApp>.Instance.TimeManagerScript.AddUpdate(() => { AddVirusBase(virus); });
                return;
            }
            IsChange = true;
            // A base whose Index is already in the list is not added again, so repeated calls with
            // the same base leave one entry.
            for (int i = 0; i < VirusBaseList.Count; i++)
            {
                if (VirusBaseList[i].Index == virus.Index)
                {
                    Debug.Log(string.Format("机器人{0}已拥有据点{1}", Index, virus.Index));
                    IsChange = false;
                    return;
                }
            }
            VirusBaseList.Add(virus);
            IsChange = false;
        }
        public void RemoveVirusBase(VirusBase virus)
        {
            if (IsChange)
            {
                SimpleSingleton<VirusApp>.Instance.TimeManagerScript.AddUpdate(() => { RemoveVirusBase(virus); });
                return;
            }
            IsChange = true;
            bool temp = false;
            // Only the first entry with a matching Index is removed; if none matches, an error is
            // logged and the list is left as it was.
            for (int i = 0; i < VirusBaseList.Count; i++)
            {
                if (VirusBaseList[i].Index == virus.Index)
                {
                    VirusBaseList.RemoveAt(i);
                    temp = true;
                    break;
                }
            }
            if (temp == false)
            {
                Debug.LogError(string.Format("机器人{0}移除据点{1}失败", Index, virus.Index));
            }
            IsChange = false;
        }


        /// <summary>
        /// 选择空据点
        /// </summary>
        public bool ChooseEmptyVirusBase()
        {
            VirusBase targetVirus = null;
            // No break, so targetVirus ends up as the last unowned base (userId 0 or below) met in
            // the loop.
            foreach (var item in AllVirusBaseDic.Values)
            {
                if (item.userId <= 0)
                {
                    targetVirus = item;
                }
            }
            if (targetVirus == null)
            {
                return false;
            }
            for (int i = 0; i < VirusBaseList.Count; i++)
            {
                VirusBase virusBase = VirusBaseList[i];
                // The first owned base holding 20 or more is sent; if none has that many, nothing
                // moves and false is returned.
                if (virusBase.userId == Info.Id &&
                    virusBase.Count >= 20)
                {
                    virusBase.MoveTo(targetVirus.GetVirusInfo(), false);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 选择兵力少的据点
        /// </summary>
        public bool ChooseLessVirusBase()
        {
            VirusBase targetVirus = null;
            int temp = 0;
            foreach (var item in AllVirusBaseDic.Values)
            {
                // A candidate must belong to someone else and hold under 30; if it is not the
                // local user's base, it must also hold under 20.
                if (item.userId > 0 &&
                    item.userId != Info.Id &&
                    item.Count < 30)
                {
                    if (item.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID ||
                        item.Count < 20)
                    {
                        // temp 0 stands for nothing chosen yet, so a pick holding 0 is replaced by
                        // the next candidate.
                        if (temp <= 0)
                        {
                            targetVirus = item;
                            temp = item.Count;
                        }
                        else
                        {
                            if (item.Count < temp)
                            {
                                // A smaller count wins unless the current pick is the user's base;
                                // in that case the newcomer must hold at most 30% of it. Example:
                                // current user base 10, newcomer 3 wins, newcomer 4 does not.
                                if (targetVirus.userId != SimpleSingleton<VirusData>.Instance.User.PlayerID ||
                                    item.Count <= temp * 0.3f)
                                {
                                    targetVirus = item;
                                    temp = item.Count;
                                }

                            }
                            else if (item.Count == temp)
                            {
                                // On a tie, a base of the local user replaces a base of anyone
                                // else.
                                if (targetVirus.userId != SimpleSingleton<VirusData>.Instance.User.PlayerID &&
                                    item.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID)
                                {
                                    targetVirus = item;
                                    temp = item.Count;
                                }
                            }
                            else
                            {
                                // A larger count can still win if it is the user's base replacing
                                // a non-user base and holds under 1.5 times as many. Example:
                                // current 10, user base 14 wins, 15 does not.
                                if (targetVirus.userId != SimpleSingleton<VirusData>.Instance.User.PlayerID &&
                                    item.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID &&
                                    item.Count < temp * 1.5f)
                                {
                                    targetVirus = item;
                                    temp = item.Count;
                                }
                            }
                        }
                    }
                }
            }
            if (targetVirus != null)
            {
                bool isUser = targetVirus.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID;
                for (int i = 0; i < VirusBaseList.Count; i++)
                {
                    VirusBase virusBase = VirusBaseList[i];
                    // The sending base must hold at least 2.5 times the target (40% of it at least
                    // temp). Against a non-user target it must also hold five times as many.
                    // Example: target 10, not the user: a base of 30 passes the first test but
                    // fails the second; a base of 50 is sent.
                    if (virusBase.userId == Info.Id &&
                        (virusBase.Count * 0.4f >= temp))
                    {
                        if (isUser ||
                            virusBase.Count >= temp * 5)
                        {
                            virusBase.MoveTo(targetVirus.GetVirusInfo(), false);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public void ChooseWarringVirusBase()
        {

        }

        public void ChooseDefense()
        {

        }
        /// <summary>
        /// 满据点攻击
        /// </summary>
        public bool MoveByFull()
        {
            for (int i = 0; i < VirusBaseList.Count; i++)
            {
                VirusBase virusBase = VirusBaseList[i];
                // Only full bases (IsMaxCount) are sent, and only against bases of the local user.
                if (virusBase.userId == Info.Id &&
                     virusBase.IsMaxCount())
                {
                    VirusBase lessVirusBase = null;
                    foreach (var item in AllVirusBaseDic.Values)
                    {
                        var isUser = item.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID;
                        if (item.userId != Info.Id &&
                            (isUser))
                        {
                            if (lessVirusBase == null)
                            {
                                lessVirusBase = item;
                            }
                            else
                            {
                                if (item.Count < lessVirusBase.Count)
                                {
                                    lessVirusBase = item;
                                }
                            }
                            // The first user base under 45% of the full base is attacked at once;
                            // the smallest one found is kept as a fallback.
                            if (item.Count < virusBase.Count * 0.45f)
                            {
                                virusBase.MoveTo(item.GetVirusInfo(), false);
                                return true;
                            }
                        }
                    }
                    if (lessVirusBase != null)
                    {
                        virusBase.MoveTo(lessVirusBase.GetVirusInfo(), false);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 以满攻击数量攻击
        /// </summary>
        public bool AttackWithMoreBase()
        {
            VirusBase targetVirus = null;
            int temp = 0;
            foreach (var item in AllVirusBaseDic.Values)
            {
                if (item.userId > 0 &&
                    item.userId != Info.Id)
                {
                    // A base that has an owner but holds 0 or fewer is logged and skipped.
                    if (item.Count <= 0)
                    {
                        Debug.LogError(string.Format("{0}居然没人{1},但是有{2}，异常", item.Index, item.Count, item.userId));
                        continue;
                    }
                    // Targets are the local user's bases or other players' bases under 30. The tie
                    // and replace rules match ChooseLessVirusBase, with looser limits: 75% for a
                    // smaller count and up to twice the count for a larger one.
                    if (item.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID ||
                        item.Count < 30)
                    {
                        if (temp <= 0)
                        {
                            targetVirus = item;
                            temp = item.Count;
                        }
                        else
                        {
                            if (item.Count < temp)
                            {
                                if (targetVirus.userId != SimpleSingleton<VirusData>.Instance.User.PlayerID ||
                                    item.Count <= temp * 0.75f)
                                {
                                    targetVirus = item;
                                    temp = item.Count;
                                }

                            }
                            else if (item.Count == temp)
                            {
                                if (targetVirus.userId != SimpleSingleton<VirusData>.Instance.User.PlayerID &&
                                    item.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID)
                                {
                                    targetVirus = item;
                                    temp = item.Count;
                                }
                            }
                            else
                            {
                                if (targetVirus.userId != SimpleSingleton<VirusData>.Instance.User.PlayerID &&
                                    item.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID &&
                                    item.Count <= temp * 2)
                                {
                                    targetVirus = item;
                                    temp = item.Count;
                                }
                            }
                        }
                    }
                }
            }
            if (targetVirus != null)
            {
                int curCount = 0;
                List<VirusBase> attackVirus = new List<VirusBase>();
                for (int i = 0; i < VirusBaseList.Count; i++)
                {
                    VirusBase virusBase = VirusBaseList[i];
                    if (virusBase.userId != Info.Id)
                    {
                        Debug.LogError(string.Format("{0}的据点{1} AI时显示已被{2}占领", Info.Id, virusBase.Index, virusBase.userId));
                        continue;
                    }
                    // Only bases over 50 take part, and each is counted as adding half its units,
                    // integer-divided.
                    if (virusBase.Count > 50)
                    {
                        curCount += virusBase.Count / 2;
                        attackVirus.Add(virusBase);
                        // Bases are gathered until 80% of the summed halves reaches the target.
                        // Example: target 40: a base of 80 adds 40 (32 < 40), then a base of 60
                        // adds 30, giving 70 and 56 ≥ 40; the loop stops.
                        if (curCount * 0.8f >= targetVirus.Count)
                        {
                            break;
                        }
                    }
                }
                // The attack goes only if the summed halves exceed the target count; otherwise
                // nothing is sent and the gathered list is dropped.
                if (curCount > targetVirus.Count)
                {
                    for (int i = 0; i < attackVirus.Count; i++)
                    {
                        attackVirus[i].MoveTo(targetVirus.GetVirusInfo(), false);
                    }
                    return true;
                }
            }


            return false;
        }
        /// <summary>
        /// 进入发育时间
        /// </summary>
        public bool IsRestTime()
        {
            int temp = 0;
            // The divisor is the count of all listed bases, even ones no longer owned, and the
            // division is integer. Example: three bases holding 100 in total give 33, which is at
            // most 35, so the robot rests.
            int virusCount = VirusBaseList.Count;
            if (virusCount <= 0)
            {
                return true;
            }
            for (int i = 0; i < VirusBaseList.Count; i++)
            {
                if (VirusBaseList[i].userId == Info.Id)
                {
                    temp += VirusBaseList[i].Count;
                }
            }
            if (temp / virusCount <= 35)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Countdown that lets CheckAttackPlayer run only on some of the turns that reach the end
        /// of UpdateCheck.
        /// </summary>
        private int checkPlayerCount = 5;
        public void CheckAttackPlayer()
        {
            int curCount = 0;
            VirusBase lessVirus = null;
            int lessVirusCount = 0;
            foreach (var item in AllVirusBaseDic.Values)
            {
                if (item.userId == SimpleSingleton<VirusData>.Instance.User.PlayerID)
                {
                    curCount += item.Count;
                    if (lessVirusCount <= 0)
                    {
                        lessVirus = item;
                        lessVirusCount = item.Count;
                    }
                    else if (item.Count < lessVirusCount)
                    {
                        lessVirus = item;
                        lessVirusCount = item.Count;
                    }
                }
            }
            // The user's bases are left alone while their total is 50 or fewer.
            if (curCount <= 50)
            {
                return;
            }
            if (lessVirus == null)
            {
                return;
            }
            VirusBase mostVirus = null;
            int mostVirusCount = 0;
            for (int i = 0; i < VirusBaseList.Count; i++)
            {
                // Only owned bases holding 30 or more are considered; the one holding the most is
                // picked.
                if (VirusBaseList[i].userId == Info.Id && VirusBaseList[i].Count >= 30)
                {
                    if (mostVirusCount <= 0)
                    {
                        mostVirus = VirusBaseList[i];
                        mostVirusCount = mostVirus.Count;
                    }
                    else if (mostVirusCount < VirusBaseList[i].Count)
                    {
                        mostVirus = VirusBaseList[i];
                        mostVirusCount = mostVirus.Count;
                    }
                }
            }
            // lessVirus.Count / 3 is integer division. Example: user base 40 gives 13, so a sender
            // holding 30 goes.
            if (lessVirus != null && mostVirus != null && mostVirus.Count > lessVirus.Count / 3)
            {
                mostVirus.MoveTo(lessVirus.GetVirusInfo(), false);
            }
        }

        /// <summary>
        /// Starts at 0, so the first call drops it to -1 and goes on to act; after that, one call
        /// in every waitTime (3) acts.
        /// </summary>
        private int _time;
        private int waitTime = 3;
        public void UpdateCheck()
        {
            _time--;
            if (_time > 0)
            {
                return;
            }

            _time = waitTime;

            if (VirusBaseList.Count <= 0)
            {
                return;
            }
            // Each step that returns true ends the turn, so at most one kind of move is made per
            // turn. A turn where IsRestTime is true stops before any attack.
            if (ChooseEmptyVirusBase())
            {
                return;
            }
            if (MoveByFull())
            {
                return;
            }
            if (IsRestTime())
            {
                return;
            }
            if (ChooseLessVirusBase())
            {
                return;
            }

            if (AttackWithMoreBase())
            {
                return;
            }

            // Starting at 5, the counter reaches 0 after five falling-through turns, and the sixth
            // runs CheckAttackPlayer and resets it.
            if (checkPlayerCount <= 0)
            {
                checkPlayerCount = 5;
                CheckAttackPlayer();
                return;

            }
            else
            {
                checkPlayerCount--;
            }

        }
        public void ReceiveRobot()
        {
            // The full base map is kept; only the owned list is cleared.
            IsLive = false;
            VirusBaseList.Clear();
        }
    }
}
