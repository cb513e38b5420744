/*
 * Persists cleared-level records. Awake registers the component on VirusApp and reads
 * PassLevelInfo.txt, a JSON array of {Level, UseTime, MaxScore} objects, into
 * VirusData.PassLevelDic. UpdatePassLevelInfo writes the whole dictionary back to that file, and
 * LevelManager.SaveLevelPass calls it after each change.
 */
using LitJson;
using System;
using UnityEngine;
namespace VirusGame
{
    /// <summary>
    /// 胜利关卡信息
    /// </summary>
    public class PassLevelMananger : MonoBehaviour
    {
        private void Awake()
        {
            SimpleSingleton<VirusApp>.Instance.PassLevelManangerScript = this;
            LoadPassLevelConfig();
        }

        private void LoadPassLevelConfig()
        {
            try
            {
                
                var exist = FileTools.FileExists(SimpleSingleton<VirusData>.Instance.VirusDataPath + "/VirusInfo", "PassLevelInfo.txt");
                // With no saved file, the VirusInfo folder is created and loading stops, leaving
                // PassLevelDic as it was.
                if (!exist)
                {
                    FileTools.CreateFolder(Application.persistentDataPath, "VirusInfo");
                    return;
                }
                string path = SimpleSingleton<VirusData>.Instance.VirusDataPath + "/VirusInfo";
                string content = FileTools.LoadFile(path, "PassLevelInfo.txt",false);
                // An empty file is logged and skipped the same way, with no entries added.
                if (string.IsNullOrEmpty(content))
                {
                    Debug.Log("通关信息为null");
                    return;
                }
                JsonData obj = JsonMapper.ToObject(content);
                for (int i = 0; i < obj.Count; i++)
                {
                    JsonData jsonData = obj[i];
                    int Level;
                    JsonUtil.TryGetValue(jsonData, "Level", out Level);
                    string UseTime;
                    JsonUtil.TryGetValue(jsonData, "UseTime", out UseTime);
                    int MaxScore;
                    JsonUtil.TryGetValue(jsonData, "MaxScore", out MaxScore);
                    PassLevelInfo info = new PassLevelInfo();
                    info.Level = Level;
                    info.UseTime = UseTime;
                    info.MaxScore = MaxScore;
                    // Entries are keyed by their Level, so a later duplicate in the file replaces
                    // an earlier one.
                    SimpleSingleton<VirusData>.Instance.PassLevelDic[Level] = info;
                }
            }
            catch (Exception error)
            {
                // Any read or parse error is logged and not rethrown; entries added before the
                // error stay in the dictionary.
                Debug.LogError("LoadPassLevelConfig_error:" + error);
            }
        }
        public void UpdatePassLevelInfo()
        {
            // Builds the JSON array by hand. Each entry ends with a comma, which is cut off only
            // when at least one entry was written. Two entries give [{…},{…}] and an empty
            // dictionary gives [].
            string result = "[";
            bool isAdd = false;
            foreach (var vInfo in SimpleSingleton<VirusData>.Instance.PassLevelDic.Values)
            {
                result += "{\"Level\":" + vInfo.Level + ",";
                result += "\"UseTime\":\"" + vInfo.UseTime + "\",";
                result += "\"MaxScore\":" + vInfo.MaxScore + "},";
                isAdd = true;
            }
            if (isAdd)
            {
                result = result.Substring(0, result.Length - 1);
            }
            result += "]";
            // The folder is ensured before writing, and the whole dictionary is serialised on
            // every call.
            FileTools.CreateFolder(Application.persistentDataPath, "VirusInfo");
            FileTools.CreateFile(SimpleSingleton<VirusData>.Instance.VirusDataPath + "/VirusInfo", "PassLevelInfo.txt", result);
        }

    }
}
