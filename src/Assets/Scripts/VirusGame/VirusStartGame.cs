/*
 * Bootstraps the game from the root object: it adds the global managers, attaches scripts to the
 * login and main panels, and keeps the battle panel as an inactive template. Start picks the login
 * or main menu from the saved account. LoadGamePanel resets the match and robot state and then
 * clones the template into a new battle.
 */
using UnityEngine;

namespace VirusGame
{
    /// <summary>
    /// 游戏入口：挂在根物体上，创建管理脚本和各界面
    /// </summary>
    public class VirusStartGame : MonoBehaviour
    {
        private GameObject loginPanel;
        private GameObject mainPanel;
        private GameObject gamePanelTemplate;
        private GameObject gamePanel;

        private void Awake()
        {
            // Set before any component is added, so code that runs afterwards can already use the
            // folder.
            SimpleSingleton<VirusData>.Instance.VirusDataPath = Application.persistentDataPath;
            SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts = this;
            gameObject.AddComponent<VirusMusic>();
            gameObject.AddComponent<TimeManager>();
            gameObject.AddComponent<ImageTools>();
            gameObject.AddComponent<LevelManager>();
            gameObject.AddComponent<PassLevelMananger>();

            transform.Find("NoticePanel").gameObject.AddComponent<NoticePanel>();
            //场景里提示框和结算面板是关着的
            transform.Find("NoticePanel/main").gameObject.SetActive(false);
            loginPanel = transform.Find("VirusLoginPanel").gameObject;
            loginPanel.AddComponent<VirusLoginPanel>();
            // Adding a component to an active object runs its Awake at once, so VirusMainPanel has
            // registered itself before SetMainPanel reads it.
            mainPanel = transform.Find("VirusMainPanel").gameObject;
            mainPanel.AddComponent<VirusMainPanel>();
            //战斗界面模板，每局复制一份
            gamePanelTemplate = transform.Find("VirusGamePanel").gameObject;
            // With the template hidden, every clone starts inactive, so the VirusGamePanel added
            // to it does not wake until SetActive(true).
            gamePanelTemplate.transform.Find("GameOverPanel").gameObject.SetActive(false);
            gamePanelTemplate.SetActive(false);
        }

        private void Start()
        {
            if (AccountManager.LoadAccountInfo())
            {
                SetMainPanel();
            }
            else
            {
                mainPanel.SetActive(false);
                loginPanel.SetActive(true);
            }
        }

        /// <summary>
        /// 登录后显示主界面
        /// </summary>
        public void SetMainPanel()
        {
            loginPanel.SetActive(false);
            mainPanel.SetActive(true);
            SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts.ShowUserInfo();
            SimpleSingleton<VirusData>.Instance.RefreshRankData();
        }

        /// <summary>
        /// 显示主界面，结束并移除正在进行的战斗
        /// </summary>
        public void ShowMainPanel(bool isShow)
        {
            // Hiding the main panel leaves any battle in place; only showing it destroys the
            // battle clone.
            if (isShow && gamePanel)
            {
                Destroy(gamePanel);
            }
            mainPanel.SetActive(isShow);
        }

        /// <summary>
        /// 开始一局新的战斗
        /// </summary>
        public void LoadGamePanel(LevelInfo level)
        {
            if (gamePanel)
            {
                Destroy(gamePanel);
            }
            // These singletons are replaced before the new panel wakes, so it sees empty
            // selections, colours and game-over state.
            SimpleSingleton<VirusPlayingData>.Instance = new VirusPlayingData();
            SimpleSingleton<VirusRobotManager>.Instance = new VirusRobotManager();

            gamePanel = Instantiate(gamePanelTemplate);
            gamePanel.transform.SetParent(transform);
            gamePanel.transform.localPosition = Vector3.zero;
            gamePanel.AddComponent<VirusGamePanel>();
            // Activation runs VirusGamePanel's Awake before SetLevelInfo is called.
            gamePanel.SetActive(true);
            gamePanel.GetComponent<VirusGamePanel>().SetLevelInfo(level);
            mainPanel.SetActive(false);
        }
    }
}
