/*
 * Builds the level table at startup. Awake registers the component on the shared VirusApp, then
 * reads numbered JSON level files from Resources into LevelInfo objects. These are appended to
 * VirusData.LevelInfoList. Each file yields a list of virus bases (position, radius, attribute,
 * max) and a list of players (baseid, count), read from keys numbered from zero. AddConfig,
 * AddLevelInfo, GetVirusBaseList and GetLevelPlayer build the same kind of records directly from
 * literal values. SaveLevelPass records a cleared level in VirusData.PassLevelDic, then has
 * PassLevelMananger write it to disk and the main panel refresh.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
namespace VirusGame
{
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Highest level file number read: files 1 through this value are loaded, so every one of
        /// them must exist under Resources/res/LevelConfig.
        /// </summary>
        private int maxLevel = 205;
        private void Awake()
        {
            // Registers before loading so other scripts can reach this component through VirusApp;
            // the whole level table is then read once, during Awake, before any Start runs.
            SimpleSingleton<VirusApp>.Instance.LevelManagerScript = this;
            LoadLevelConfig();
        }
        /// <summary>
        /// 关卡配置加载 
        /// </summary>
        private void LoadLevelConfig()
        {
            // Runs i from 1 to maxLevel inclusive, so with 205 it reads files 1 to 205; levels are
            // appended in file order, file 1 first.
            for (int i = 1; i < maxLevel + 1; i++)
            {
                // Resources.Load returns the asset and ToString gives its text for the JSON
                // parser; for a missing file Resources.Load returns null and this call throws,
                // leaving only the levels read so far.
                JsonData obj = JsonMapper.ToObject(Resources.Load("res/LevelConfig/" + i).ToString());
                LevelInfo levelInfo = new LevelInfo();


                int level;
                // The stored level number comes from the file's own "level" key, not from the loop
                // counter i.
                JsonUtil.TryGetValue(obj, "level", out level);
                int baseCount;
                // baseCount and playerCount decide how many numbered sub-objects are read below; a
                // count of zero leaves the matching list empty.
                JsonUtil.TryGetValue(obj, "baseCount", out baseCount);
                int playerCount;
                JsonUtil.TryGetValue(obj, "playerCount", out playerCount);

                levelInfo.level = level;
                List<LevelVirusBase> VirusBaseList = new List<LevelVirusBase>();
                for (int j = 0; j < baseCount; j++)
                {
                    JsonData virusBaseObj;
                    // Base entries are keyed virusBase0, virusBase1 and so on; with baseCount 3
                    // the keys read are virusBase0 to virusBase2.
                    JsonUtil.TryGetValueNew(obj, "virusBase" + j, out virusBaseObj);

                    var virusBase = new LevelVirusBase();
                    string pos;
                    JsonUtil.TryGetValue(virusBaseObj, "pos", out pos);
                    int radius;
                    JsonUtil.TryGetValue(virusBaseObj, "radius", out radius);
                    int _attribute;
                    JsonUtil.TryGetValue(virusBaseObj, "attribute", out _attribute);
                    int max;
                    JsonUtil.TryGetValue(virusBaseObj, "max", out max);

                    // Positions are stored as "x_y": "755_312" splits into ["755","312"] and
                    // becomes (755, 312, 0); any third part is ignored and z stays 0.
                    string[] p = pos.Split('_');
                    // With fewer than two parts pos is not assigned, so the base keeps
                    // LevelVirusBase's default position.
                    if (p.Length >= 2)
                    {
                        Vector3 _pos = new Vector3(float.Parse(p[0]), float.Parse(p[1]), 0);
                        virusBase.pos = _pos;
                    }
                    virusBase.radius = radius;
                    virusBase.attribute = _attribute;
                    virusBase.max = max;
                    VirusBaseList.Add(virusBase);
                }
                // Items are added into the list LevelInfo already holds rather than replacing it,
                // so LevelInfo must create a non-null VirusBaseList (and PlayerList below) itself.
                levelInfo.VirusBaseList.AddRange(VirusBaseList);

                List<LevelPlayer> PlayerList = new List<LevelPlayer>();
                for (int j = 0; j < playerCount; j++)
                {
                    var player = new LevelPlayer();
                    JsonData playerObj;
                    // Player entries are keyed player0, player1 and so on, up to
                    // player(playerCount - 1).
                    JsonUtil.TryGetValueNew(obj, "player" + j, out playerObj);
                    int baseid = 0;
                    JsonUtil.TryGetValue(playerObj, "baseid", out baseid);
                    int count = 0;
                    JsonUtil.TryGetValue(playerObj, "count", out count);
                    player.baseid = baseid;
                    player.count = count;
                    PlayerList.Add(player);
                }
                levelInfo.PlayerList.AddRange(PlayerList);
                // The finished level goes onto the shared VirusData list, which both this loader
                // and AddLevelInfo append to.
                SimpleSingleton<VirusData>.Instance.LevelInfoList.Add(levelInfo);
            }
        }
        /// <summary>
        /// Builds twelve levels from literal data through GetVirusBaseList, GetLevelPlayer and
        /// AddLevelInfo, appending them to the same VirusData list that LoadLevelConfig fills;
        /// Awake does not call it.
        /// </summary>
        private void AddConfig()
        {
            Debug.Log("AddConfig");
            #region 测试
            List<LevelVirusBase> levelList1 = new List<LevelVirusBase>();

            // Arguments are position string, radius, attribute and max in that order; level 1 has
            // four bases of radius 150 and max 200, and two players with count 200.
            levelList1.Add(GetVirusBaseList("755_312", 150, 4, 200));
            levelList1.Add(GetVirusBaseList("-564_-294", 150, 4, 200));
            levelList1.Add(GetVirusBaseList("-199_248", 150, 0, 200));
            levelList1.Add(GetVirusBaseList("264_-220", 150, 0, 200));
            List<LevelPlayer> PlayerList1 = new List<LevelPlayer>();
            PlayerList1.Add(GetLevelPlayer(1, 200));
            PlayerList1.Add(GetLevelPlayer(2, 200));
            AddLevelInfo(1, levelList1, PlayerList1);
            //第二关
            List<LevelVirusBase> levelList2 = new List<LevelVirusBase>();

            levelList2.Add(GetVirusBaseList("470_312", 150, 2, 200));
            levelList2.Add(GetVirusBaseList("-550_248", 150, 1, 200));
            levelList2.Add(GetVirusBaseList("470_-294", 150, 2, 200));
            levelList2.Add(GetVirusBaseList("-675_-320", 150, 2, 200));
            levelList2.Add(GetVirusBaseList("0_-40", 150, 2, 200));
            List<LevelPlayer> PlayerList2 = new List<LevelPlayer>();
            PlayerList2.Add(GetLevelPlayer(1, 200));
            PlayerList2.Add(GetLevelPlayer(2, 200));
            AddLevelInfo(2, levelList2, PlayerList2);
            //第三关
            List<LevelVirusBase> levelList3 = new List<LevelVirusBase>();

            levelList3.Add(GetVirusBaseList("700_300", 150, 2, 200));
            levelList3.Add(GetVirusBaseList("-700_300", 150, 1, 200));
            levelList3.Add(GetVirusBaseList("-700_-300", 150, 2, 200));
            levelList3.Add(GetVirusBaseList("700_-300", 150, 2, 200));
            levelList3.Add(GetVirusBaseList("0_-300", 150, 2, 200));
            List<LevelPlayer> PlayerList3 = new List<LevelPlayer>();
            PlayerList3.Add(GetLevelPlayer(1, 200));
            PlayerList3.Add(GetLevelPlayer(2, 200));
            AddLevelInfo(3, levelList3, PlayerList3);


            //第四关
            List<LevelVirusBase> levelList4 = new List<LevelVirusBase>();

            levelList4.Add(GetVirusBaseList("600_300", 150, 2, 200));
            levelList4.Add(GetVirusBaseList("-600_-300", 150, 1, 200));
            levelList4.Add(GetVirusBaseList("200_350", 150, 2, 200));
            levelList4.Add(GetVirusBaseList("-200_-360", 150, 2, 200));
            levelList4.Add(GetVirusBaseList("600_-100", 150, 2, 200));
            levelList4.Add(GetVirusBaseList("-400_120", 150, 2, 200));
            List<LevelPlayer> PlayerList4 = new List<LevelPlayer>();
            PlayerList4.Add(GetLevelPlayer(1, 200));
            PlayerList4.Add(GetLevelPlayer(2, 200));
            AddLevelInfo(4, levelList4, PlayerList4);
            //第五关
            List<LevelVirusBase> levelList5 = new List<LevelVirusBase>();

            levelList5.Add(GetVirusBaseList("600_300", 150, 2, 200));
            levelList5.Add(GetVirusBaseList("-600_-300", 150, 1, 200));
            levelList5.Add(GetVirusBaseList("200_350", 150, 2, 200));
            levelList5.Add(GetVirusBaseList("-200_-360", 150, 2, 200));
            levelList5.Add(GetVirusBaseList("600_-100", 150, 2, 200));
            levelList5.Add(GetVirusBaseList("-400_120", 150, 2, 200));
            List<LevelPlayer> PlayerList5 = new List<LevelPlayer>();
            // Level 5 repeats level 4's bases exactly and differs only in player counts of 100
            // instead of 200.
            PlayerList5.Add(GetLevelPlayer(1, 100));
            PlayerList5.Add(GetLevelPlayer(2, 100));
            AddLevelInfo(5, levelList5, PlayerList5);
            //第六关
            List<LevelVirusBase> levelList6 = new List<LevelVirusBase>();

            // Level 6 lowers the first two radii to 100; later levels keep shrinking radii, to
            // mostly 75 from level 9 on.
            levelList6.Add(GetVirusBaseList("600_300", 100, 2, 200));
            levelList6.Add(GetVirusBaseList("-600_-300", 100, 1, 200));
            levelList6.Add(GetVirusBaseList("200_350", 150, 2, 200));
            levelList6.Add(GetVirusBaseList("-200_-360", 150, 2, 200));
            levelList6.Add(GetVirusBaseList("600_-100", 150, 2, 200));
            levelList6.Add(GetVirusBaseList("-400_120", 150, 2, 200));
            List<LevelPlayer> PlayerList6 = new List<LevelPlayer>();
            PlayerList6.Add(GetLevelPlayer(1, 100));
            PlayerList6.Add(GetLevelPlayer(2, 100));
            AddLevelInfo(6, levelList6, PlayerList6);
            //第七关
            List<LevelVirusBase> levelList7 = new List<LevelVirusBase>();

            levelList7.Add(GetVirusBaseList("600_280", 100, 2, 200));
            levelList7.Add(GetVirusBaseList("-600_-300", 100, 1, 200));
            levelList7.Add(GetVirusBaseList("200_350", 100, 2, 200));
            levelList7.Add(GetVirusBaseList("-200_-360", 100, 2, 200));
            levelList7.Add(GetVirusBaseList("600_-100", 100, 2, 200));
            levelList7.Add(GetVirusBaseList("-400_120", 100, 2, 200));
            List<LevelPlayer> PlayerList7 = new List<LevelPlayer>();
            PlayerList7.Add(GetLevelPlayer(1, 100));
            PlayerList7.Add(GetLevelPlayer(2, 100));
            AddLevelInfo(7, levelList7, PlayerList7);

            //第八关
            List<LevelVirusBase> levelList8 = new List<LevelVirusBase>();

            levelList8.Add(GetVirusBaseList("0_350", 100, 2, 200));
            levelList8.Add(GetVirusBaseList("-600_-350", 100, 1, 200));
            levelList8.Add(GetVirusBaseList("600_-350", 100, 2, 200));
            levelList8.Add(GetVirusBaseList("-300_-0", 100, 2, 200));
            levelList8.Add(GetVirusBaseList("300_0", 100, 2, 200));
            levelList8.Add(GetVirusBaseList("0_-350", 100, 2, 200));
            levelList8.Add(GetVirusBaseList("-540_270", 100, 2, 200));
            levelList8.Add(GetVirusBaseList("-600_-90", 100, 2, 200));
            levelList8.Add(GetVirusBaseList("480_250", 100, 2, 200));
            levelList8.Add(GetVirusBaseList("700_-30", 100, 2, 200));
            List<LevelPlayer> PlayerList8 = new List<LevelPlayer>();
            PlayerList8.Add(GetLevelPlayer(1, 100));
            PlayerList8.Add(GetLevelPlayer(2, 100));
            // From level 8 a third player entry is added, and level 11 adds a fourth.
            PlayerList8.Add(GetLevelPlayer(3, 100));
            AddLevelInfo(8, levelList8, PlayerList8);

            //第九关
            List<LevelVirusBase> levelList9 = new List<LevelVirusBase>();

            levelList9.Add(GetVirusBaseList("0_400", 75, 2, 200));
            levelList9.Add(GetVirusBaseList("-600_-350", 75, 1, 200));
            levelList9.Add(GetVirusBaseList("600_-350", 75, 2, 200));
            levelList9.Add(GetVirusBaseList("-300_-0", 75, 2, 200));
            levelList9.Add(GetVirusBaseList("300_0", 75, 2, 200));
            levelList9.Add(GetVirusBaseList("0_-350", 75, 2, 200));
            levelList9.Add(GetVirusBaseList("-540_270", 100, 2, 200));
            levelList9.Add(GetVirusBaseList("-600_-90", 75, 2, 200));
            levelList9.Add(GetVirusBaseList("480_250", 100, 2, 200));
            levelList9.Add(GetVirusBaseList("700_-30", 100, 2, 200));
            List<LevelPlayer> PlayerList9 = new List<LevelPlayer>();
            PlayerList9.Add(GetLevelPlayer(1, 100));
            PlayerList9.Add(GetLevelPlayer(2, 100));
            PlayerList9.Add(GetLevelPlayer(3, 100));
            AddLevelInfo(9, levelList9, PlayerList9);

            //第10关
            List<LevelVirusBase> levelList10 = new List<LevelVirusBase>();

            levelList10.Add(GetVirusBaseList("0_350", 75, 2, 200));
            levelList10.Add(GetVirusBaseList("-600_-350", 75, 1, 200));
            levelList10.Add(GetVirusBaseList("600_-350", 75, 2, 200));
            levelList10.Add(GetVirusBaseList("0_0", 75, 2, 200));
            levelList10.Add(GetVirusBaseList("-253_-398", 75, 2, 200));
            levelList10.Add(GetVirusBaseList("-397_270", 75, 2, 200));
            levelList10.Add(GetVirusBaseList("-600_-90", 100, 2, 200));
            levelList10.Add(GetVirusBaseList("-295_-75", 75, 2, 200));
            levelList10.Add(GetVirusBaseList("378_250", 100, 2, 200));
            levelList10.Add(GetVirusBaseList("700_-30", 100, 2, 200));
            List<LevelPlayer> PlayerList10 = new List<LevelPlayer>();
            PlayerList10.Add(GetLevelPlayer(1, 100));
            PlayerList10.Add(GetLevelPlayer(2, 100));
            PlayerList10.Add(GetLevelPlayer(3, 100));
            AddLevelInfo(10, levelList10, PlayerList10);
            //第十一关
            List<LevelVirusBase> levelList11 = new List<LevelVirusBase>();

            levelList11.Add(GetVirusBaseList("0_350", 75, 2, 200));
            levelList11.Add(GetVirusBaseList("-700_0", 75, 1, 200));
            levelList11.Add(GetVirusBaseList("700_0", 75, 2, 200));
            levelList11.Add(GetVirusBaseList("0_0", 75, 2, 200));
            levelList11.Add(GetVirusBaseList("0_-350", 75, 2, 200));
            levelList11.Add(GetVirusBaseList("300_-100", 75, 2, 200));
            levelList11.Add(GetVirusBaseList("-300_100", 100, 2, 200));
            levelList11.Add(GetVirusBaseList("-300_-100", 75, 2, 200));
            List<LevelPlayer> PlayerList11 = new List<LevelPlayer>();
            PlayerList11.Add(GetLevelPlayer(1, 100));
            PlayerList11.Add(GetLevelPlayer(2, 100));
            PlayerList11.Add(GetLevelPlayer(3, 100));
            PlayerList11.Add(GetLevelPlayer(4, 100));
            AddLevelInfo(11, levelList11, PlayerList11);

            //第12关
            List<LevelVirusBase> levelList12 = new List<LevelVirusBase>();

            levelList12.Add(GetVirusBaseList("0_400", 75, 2, 200));
            levelList12.Add(GetVirusBaseList("-600_-350", 75, 1, 200));
            levelList12.Add(GetVirusBaseList("600_-350", 75, 2, 200));
            levelList12.Add(GetVirusBaseList("-300_-0", 75, 2, 200));
            levelList12.Add(GetVirusBaseList("300_0", 75, 2, 200));
            levelList12.Add(GetVirusBaseList("0_-350", 75, 2, 200));
            levelList12.Add(GetVirusBaseList("-540_270", 75, 2, 200));
            levelList12.Add(GetVirusBaseList("-600_-90", 75, 2, 200));
            levelList12.Add(GetVirusBaseList("480_250", 75, 2, 200));
            levelList12.Add(GetVirusBaseList("700_-30", 75, 2, 200));
            List<LevelPlayer> PlayerList12 = new List<LevelPlayer>();
            PlayerList12.Add(GetLevelPlayer(1, 100));
            PlayerList12.Add(GetLevelPlayer(2, 100));
            PlayerList12.Add(GetLevelPlayer(3, 100));
            PlayerList12.Add(GetLevelPlayer(4, 100));
            AddLevelInfo(12, levelList12, PlayerList12);
            #endregion
            Debug.Log("AddConfig-ok");
        }

        /// <summary>
        /// 添加关卡信息
        /// </summary>
        private void AddLevelInfo(int level, List<LevelVirusBase> baseList, List<LevelPlayer> PlayerList)
        {
            // The given lists are copied into the new LevelInfo's own lists with AddRange. The
            // level is appended after any already in VirusData.LevelInfoList, with no check for a
            // repeated level number.
            LevelInfo info = new LevelInfo();
            info.level = level;
            info.VirusBaseList.AddRange(baseList);
            info.PlayerList.AddRange(PlayerList);
            SimpleSingleton<VirusData>.Instance.LevelInfoList.Add(info);
        }

        /// <summary>
        /// 获取病毒基地
        /// </summary>
        private LevelVirusBase GetVirusBaseList(string posStr, int radius, int attribute, int max)
        {
            // Parses "x_y" like LoadLevelConfig but falls back to Vector3.zero when there are
            // fewer than two parts; "-564_-294" becomes (-564, -294, 0).
            string[] p = posStr.Split('_');
            Vector3 _pos = Vector3.zero;
            if (p.Length >= 2)
            {
                _pos = new Vector3(float.Parse(p[0]), float.Parse(p[1]), 0);
            }
            return new LevelVirusBase() { pos = _pos, radius = radius, attribute = attribute, max = max };
        }
        private LevelPlayer GetLevelPlayer(int baseid, int count)
        {
            return new LevelPlayer() { baseid = baseid, count = count };
        }
        /// <summary>
        /// 战胜病毒 
        /// </summary>
        public void SaveLevelPass(int level, string _time, int score)
        {

            // A level already in PassLevelDic has its time and score replaced by the new values;
            // otherwise a new entry keyed by level is created.
            if (SimpleSingleton<VirusData>.Instance.PassLevelDic.TryGetValue(level, out PassLevelInfo info))
            {
                info.UseTime = _time;
                info.MaxScore = score;
            }
            else
            {
                info = new PassLevelInfo();
                info.Level = level;
                info.UseTime = _time;
                info.MaxScore = score;
                SimpleSingleton<VirusData>.Instance.PassLevelDic[level] = info;
            }
            // The dictionary is updated first, so the file written by UpdatePassLevelInfo and the
            // refreshed main panel both reflect this result.
            SimpleSingleton<VirusApp>.Instance.PassLevelManangerScript.UpdatePassLevelInfo();
            SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts.RefreshData(1);

        }
    }
}
