/*
 * Drives the main menu: it caches the name, level, stamina and avatar widgets, attaches a script
 * to each sub-panel child, and wires every entry button to open its panel. Awake must build the
 * panels before Start subscribes the buttons, because the click handlers capture those panel
 * objects. ShowUserInfo reads the current UserInfo from VirusData, and RefreshData forwards to the
 * pass panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    /// <summary>
    /// 主界面：玩家信息和各功能面板的入口
    /// </summary>
    public class VirusMainPanel : MonoBehaviour
    {
        private Text nameTxt;
        private Text lvTxt;
        private Text tiliTxt;
        private Image headImg;

        private PassPanel passPanel;
        private GameObject attributePanel;
        private GameObject rankPanel;
        private GameObject signPanel;
        private GameObject setPanel;
        private GameObject helpPanel;
        private GameObject userInfoPanel;

        private void Awake()
        {
            // Registering first lets other scripts reach this panel as soon as Awake runs; the
            // Find calls below expect these child paths to exist under this object.
            SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts = this;
            nameTxt = transform.Find("userName").GetComponent<Text>();
            lvTxt = transform.Find("lv").GetComponent<Text>();
            tiliTxt = transform.Find("tili").GetComponent<Text>();
            headImg = transform.Find("headbg/head").GetComponent<Image>();

            //关卡列表和奖励面板先唤醒再隐藏：刷新关卡、发放奖励时要用到它们的模板
            passPanel = transform.Find("PassPanel").gameObject.AddComponent<PassPanel>();
            passPanel.gameObject.SetActive(false);
            GameObject receivePanel = transform.Find("GetReceivePanel").gameObject;
            receivePanel.AddComponent<GetReceivePanel>();
            receivePanel.SetActive(false);
            //其余面板先隐藏，打开时才唤醒
            attributePanel = AddHiddenPanel<AttributePanel>("AttributePanel");
            rankPanel = AddHiddenPanel<RankPanel>("RankPanel");
            signPanel = AddHiddenPanel<SignPanel>("SignPanel");
            setPanel = AddHiddenPanel<SetPanel>("SetPanel");
            helpPanel = AddHiddenPanel<HelpPanel>("HelpPanel");
            userInfoPanel = AddHiddenPanel<UserInfoPanel>("UserInfoPanel");
        }

        private void Start()
        {
            AddOpenListener("PassBtn", passPanel.gameObject);
            AddOpenListener("AttributeBtn", attributePanel);
            AddOpenListener("RankBtn", rankPanel);
            AddOpenListener("SignBtn", signPanel);
            AddOpenListener("SetBtn", setPanel);
            AddOpenListener("HelpBtn", helpPanel);
            AddOpenListener("UserInfoBtn", userInfoPanel);
        }

        /// <summary>
        /// Deactivates the child before adding T, so T's Awake waits until the panel is first
        /// shown; the child is returned so a button can activate it later.
        /// </summary>
        private GameObject AddHiddenPanel<T>(string panelName) where T : MonoBehaviour
        {
            GameObject panel = transform.Find(panelName).gameObject;
            panel.SetActive(false);
            panel.AddComponent<T>();
            return panel;
        }

        private void AddOpenListener(string btnName, GameObject panel)
        {
            // The lambda captures panel, so each button only activates its own panel; nothing here
            // deactivates it again.
            transform.Find(btnName).GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                panel.SetActive(true);
            });
        }

        /// <summary>
        /// 显示名字、等级、体力、头像
        /// </summary>
        public void ShowUserInfo()
        {
            UserInfo user = SimpleSingleton<VirusData>.Instance.User;
            nameTxt.text = user.PlayerName;
            lvTxt.text = "Lv: " + user.PlayerLv;
            tiliTxt.text = "体力: " + user.Tili;
            // The sprite path is built from the head number, e.g. PlayerHead 3 loads
            // Virus/Texture/head_3; the as-cast yields null when no sprite is found there.
            headImg.sprite = Resources.Load("Virus/Texture/head_" + user.PlayerHead, typeof(Sprite)) as Sprite;
        }

        public void ShowPassPanel(bool isShow)
        {
            passPanel.gameObject.SetActive(isShow);
        }

        public void ShowAttributePanel(bool isShow)
        {
            attributePanel.SetActive(isShow);
        }

        /// <summary>
        /// 刷新数据 1:关卡列表
        /// </summary>
        public void RefreshData(int type)
        {
            // Any other type value is ignored.
            if (type == 1)
            {
                passPanel.RefreshData();
            }
        }

        /// <summary>
        /// 体力变化：保存账号(同时刷新显示)
        /// </summary>
        public void RefreshTili()
        {
            AccountManager.SaveAccountInfo();
        }
    }
}
