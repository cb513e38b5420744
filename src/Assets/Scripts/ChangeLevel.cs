/*
 * Generates level data files in the game's persistent data folder. Start only writes
 * newLevel/pass.txt, a JSON array of pass records for levels 1 to 205 that all share one use time
 * and max score. LoadLevelConfig reads the level JSON resources 9 to 55 into LevelInfo objects and
 * appends them to VirusData.LevelInfoList. ChangeLevelConfig renumbers one such level and adds
 * three players, then WriteToTxt serializes it as newLevel/<level>.txt in the same key layout that
 * LoadLevelConfig reads.
 */
using UnityEngine;
using System.Collections.Generic;
using VirusGame;

public class changeLevel : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        CreatePassLevelTxt();
    }

    void CreatePassLevelTxt()
    {
        string config = "[";
        // The upper bound is exclusive, so i runs from 1 to 205 and yields 205 entries, each
        // ending in a comma.
        for (int i = 1; i < 206; i++)
        {
            string info = "{\"Level\":" + i + ",";
            info += ("\"UseTime\":\"00:00:33\",");
            info += ("\"MaxScore\":10909}," + "");

            config += info;
        }

        // Strips the comma left by the last entry. The loop always runs, so the last character is
        // always that comma: "[{...},{...}," becomes "[{...},{...}" before the closing bracket is
        // added.
        config = config.Substring(0, config.Length - 1);
        config += "]";


        // Unlike WriteToTxt, no CreateFolder call comes before this write.
        FileTools.CreateFile(Application.persistentDataPath + "/newLevel", "pass.txt", config);
    }

    void LoadLevelConfig()
    {
        for (int i = 9; i < 56; i++)
        {
            Debug.Log("LoadLevelConfig " + i);
            // Loads assets 9 through 55. A missing asset gives null, and the ToString call on the
            // next line then throws.
            Object textAsset = Resources.Load("res/LevelConfig/" + i);
            JsonData LJsonData = JsonMapper.ToObject(textAsset.ToString());

            LevelInfo info = new LevelInfo();
            int level = 0;
            JsonUtil.TryGetValue(LJsonData, "level", out level);
            int baseCount = 0;
            JsonUtil.TryGetValue(LJsonData, "baseCount", out baseCount);
            int playerCount = 0;
            JsonUtil.TryGetValue(LJsonData, "playerCount", out playerCount);
            info.level = level;
            List<LevelVirusBase> levelBaseList = new List<LevelVirusBase>();
            for (int j = 0; j < baseCount; j++)
            {
                JsonData virusBase;
                // Each base is a nested object keyed virusBase0 up to virusBase{baseCount-1}, the
                // same names WriteToTxt emits.
                JsonUtil.TryGetValueNew(LJsonData, "virusBase" + j, out virusBase);
                LevelVirusBase levelVirusBase = new LevelVirusBase();
                string pos = "";
                JsonUtil.TryGetValue(virusBase, "pos", out pos);
                int radius = 0;
                JsonUtil.TryGetValue(virusBase, "radius", out radius);
                int attribute = -1;
                JsonUtil.TryGetValue(virusBase, "attribute", out attribute);
                int max = 0;
                JsonUtil.TryGetValue(virusBase, "max", out max);
                // Positions are stored as "x_y", so "120_-45" becomes (120, -45, 0). A value with
                // no underscore leaves pos at its Vector3.zero default.
                string[] posStr = pos.Split(new char[] { '_' });
                if (posStr.Length >= 2)
                {
                    Vector3 LevelPos = new Vector3(float.Parse(posStr[0]), float.Parse(posStr[1]), 0);
                    levelVirusBase.pos = LevelPos;
                }
                levelVirusBase.radius = radius;
                levelVirusBase.attribute = attribute;
                levelVirusBase.max = max;
                levelBaseList.Add(levelVirusBase);
            }
            info.VirusBaseList.AddRange(levelBaseList);

            List<LevelPlayer> playersList = new List<LevelPlayer>();
            for (int k = 0; k < playerCount; k++)
            {
                LevelPlayer levelPlayer = new LevelPlayer();
                JsonData player;
                // Players are keyed player0 up to player{playerCount-1}.
                JsonUtil.TryGetValueNew(LJsonData, "player" + k, out player);
                int baseid = -1;
                JsonUtil.TryGetValue(player, "baseid", out baseid);
                int count = 100;
                JsonUtil.TryGetValue(player, "count", out count);
                levelPlayer.baseid = baseid;
                levelPlayer.count = count;
                playersList.Add(levelPlayer);
            }
            info.PlayerList.AddRange(playersList);

            // Appends without clearing, so running this twice puts every level in the shared list
            // twice.
            SimpleSingleton<VirusData>.Instance.LevelInfoList.Add(info);
        }
    }

    /// <summary>
    /// Reads PlayerList[1], so the level needs at least two players or this throws. The three added
    /// players copy that player's count onto bases 4, 5 and 6, and the result is written at once
    /// under the new level number.
    /// </summary>
    void ChangeLevelConfig(LevelInfo levelInfo, int startLv)
    {
        levelInfo.level = startLv;

        LevelPlayer lv1 = new LevelPlayer();
        lv1.baseid = 4;
        lv1.count = levelInfo.PlayerList[1].count;
        levelInfo.PlayerList.Add(lv1);

        LevelPlayer lv2 = new LevelPlayer();
        lv2.baseid = 5;
        lv2.count = levelInfo.PlayerList[1].count;
        levelInfo.PlayerList.Add(lv2);

        LevelPlayer lv3 = new LevelPlayer();
        lv3.baseid = 6;
        lv3.count = levelInfo.PlayerList[1].count;
        levelInfo.PlayerList.Add(lv3);

        WriteToTxt(levelInfo);
    }

    void WriteToTxt(LevelInfo level)
    {
        FileTools.CreateFolder(Application.persistentDataPath, "newLevel");

        string info = "";
        info += "{\"level\":" + level.level + ",";
        info += string.Format("\"baseCount\":{0},", level.VirusBaseList.Count);
        info += string.Format("\"playerCount\":{0},", level.PlayerList.Count);
        for (int i = 0; i < level.VirusBaseList.Count; i++)
        {
            LevelVirusBase levelVirusBase = level.VirusBaseList[i];
            info += (string.Format("\"virusBase{0}\":", i)) + "{";
            // Coordinates are cast to int, which truncates toward zero, so (12.7, -3.4) is written
            // as "12_-3".
            info += "\"pos\":\"" + (int)levelVirusBase.pos.x + "_" + (int)levelVirusBase.pos.y + "\",";
            info += string.Format("\"radius\":{0},", levelVirusBase.radius);
            info += string.Format("\"attribute\":{0},", levelVirusBase.attribute);
            info += string.Format("\"max\":{0}", levelVirusBase.max);
            info += "},";
        }

        for (int i = 0; i < level.PlayerList.Count; i++)
        {
            LevelPlayer levelVirusBase = level.PlayerList[i];
            info += (string.Format("\"player{0}\":", i)) + "{";
            info += string.Format("\"baseid\":{0},", levelVirusBase.baseid);
            info += string.Format("\"count\":{0}", levelVirusBase.count);
            info += "},";
        }

        // Removes the trailing comma after the last object. With both lists empty it removes the
        // comma after playerCount, so the output is still valid JSON.
        info = info.Substring(0, info.Length - 1);
        info += "}";

        FileTools.CreateFile(Application.persistentDataPath + "/newLevel", string.Format("{0}.txt", level.level), info);
    }
}
