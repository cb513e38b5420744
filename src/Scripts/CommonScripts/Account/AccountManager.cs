/*
 * Keeps the player's account as AES-encrypted JSON in VirusInfo/virusToken.txt and mirrors it in
 * the shared VirusData.User. CreateAccountInfo builds a new record with a random ID and head,
 * writes it and fills User. SaveAccountInfo serializes the current User, and LoadAccountInfo
 * decrypts and parses the file back into User. The daily Tili reset depends on the "tili"
 * PlayerPrefs date, which is written at creation and checked on each load; a changed day triggers
 * SaveAccountInfo.
 */
using System;
using UnityEngine;
using VirusGame;

public class AccountManager
{
    #region 账号存储

    public static void CreateAccountInfo(string unionid, string nickname, string sex, string headurl)
    {
        Debug.Log("创建账号,存储信息");
        // Integer Range excludes the maximum, so the ID falls in 11000 to 99998 and the head in 1
        // to 4.
        int playerId = UnityEngine.Random.Range(11000, 99999);
        int head = UnityEngine.Random.Range(1, 5);
        // Only an empty name is replaced. A null name stays null in User and is written as an
        // empty string in the JSON.
        if(nickname == "")
        {
            nickname = "游客" + UnityEngine.Random.Range(10000, 99999);
        }

        // Field names here must match the keys LoadAccountInfo reads. Order does not matter,
        // because parsing is by name.
        string info_json = "{";
        info_json += ("\"PlayerID\":" + playerId + ",");
        info_json += ("\"PlayerHead\":" + head + ",");
        info_json += ("\"PlayerLv\":" + 1 + ",");
        info_json += ("\"Count\":" + 1 + ",");
        info_json += ("\"ResetCount\":" + 0 + ",");
        info_json += ("\"Speed\":" + 1 + ",");
        info_json += ("\"Defense\":" + 1 + ",");
        info_json += ("\"Strength\":" + 1 + ",");
        info_json += ("\"Breed\":" + 1 + ",");
        info_json += ("\"Cor\":" + 2 + ",");
        info_json += ("\"Tili\":" + 5 + ",");
        info_json += ("\"PlayerName\":\"" + EscapeJson(nickname) + "\",");
        info_json += ("\"unionid\":\"" + EscapeJson(unionid) + "\",");
        info_json += ("\"headurl\":\"" + EscapeJson(headurl) + "\",");
        info_json += "\"Sign\":\"" + "" + "\"";

        info_json += "}";

        // Uses the shared AESHelper key, so LoadAccountInfo can read only files written with that
        // same key.
        string jiaTxt = GarleTix.AESHelper.Encrypt(info_json, GarleTix.AESHelper.key);

        // The folder is made under Application.persistentDataPath but the file goes under
        // VirusDataPath, so the write relies on the two paths being the same.
        FileTools.CreateFolder(Application.persistentDataPath, "VirusInfo");
        FileTools.CreateFile(SimpleSingleton<VirusData>.Instance.VirusDataPath + "/VirusInfo", "virusToken.txt", jiaTxt);

        //数据保存到本地
        SimpleSingleton<VirusData>.Instance.User = new UserInfo();
        SimpleSingleton<VirusData>.Instance.User.PlayerID = playerId;
        SimpleSingleton<VirusData>.Instance.User.PlayerHead = head;
        SimpleSingleton<VirusData>.Instance.User.PlayerLv = 1;
        SimpleSingleton<VirusData>.Instance.User.Count = 1;
        SimpleSingleton<VirusData>.Instance.User.ResetCount = 0;
        SimpleSingleton<VirusData>.Instance.User.Speed = 1;
        SimpleSingleton<VirusData>.Instance.User.Defense = 1;
        SimpleSingleton<VirusData>.Instance.User.Strength = 1;
        SimpleSingleton<VirusData>.Instance.User.Breed = 1;
        SimpleSingleton<VirusData>.Instance.User.Cor = 2;
        SimpleSingleton<VirusData>.Instance.User.Tili = 5;
        SimpleSingleton<VirusData>.Instance.User.PlayerName = nickname;
        SimpleSingleton<VirusData>.Instance.User.unionid = unionid;
        SimpleSingleton<VirusData>.Instance.User.headUrl = headurl;
        SimpleSingleton<VirusData>.Instance.User.Sign = "";

        //保存体力恢复时间
        string time = DateTime.Now.ToString("yyy-MM-dd");
        // Load compares this stamp as a string against today's date in the same format, so the two
        // format strings must stay identical.
        PlayerPrefs.SetString("tili", time);

        // The refresh is skipped when no main panel script is set.
        if (SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts)
        {
            SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts.ShowUserInfo();
        }
    }

    /// <summary>
    /// Requires User to be set. It rewrites the whole file from the current User, including Sign,
    /// which creation always leaves empty.
    /// </summary>
    public static void SaveAccountInfo()
    {
        string info_json = "{";
        info_json += ("\"PlayerID\":" + SimpleSingleton<VirusData>.Instance.User.PlayerID + ",");
        info_json += ("\"PlayerHead\":" + SimpleSingleton<VirusData>.Instance.User.PlayerHead + ",");
        info_json += ("\"Count\":" + SimpleSingleton<VirusData>.Instance.User.Count + ",");
        info_json += ("\"PlayerLv\":" + SimpleSingleton<VirusData>.Instance.User.PlayerLv + ",");
        info_json += ("\"ResetCount\":" + SimpleSingleton<VirusData>.Instance.User.ResetCount + ",");
        info_json += ("\"Speed\":" + SimpleSingleton<VirusData>.Instance.User.Speed + ",");
        info_json += ("\"Defense\":" + SimpleSingleton<VirusData>.Instance.User.Defense + ",");
        info_json += ("\"Strength\":" + SimpleSingleton<VirusData>.Instance.User.Strength + ",");
        info_json += ("\"Breed\":" + SimpleSingleton<VirusData>.Instance.User.Breed + ",");
        info_json += ("\"Cor\":" + SimpleSingleton<VirusData>.Instance.User.Cor + ",");
        info_json += ("\"PlayerName\":\"" + EscapeJson(SimpleSingleton<VirusData>.Instance.User.PlayerName) + "\",");
        info_json += ("\"unionid\":\"" + EscapeJson(SimpleSingleton<VirusData>.Instance.User.unionid) + "\",");
        info_json += ("\"headurl\":\"" + EscapeJson(SimpleSingleton<VirusData>.Instance.User.headUrl) + "\",");
        info_json += ("\"Tili\":" + SimpleSingleton<VirusData>.Instance.User.Tili + ",");
        info_json += "\"Sign\":\"" + EscapeJson(SimpleSingleton<VirusData>.Instance.User.Sign) + "\"";
            
        info_json += "}";

        string jiaTxt = GarleTix.AESHelper.Encrypt(info_json, GarleTix.AESHelper.key);

        FileTools.CreateFolder(Application.persistentDataPath, "VirusInfo");
        FileTools.CreateFile(SimpleSingleton<VirusData>.Instance.VirusDataPath + "/VirusInfo", "virusToken.txt", jiaTxt);

        if (SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts)
        {
            SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts.ShowUserInfo();
        }
    }

    public static bool LoadAccountInfo()
    {
        string info = FileTools.LoadFile(SimpleSingleton<VirusData>.Instance.VirusDataPath + "/VirusInfo", "virusToken.txt", false);

        // Empty or missing file content returns false before any decryption.
        if (string.IsNullOrEmpty(info))
        {
            return false;
        }

        string jieTxt = GarleTix.AESHelper.Decrypt(info, GarleTix.AESHelper.key);

        // Decrypt returns "" on failure, so a corrupt file also reports false. Decrypted text that
        // is not valid JSON makes ToObject throw, and nothing here catches it.
        if (!string.IsNullOrEmpty(jieTxt))
        {
            JsonData LJsonData = JsonMapper.ToObject(jieTxt);

            int PlayerID = -1;
            JsonUtil.TryGetValue(LJsonData, "PlayerID", out PlayerID);
            int PlayerHead = -1;
            JsonUtil.TryGetValue(LJsonData, "PlayerHead", out PlayerHead);
            int PlayerLv = -1;
            JsonUtil.TryGetValue(LJsonData, "PlayerLv", out PlayerLv);
            int Count = 0;
            JsonUtil.TryGetValue(LJsonData, "Count", out Count);
            int ResetCount = 0;
            JsonUtil.TryGetValue(LJsonData, "ResetCount", out ResetCount);
            int Speed = 0;
            JsonUtil.TryGetValue(LJsonData, "Speed", out Speed);
            int Defense = 0;
            JsonUtil.TryGetValue(LJsonData, "Defense", out Defense);
            int Strength = 0;
            JsonUtil.TryGetValue(LJsonData, "Strength", out Strength);
            int Breed = 0;
            JsonUtil.TryGetValue(LJsonData, "Breed", out Breed);
            int Cor = 0;
            JsonUtil.TryGetValue(LJsonData, "Cor", out Cor);
            string PlayerName = "";
            JsonUtil.TryGetValue(LJsonData, "PlayerName", out PlayerName);
            string unionid = "";
            JsonUtil.TryGetValue(LJsonData, "unionid", out unionid);
            string headUrl = "";
            JsonUtil.TryGetValue(LJsonData, "headurl", out headUrl);
            string Sign = "";
            JsonUtil.TryGetValue(LJsonData, "Sign", out Sign);
            int Tili = 0;
            JsonUtil.TryGetValue(LJsonData, "Tili", out Tili);


            // The parsed values replace User wholesale before the check below may change Tili.
            SimpleSingleton<VirusData>.Instance.User = new UserInfo();
            SimpleSingleton<VirusData>.Instance.User.PlayerID = PlayerID;
            SimpleSingleton<VirusData>.Instance.User.PlayerHead = PlayerHead;
            SimpleSingleton<VirusData>.Instance.User.PlayerLv = PlayerLv;
            SimpleSingleton<VirusData>.Instance.User.Count = Count;
            SimpleSingleton<VirusData>.Instance.User.ResetCount = ResetCount;
            SimpleSingleton<VirusData>.Instance.User.Speed = Speed;
            SimpleSingleton<VirusData>.Instance.User.Defense = Defense;
            SimpleSingleton<VirusData>.Instance.User.Strength = Strength;
            SimpleSingleton<VirusData>.Instance.User.Breed = Breed;
            SimpleSingleton<VirusData>.Instance.User.Cor = Cor;
            SimpleSingleton<VirusData>.Instance.User.PlayerName = PlayerName;
            SimpleSingleton<VirusData>.Instance.User.headUrl = headUrl;
            SimpleSingleton<VirusData>.Instance.User.unionid = unionid;
            SimpleSingleton<VirusData>.Instance.User.Sign = Sign;
            SimpleSingleton<VirusData>.Instance.User.Tili = Tili;

            //先获取之前储存的体力恢复时间
            string lastDay = PlayerPrefs.GetString("tili");
            string day = DateTime.Now.ToString("yyy-MM-dd");
            // On the first load of a new day, or when no stamp is stored, Tili goes back to 5 and
            // is saved at once. SaveAccountInfo also refreshes the main panel.
            if (string.IsNullOrEmpty(lastDay) || lastDay != day)
            {
                PlayerPrefs.SetString("tili", day);

                SimpleSingleton<VirusData>.Instance.User.Tili = 5;

                SaveAccountInfo();
            }

            // True means User was filled from the file, whether or not the Tili reset ran.
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 转义Json字符串里的反斜杠和引号
    /// </summary>
    private static string EscapeJson(string value)
    {
        // Backslashes are doubled before quotes are escaped, so the added backslashes are not
        // doubled again: a"b\ becomes a\"b\\. Only these two characters are handled, and null
        // passes through as null.
        return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    #endregion
}
