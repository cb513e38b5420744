/*
 * Drives the in-game HUD for one level. It wires up the win and lose result screens, the return
 * button and four ad-rewarded attribute boosts, and it shows the level number and the elapsed
 * time. Awake looks up every child by path and registers the panel with VirusApp, and Start then
 * attaches click listeners to those references. SetLevelInfo stores the chosen level in
 * VirusPlayingData so that NextLevel and GameAgain can reload from it later. ShowGameResult scores
 * a win, saves the pass record when it is new or beaten, and picks which result screen to show.
 * Retrying or advancing spends one unit of User.Tili, and when none is left the player is offered
 * an ad that adds one back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    public class VirusGamePanel : MonoBehaviour
    {
        /// <summary>
        /// Component added to the VirusPanel child in Awake; SetLevelInfo passes it the level to
        /// build.
        /// </summary>
        VirusPanel virusPanel;
        GameObject GameOverPanel;
        GameObject WinObj;
        GameObject LostObj;
        Button returnBtn;

        Button defenseBtn;
        Button speedBtn;
        Button breedBtn;
        Button strengthBtn;
        Image defenseBtnImg;
        Image speedBtnImg;
        Image breedBtnImg;
        Image strengthBtnImg;

        Text timeTxt;
        Text lvTxt;
        int waitTime = 60;//冷却时间 秒
        int continueTime = 5 * 1000;//持续时间毫秒
        /// <summary>
        /// Amount passed to ChangePlayerBaseAttribute when a boost starts; the scheduled task
        /// passes 0 when the boost ends.
        /// </summary>
        float addRate = 0.3f;//增加比例
        private void Awake()
        {
            // Registers this panel with VirusApp so other scripts can reach it through the
            // singleton.
            SimpleSingleton<VirusApp>.Instance.VirusGamePanelScripts = this;
            // Both game components are attached here at runtime; only the VirusPanel reference is
            // kept for later use.
            virusPanel = transform.Find("VirusPanel").gameObject.AddComponent<VirusPanel>();
            transform.Find("VirusUnitsPanel").gameObject.AddComponent<VirusUnitsPanel>();

            // Every Find path below must exist under this panel, because a missing child makes
            // Find return null and the chained call throws.
            GameOverPanel = transform.Find("GameOverPanel").gameObject;
            WinObj = GameOverPanel.transform.Find("Win").gameObject;
            LostObj = GameOverPanel.transform.Find("Lost").gameObject;

            returnBtn = transform.Find("return").GetComponent<Button>();

            // Each boost has a button and a separate mask Image; the mask is shown while the boost
            // is cooling down, and imageTools animates its fill.
            defenseBtn = transform.Find("defense/defenseBtn").GetComponent<Button>();
            speedBtn = transform.Find("speed/speedBtn").GetComponent<Button>();
            breedBtn = transform.Find("breed/breedBtn").GetComponent<Button>();
            strengthBtn = transform.Find("strength/strengthBtn").GetComponent<Button>();
            defenseBtnImg = transform.Find("defense/defenseBtnMask").GetComponent<Image>();
            speedBtnImg = transform.Find("speed/speedBtnMask").GetComponent<Image>();
            breedBtnImg = transform.Find("breed/breedBtnMask").GetComponent<Image>();
            strengthBtnImg = transform.Find("strength/strengthBtnMask").GetComponent<Image>();
            timeTxt = transform.Find("timeimg/txt").GetComponent<Text>();
            lvTxt = transform.Find("lvTxt").GetComponent<Text>();

        }
        // Use this for initialization
        void Start()
        {
            //胜利界面点击按钮
            WinObj.transform.Find("NextLevel").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Every result-screen button plays the same click sound before acting, and the Win
                // and Lost screens each have their own ToMainPanel, ToAttributePanel and
                // ToPassPanel buttons bound to the same handlers. Binding happens in Start, after
                // every Awake has run, so the references found in Awake are ready.
                VirusMusic.instance.PlayAudioEffect("virusclick");
                NextLevel();
            });
            WinObj.transform.Find("ToMainPanel").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                ToMainPanel();
            });
            WinObj.transform.Find("ToAttributePanel").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                ToAttributePanel();
            });
            WinObj.transform.Find("ToPassPanel").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                ToPassPanel();
            });
            //失败界面
            LostObj.transform.Find("GameAgain").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                GameAgain();
            });
            LostObj.transform.Find("ToMainPanel").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                ToMainPanel();
            });
            LostObj.transform.Find("ToAttributePanel").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                ToAttributePanel();
            });
            LostObj.transform.Find("ToPassPanel").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                ToPassPanel();
            });


            //返回按钮
            returnBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                ToMainPanel();
            });
            //广告按钮绑定 
            defenseBtn.onClick.AddListener(() =>
            {
                // The boost buttons play no click sound; each one goes straight to its
                // confirm-then-ad flow.
                GetDefenseAction();
            });
            speedBtn.onClick.AddListener(() =>
            {
                GetSpeedAction();
            });
            breedBtn.onClick.AddListener(() =>
            {
                GetBreedAction();
            });
            strengthBtn.onClick.AddListener(() =>
            {
                GetStrengthAction();
            });

            // The timer and the return button are shown at start, and ShowGameResult hides both
            // when the level ends.
            timeTxt.gameObject.SetActive(true);
            returnBtn.gameObject.SetActive(true);
        }

        /// <summary>
        /// A banner ad is requested whenever this panel becomes active and closed when it is
        /// deactivated, so showing or hiding the panel also controls the banner.
        /// </summary>
        private void OnEnable()
        {
            SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("banner_load_show", null);
        }
        private void OnDisable()
        {
            SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.CloseBannerAd();
        }
        /// <summary>
        /// Formats VirusPlayingData.UseTime through VirusTools.GetTimeStr; the panel does not
        /// refresh the timer on its own, so the text changes only when this is called.
        /// </summary>
        public void ShowUseTime()
        {
            timeTxt.text = SimpleSingleton<VirusTools>.Instance.GetTimeStr(SimpleSingleton<VirusPlayingData>.Instance.UseTime);

        }
        /// <summary>
        /// 获取防御属性提升
        /// </summary>
        public void GetDefenseAction()
        {
            // Uses three nested callbacks: the notice confirms, the rewarded ad plays, and the
            // boost is applied only when the ad callback fires. The mask is then shown and the
            // defense bonus is set to addRate. A task scheduled after continueTime resets the
            // bonus to 0, and the mask fill runs over waitTime and hides the mask when it
            // completes.
            SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("确定观看广告临时增加防御吗？", () =>
            {
                SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("reward_normal_v", () =>
                {
                    Debug.Log("GetDefenseAction " + System.DateTime.Now.ToString("hh:mm:ss"));
                    // Unity's bool check on the Image skips the call if the object has been
                    // destroyed by the time the ad callback arrives.
                    if (defenseBtnImg)
                        defenseBtnImg.gameObject.SetActive(true);
                    SimpleSingleton<VirusPlayingData>.Instance.ChangePlayerBaseAttribute(AttributeType.Defense, addRate);
                    SimpleSingleton<VirusApp>.Instance.TimeManagerScript.AddSchedule(new TimeManager.TaskEvent(() =>
                    {
                        Debug.Log("GetDefenseAction Over:" + System.DateTime.Now.ToString("hh:mm:ss"));
                        SimpleSingleton<VirusPlayingData>.Instance.ChangePlayerBaseAttribute(AttributeType.Defense, 0);
                    }), continueTime);
                    // The cooldown and the boost run independently: with the default values the
                    // bonus ends after 5 seconds, while the mask stays visible for 60.
                    SimpleSingleton<VirusApp>.Instance.imageTools.ChangeImgFillAmount(defenseBtnImg, waitTime, waitTime, 0, () =>
                    {
                        Debug.Log("GetDefenseAction CD:" + System.DateTime.Now.ToString("hh:mm:ss"));
                        if (defenseBtnImg)
                            defenseBtnImg.gameObject.SetActive(false);
                    });
                });
            });
        }
        /// <summary>
        /// 速度属性加成
        /// </summary>
        public void GetSpeedAction()
        {
            // Same flow as GetDefenseAction, applied to AttributeType.Speed and without the debug
            // logging.
            SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("确定观看广告临时增强速度吗？", () =>
            {
                SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("reward_normal_v", () =>
                {
                    if (speedBtnImg)
                        speedBtnImg.gameObject.SetActive(true);
                    SimpleSingleton<VirusPlayingData>.Instance.ChangePlayerBaseAttribute(AttributeType.Speed, addRate);
                    SimpleSingleton<VirusApp>.Instance.TimeManagerScript.AddSchedule(new TimeManager.TaskEvent(() =>
                    {
                        SimpleSingleton<VirusPlayingData>.Instance.ChangePlayerBaseAttribute(AttributeType.Speed, 0);
                    }), continueTime);
                    SimpleSingleton<VirusApp>.Instance.imageTools.ChangeImgFillAmount(speedBtnImg, waitTime, waitTime, 0, () =>
                    {
                        if (speedBtnImg)
                            speedBtnImg.gameObject.SetActive(false);                        
                    });
                });
            });
        }
        /// <summary>
        /// 繁殖加成
        /// </summary>
        public void GetBreedAction()
        {
            // Same flow as GetDefenseAction, applied to AttributeType.Breed.
            SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("确定观看广告临时增强繁殖吗？", () =>
            {
                SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("reward_normal_v", () =>
                {
                    if (breedBtnImg)
                        breedBtnImg.gameObject.SetActive(true);
                    SimpleSingleton<VirusPlayingData>.Instance.ChangePlayerBaseAttribute(AttributeType.Breed, addRate);
                    SimpleSingleton<VirusApp>.Instance.TimeManagerScript.AddSchedule(new TimeManager.TaskEvent(() =>
                    {
                        SimpleSingleton<VirusPlayingData>.Instance.ChangePlayerBaseAttribute(AttributeType.Breed, 0);
                    }), continueTime);
                    SimpleSingleton<VirusApp>.Instance.imageTools.ChangeImgFillAmount(breedBtnImg, waitTime, waitTime, 0, () =>
                    {
                        if (breedBtnImg)
                            breedBtnImg.gameObject.SetActive(false);
                    });
                });
            });
        }
        /// <summary>
        /// 力量加成
        /// </summary>
        public void GetStrengthAction()
        {
            // Same flow as GetDefenseAction, applied to AttributeType.Strength.
            SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("确定观看广告临时增强力量吗？", () =>
            {
                SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("reward_normal_v", () =>
                {
                    if (strengthBtnImg)
                        strengthBtnImg.gameObject.SetActive(true);
                    SimpleSingleton<VirusPlayingData>.Instance.ChangePlayerBaseAttribute(AttributeType.Strength, addRate);
                    SimpleSingleton<VirusApp>.Instance.TimeManagerScript.AddSchedule(new TimeManager.TaskEvent(() =>
                    {
                        SimpleSingleton<VirusPlayingData>.Instance.ChangePlayerBaseAttribute(AttributeType.Strength, 0);
                    }), continueTime);
                    SimpleSingleton<VirusApp>.Instance.imageTools.ChangeImgFillAmount(strengthBtnImg, waitTime, waitTime, 0, () =>
                    {
                        if (strengthBtnImg)
                            strengthBtnImg.gameObject.SetActive(false);
                    });
                });
            });
        }

        /// <summary>
        /// Starts a level: it plays the game music, records the level globally, and then has
        /// VirusPanel build it. ChooseLevel must be set here, because NextLevel and GameAgain read
        /// it back later and do nothing when it is null.
        /// </summary>
        public void SetLevelInfo(LevelInfo level)
        {
            VirusMusic.instance.PlayVirusBgmAudio("virusgame");

            //特别注意 ：这里全局 存储选择的关卡
            SimpleSingleton<VirusPlayingData>.Instance.ChooseLevel = level;
            virusPanel.InitCreateVirusBase(level);
            // Shows level.level; for example, level 3 displays "Lv: 3".
            lvTxt.text = "Lv: " + level.level;
        }

        /// <summary>
        /// Set while ShowGameResult is running; a nested call made while it is true only logs and
        /// returns.
        /// </summary>
        bool isShowGameResult = false;
        /// <summary>
        /// Decides the result by comparing uid with the local PlayerID: a match is a win and
        /// anything else is a loss. On a win, the score from GetScore is displayed and compared
        /// with the stored PassLevelInfo for the level.
        /// </summary>
        public void ShowGameResult(int uid, int _time, int level)
        {
            if (isShowGameResult)
            {
                Debug.Log("isShowGameResult");
                return;
            }
            VirusMusic.instance.StopVirusBgmAudio();
            isShowGameResult = true;
            // Hides the timer's parent object and the return button, so only the game-over screen
            // can be used.
            timeTxt.transform.parent.gameObject.SetActive(false);
            returnBtn.gameObject.SetActive(false);
            if (uid == SimpleSingleton<VirusData>.Instance.User.PlayerID)
            {
                VirusMusic.instance.PlayAudioEffect("win");

                Debug.Log("Win");
                WinObj.SetActive(true);
                LostObj.SetActive(false);
                WinObj.transform.Find("result/Level").GetComponent<Text>().text = "关卡 #" + level;
                WinObj.transform.Find("result/time").GetComponent<Text>().text = SimpleSingleton<VirusTools>.Instance.GetTimeStr(_time);
                var score = GetScore(level, _time);
                WinObj.transform.Find("result/score").GetComponent<Text>().text = score + "";

                var maxScoreText = WinObj.transform.Find("result/maxScore").GetComponent<Text>();

                PassLevelInfo passInfo;
                // There are three outcomes. A first clear (no entry, or a null entry) saves the
                // pass, increments User.Count and User.PlayerLv, saves the account and refreshes
                // the attribute panel if it exists. A score above MaxScore saves the pass and
                // refreshes the rank data without levelling up. Any other score shows the stored
                // best and saves nothing.
                if (SimpleSingleton<VirusData>.Instance.PassLevelDic.TryGetValue(level, out passInfo) && passInfo != null)
                {
                    // An equal score does not count as beating the record, so nothing is
                    // rewritten.
                    if (score > passInfo.MaxScore)
                    {
                        maxScoreText.text = score.ToString();
                        //保存
                        SimpleSingleton<VirusApp>.Instance.LevelManagerScript.SaveLevelPass(level, SimpleSingleton<VirusTools>.Instance.GetTimeStr(_time), score);
                        SimpleSingleton<VirusData>.Instance.RefreshRankData();
                    }
                    else
                    {
                        maxScoreText.text = passInfo.MaxScore.ToString();
                    }
                }
                else
                {
                    maxScoreText.text = score.ToString();
                    //保存
                    SimpleSingleton<VirusApp>.Instance.LevelManagerScript.SaveLevelPass(level, SimpleSingleton<VirusTools>.Instance.GetTimeStr(_time), score);

                    SimpleSingleton<VirusData>.Instance.User.Count++;
                    SimpleSingleton<VirusData>.Instance.User.PlayerLv++;
                    AccountManager.SaveAccountInfo();//保存数据
                    // Unity's bool check skips the refresh when the attribute panel has not been
                    // created or has been destroyed.
                    if (SimpleSingleton<VirusApp>.Instance.AttributePanelScripts)
                    {
                        SimpleSingleton<VirusApp>.Instance.AttributePanelScripts.RefreshData();
                    }
                }

                // Hides Next Level when level is at or past the list size; with 10 entries,
                // clearing level 10 hides it.
                if (level >= SimpleSingleton<VirusData>.Instance.LevelInfoList.Count)
                {
                    WinObj.transform.Find("NextLevel").gameObject.SetActive(false);
                }
            }
            else
            {
                VirusMusic.instance.PlayAudioEffect("lose");

                WinObj.SetActive(false);
                LostObj.SetActive(true);
            }
            // The overlay is activated only after the Win or Lost child has been chosen, so the
            // matching screen appears.
            GameOverPanel.SetActive(true);

            isShowGameResult = false;
        }

        /// <summary>
        /// 根据关卡和时间获得分数
        /// </summary>
        /// <param name="_time"></param>
        /// <returns></returns>
        int GetScore(int level, int _time)
        {
            // The score is inversely proportional to _time. For example, _time 120 gives
            // 3600/120*100 = 3000, _time 7 gives 51428 after truncation, and any _time of 3 or
            // less passes the cap and returns 99999. A _time of 0 produces float infinity, which
            // the cap also turns into 99999.
            float score = (3600.0f / _time) * 100;
            if (score > 99999) score = 99999;
            return (int)(score);
        }

        /// <summary>
        /// 下一关
        /// </summary>
        void NextLevel()
        {
            // NextLevel needs the ChooseLevel recorded by SetLevelInfo; without it there is no
            // current level to advance from.
            if (SimpleSingleton<VirusPlayingData>.Instance.ChooseLevel == null)
            {
                Debug.LogError("当前选择关卡信息=null");
                return;
            }
            // Only logs and carries on; if no entry has a higher level, the loop below loads
            // nothing.
            if (SimpleSingleton<VirusPlayingData>.Instance.ChooseLevel.level >= SimpleSingleton<VirusData>.Instance.LevelInfoList.Count)
            {
                Debug.LogError("已达最大关卡");
            }
            // Starting a level costs one User.Tili. At 0 or below, the player is asked to watch an
            // ad, and the ad callback adds one and saves, but the level is not loaded, so the
            // player has to press the button again.
            if (SimpleSingleton<VirusData>.Instance.User.Tili <= 0)
            {
                Debug.Log("体力不足，是否观看广告？");
                SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("体力不足，是否观看广告增加体力？", () =>
                {
                    //增加角色体力
                    SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("reward_normal_v", () =>
                    {
                        SimpleSingleton<VirusData>.Instance.User.Tili++;
                        AccountManager.SaveAccountInfo();//保存数据
                    });
                });
                return;
            }
            else
            {
                // The stamina is spent and saved before the next level loads.
                SimpleSingleton<VirusData>.Instance.User.Tili--;
                AccountManager.SaveAccountInfo();//保存数据
            }
            //下一级
            for (var i = 0; i < SimpleSingleton<VirusData>.Instance.LevelInfoList.Count; i++)
            {
                if (SimpleSingleton<VirusData>.Instance.LevelInfoList[i].level > SimpleSingleton<VirusPlayingData>.Instance.ChooseLevel.level)
                {
                    SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.LoadGamePanel(SimpleSingleton<VirusData>.Instance.LevelInfoList[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// 回到主面板
        /// </summary>
        private void ToMainPanel()
        {
            SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.ShowMainPanel(true);
        }

        /// <summary>
        /// 回到主面板的属性界面
        /// </summary>
        private void ToAttributePanel()
        {
            // The main panel is shown first, and then its attribute sub-panel is opened.
            SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.ShowMainPanel(true);
            SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts.ShowAttributePanel(true);
        }
        /// <summary>
        /// 回到主面板的关卡界面
        /// </summary>
        private void ToPassPanel()
        {
            // Same pattern as ToAttributePanel, opening the level-selection sub-panel instead.
            SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.ShowMainPanel(true);
            SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts.ShowPassPanel(true);

        }

        private void GameAgain()
        {
            // Replays ChooseLevel under the same stamina rule as NextLevel: one User.Tili is
            // spent, or at zero an ad offers one back without restarting the level.
            if (SimpleSingleton<VirusPlayingData>.Instance.ChooseLevel == null)
            {
                Debug.LogError("GameAgain-当前选择关卡信息=null");
                return;
            }
            if (SimpleSingleton<VirusData>.Instance.User.Tili <= 0)
            {
                Debug.Log("体力不足，是否观看广告？");
                SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("体力不足，是否观看广告增加体力？", () =>
                {
                    //增加角色体力
                    SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("reward_normal_v", () =>
                    {
                        SimpleSingleton<VirusData>.Instance.User.Tili++;
                        AccountManager.SaveAccountInfo();//保存数据
                    });
                });
                return;
            }
            else
            {
                SimpleSingleton<VirusData>.Instance.User.Tili--;
                AccountManager.SaveAccountInfo();//保存数据
            }
            SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.LoadGamePanel(SimpleSingleton<VirusPlayingData>.Instance.ChooseLevel);
        }
    }
}
