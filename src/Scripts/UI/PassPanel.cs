/*
 * Builds the level-select list from VirusData.LevelInfoList, one cloned LvItem row per level. A
 * level in PassLevelDic shows its time and score. The first level missing from PassLevelDic is
 * playable, and any later missing level is locked. Clicking a playable row spends one stamina
 * (Tili), saves, starts the level through VirusStartGameScripts, and hides the panel. With no
 * stamina, it instead offers an ad that adds one. RefreshData destroys the rows and rebuilds them,
 * because LoadAllLevel only appends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    public class PassPanel : MonoBehaviour
    {
        private Button BackBtn;

        private Transform Content;
        private GameObject LvItem;

        private List<GameObject> LevelObjList = new List<GameObject>();
        
        private void Awake()
        {
            BackBtn =transform.Find("BackBtn").GetComponent<Button>();
            Content=transform.Find("Scroll View/Viewport/Content");
            LvItem=Content.Find("LvItem").gameObject;
        }

        private void Start()
        {
          
            BackBtn.onClick.AddListener(() =>
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    this.gameObject.SetActive(false);
                });

            LoadAllLevel();
          
        }

        
        public void LoadAllLevel()
        {
            // Counts unfinished levels seen so far in list order. Only the row where it first
            // becomes 1 unlocks. Example: levels 1 to 4 with 1 and 3 cleared give 1 win, 2 play, 3
            // win, 4 locked.
            int pendingNum = 0;
            for (int i = 0; i < SimpleSingleton<VirusData>.Instance.LevelInfoList.Count; i++)
            {
                GameObject GO = GameObject.Instantiate(LvItem);
                GO.transform.SetParent(Content);
                GO.transform.localPosition = Vector3.zero;
                GO.transform.localRotation = Quaternion.Euler(Vector3.zero);
                GO.transform.localScale = Vector3.one;

                LevelInfo level = SimpleSingleton<VirusData>.Instance.LevelInfoList[i];
                /// 等级
                GO.transform.Find("Lv").GetComponent<Text>().text = "关卡 #" + level.level;

                /// 是否完成
                bool isFinish = false;
                /// 是否可以游玩
                bool isPlay = false;

                PassLevelInfo _pass;
                // Keyed by level number, so a row counts as finished exactly when its number is in
                // PassLevelDic, whatever its position.
                if (SimpleSingleton<VirusData>.Instance.PassLevelDic.TryGetValue(level.level, out _pass))
                {
                    isFinish = true;
                    /// 刷新数据
                    GO.transform.Find("win/Time").GetComponent<Text>().text = _pass.UseTime;
                    GO.transform.Find("win/Count").GetComponent<Text>().text = _pass.MaxScore + "";
                }
                else
                {
                    pendingNum++;
                }

                if(isFinish)
                {
                    /// 这一关已经过了
                    isPlay = true;
                    GO.transform.Find("win").gameObject.SetActive(true);
                    GO.transform.Find("lock").gameObject.SetActive(false);
                    GO.transform.Find("play").gameObject.SetActive(false);
                }
                else
                {
                    if(pendingNum == 1)
                    {
                        /// 可以游戏
                        isPlay = true;
                        GO.transform.Find("lock").gameObject.SetActive(false);
                        GO.transform.Find("play").gameObject.SetActive(true);

                    }
                    else
                    {
                        isPlay = false;
                        GO.transform.Find("lock").gameObject.SetActive(true);
                        GO.transform.Find("play").gameObject.SetActive(false);
                    }
                }

                GO.GetComponent<Button>().onClick.AddListener(() =>
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    if(!isPlay)
                    {
                        Debug.Log("心急吃不了热豆腐,请先通关前面的关卡");
                        return;
                    }
                  
                    /// 检查体力
                    if (SimpleSingleton<VirusData>.Instance.User.Tili <= 0)
                    {
                        Debug.Log("体力不足，是否观看广告？");
                        SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("体力不足，是否观看广告增加体力？", () =>
                            {
                                SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("reward_normal_v", () =>
                                {                          
                                    SimpleSingleton<VirusData>.Instance.User.Tili += 1;
                                    AccountManager.SaveAccountInfo();
                                });
                            }
                        );
                        return;
                    }
                    // Stamina is spent and saved before the game panel loads.
                    SimpleSingleton<VirusData>.Instance.User.Tili -= 1;
                    AccountManager.SaveAccountInfo();
                    SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.LoadGamePanel(level);
                    this.gameObject.SetActive(false);
                });
              
                GO.SetActive(true);

                LevelObjList.Add(GO);

            }
        }

        /// <summary>
        /// Destroys the current rows before calling LoadAllLevel, which only appends; without this
        /// the rows would be duplicated.
        /// </summary>
        public void RefreshData()
        {
            for (int i = 0; i < LevelObjList.Count; i++)
            {
                GameObject.Destroy(LevelObjList[i]);
            }

            LevelObjList.Clear();
            LoadAllLevel();
        }
    }
}
