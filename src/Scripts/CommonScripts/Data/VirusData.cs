/*
 * Holds the game's shared runtime data and the plain records it is built from. VirusData, reached
 * elsewhere through SimpleSingleton, keeps the selected level, the data folder, the current user,
 * the level list, the pass records and the rank list. RefreshRankData turns the pass records into
 * a one-entry local ranking. The remaining classes describe level layouts, a player's stats with
 * temporary bonuses, awards, sign-in months, the stored user record, base geometry and unit lines.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VirusGame
{
    public class VirusData
    {
        #region 存储当前读取的关卡

        public int GuanQiaLv = 0;

        #endregion

        #region 路径

        /// <summary>
        /// Folder under which AccountManager reads and writes VirusInfo/virusToken.txt.
        /// </summary>
        public string VirusDataPath = "";

        #endregion

        #region 账号个人信息

        public UserInfo User;

        #endregion

        #region 关卡信息

        /// <summary>
        /// LoadLevelConfig appends to this list without clearing it.
        /// </summary>
        public List<LevelInfo> LevelInfoList = new List<LevelInfo>();


        #endregion

        #region 通关与排行

        public Dictionary<int, PassLevelInfo> PassLevelDic = new Dictionary<int, PassLevelInfo>();

        public List<RankModel> RankList = new List<RankModel>();

        /// <summary>
        /// 刷新排行：没有排行服务器，只有本地玩家，分数为已通关卡最高分之和
        /// </summary>
        public void RefreshRankData()
        {
            // Sums MaxScore over every pass record, so two passed levels scoring 10909 and 500
            // give 11409. User must be set, or this throws.
            int score = 0;
            foreach (var info in PassLevelDic.Values)
            {
                score += info.MaxScore;
            }
            // The list is cleared and rebuilt each time, so it holds exactly this one entry at
            // rank 1.
            RankList.Clear();
            RankList.Add(new RankModel(1, User.PlayerID, score, User.PlayerName));
            if (SimpleSingleton<VirusApp>.Instance.RankPanelScripts)
            {
                SimpleSingleton<VirusApp>.Instance.RankPanelScripts.RefreshRankPanel();
            }
        }

        #endregion
    }

    public class LevelInfo
    {
        public int level = 1;   //关卡 
        public List<LevelVirusBase> VirusBaseList = new List<LevelVirusBase>();  //虚拟目标
        public List<LevelPlayer> PlayerList = new List<LevelPlayer>();
    }

    public class LevelVirusBase
    {
        public Vector3 pos = Vector3.zero;     //位置
        public int radius = 100;      //范围
        public int max = 200;          //上限
        public int attribute;   //属性保存
    }

    public class LevelPlayer
    {
        public int baseid = -1;  //目标点
        public int count = 100;      //人数
    }


    /// <summary>
    /// Each stat getter adds its temporary bonus and rounds by adding 0.5 and truncating. A base of
    /// 1 with bonus 0.7 gives 2.2 and thus 2, while bonus 0.4 gives 1.9 and thus 1; a total of -1.2
    /// becomes -0.7 and then 0. Setters change only the base value.
    /// </summary>
    public class PlayerInfo
    {
        /// <summary>
        /// 速度
        /// </summary>
        public int Speed
        {
            //添加临时加成
            get { return (int)(this.speed + this.addSpeed + 0.5f); }
            set { speed = value; }
        }

        public int Defense
        {
            //添加临时加成
            get { return (int)(this.defense + this.addDefense + 0.5f); }
            set { defense = value; }
        }

        public int Strength
        {
            //添加临时加成
            get { return (int)(this.strength + this.addStrength + 0.5f); }
            set { strength = value; }
        }

        public int Breed
        {
            //添加临时加成
            get { return (int)(this.breed + this.addBreed + 0.5f); }
            set { breed = value; }
        }

        public bool IsRobot;

        int speed = 1;
        int defense = 1;
        int strength = 1;
        int breed = 1;

        //皮肤
        public int Cor = 0;  

        public int Id = -1;//玩家线id


        //临时加成,用于随机菜鸡
        float addSpeed;

        float addDefense;

        float addBreed;

        float addStrength;


        /// <summary>
        /// Each Add method replaces the bonus rather than adding to it, so calling AddSpeed(0.3)
        /// twice leaves 0.3.
        /// </summary>
        public void AddSpeed(float value)
        {
            addSpeed = value;
        }

        public void AddDefense(float value)
        {
            Debug.Log("AddDefense " + value);
            addDefense = value;
        }

        public void AddBreed(float value)
        {
            addBreed = value;
        }

        public void AddStrength(float value)
        {
            addStrength = value;
        }
    }

    public class AwardModel
    {
        public GoodsType AwardType;
        public int Count;
        public AwardModel(GoodsType _type, int _count)
        {
            AwardType = _type;
            Count = _count;
        }
    }

    public class SignModel
    {
        public int Year;
        public int Month;
        public List<int> Days = new List<int>();

        public List<int> SignDays = new List<int>();
    }

    /// <summary>
    /// Mirrors the fields AccountManager writes to and reads from virusToken.txt. Tili is set back
    /// to 5 on the first load of each day.
    /// </summary>
    public class UserInfo
    {
        public int PlayerID = -1;
        public int PlayerHead = -1;
        public int PlayerLv = 1;
        public int Count = 1;//攻击力
        public int ResetCount = 1;//每日重置次数
        public int Speed = 1;//速度
        public int Defense = 1;//防御
        public int Strength = 1;//强度
        public int Breed = 1;//繁殖
        public int Cor = 1;//皮肤
        public string PlayerName = "";
        public string unionid = "";
        public string headUrl = "";
        public string Sign = "";
        public int Tili = 5;
    }
    public class VirusBaseInfo
    {
        public int Index = -1; //唯一索引
        public float Radius = -1;//攻击圈半径
        public float RingRadius = -1; //占领圈半径
        public int MaxCount = 100;  //占领上限
        public Vector3 RelativePos = Vector3.zero; //相对位置
        public int corIndex = 0;
    }

    public class VirusUnitsInfo
    {
        public int UserId = -1;//消灭玩家线:玩家id,消灭虚拟点玩家线:虚拟点id
        public int Cor;
        public int TargetIndex = -1;//消灭玩家线:玩家线目标index,消灭虚拟点玩家线:虚拟点index
        public int Count = 0; //数量
        public int Index = -1;//线索引
    }
}
