/*
 * Data for one leaderboard row. The constructor sets rank, user id, score and name, replacing
 * every field default.
 */
using UnityEngine;

namespace VirusGame
{
    /// <summary>
    /// 排行结构数据
    /// </summary>
    public class RankModel
    {
        public int rankIndex = -1;
        public int userId = -1;
        public int score = 0;
        public string userName = "";

        public RankModel(int _index, int _userid, int _score, string _name)
        {
            rankIndex = _index;
            userId = _userid;
            score = _score;
            userName = _name;
        }

    }
}
