/*
 * Creates robot players and registers each under its player id, so other code can ask whether a
 * user id belongs to a robot. GetRobot builds the robot's PlayerInfo with a fresh random id and
 * stats scaled by grade.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VirusGame
{
    public class VirusRobotManager : SimpleSingleton<VirusRobotManager>
    {
        public Dictionary<int, VirusRobot> VirusRobotDic = new Dictionary<int, VirusRobot>();
        private int Index = 0;
        public VirusRobot GetRobot(int grade)
        {
            Index++;
            VirusRobot robot = new VirusRobot();
            robot.Grade = grade;
            PlayerInfo playerInfo = GetRobotAttribute(grade);
            robot.Init(playerInfo, Index, grade);
            // Robots are keyed by the random player id, not by Index; GetIsRobot relies on this
            // key.
            VirusRobotDic[playerInfo.Id] = robot;
            return robot;
        }
        private PlayerInfo GetRobotAttribute(int grade)
        {
            PlayerInfo playerInfo = new PlayerInfo();
            // Unity's integer Random.Range leaves out the upper bound, so ids run from 100000 to
            // 999998. The loop redraws until the id is not already taken.
            int id = UnityEngine.Random.Range(100000, 999999);
            while (VirusRobotDic.ContainsKey(id))
            {
                id = UnityEngine.Random.Range(100000, 999999);
            }
            playerInfo.Id = id;
            // 随机生成颜色
            playerInfo.Cor = SimpleSingleton<VirusPlayingData>.Instance.GetColor(-1);
            // Stats are all set to one value. Grades divisible by 5 get grade / 3 + 1 (grade 10
            // gives 4). Grade 31 gets 8. Other grades get grade / 3, with at least 1 (grade 2
            // gives 1, grade 7 gives 2).
            if (grade % 5 == 0)
            {
                int res = grade / 3 + 1;
                playerInfo.Breed = res;
                playerInfo.Strength = res;
                playerInfo.Defense = res;
                playerInfo.Speed = res;
            }
            else if (grade == 31)
            {
                int res = 8;
                playerInfo.Breed = res;
                playerInfo.Strength = res;
                playerInfo.Defense = res;
                playerInfo.Speed = res;
            }
            else
            {
                int res = grade / 3;
                if (res <= 0)
                {
                    res = 1;
                }
                playerInfo.Breed = res;
                playerInfo.Strength = res;
                playerInfo.Defense = res;
                playerInfo.Speed = res;
            }
            return playerInfo;
        }
        public VirusRobot GetIsRobot(int uid)
        {
            if (VirusRobotDic.TryGetValue(uid, out var value))
            {
                return value;
            }
            return null;
        }
    }
}
