/*
 * Shows and edits the current player's profile, which lives in
 * SimpleSingleton<VirusData>.Instance.User: name, signature, avatar choice and level. Awake finds
 * every widget by child path, so the prefab hierarchy must keep those names. Start then fills the
 * widgets and wires up the buttons and toggles. Each edit writes straight to the shared user
 * record and calls AccountManager.SaveAccountInfo. RefreshData then redraws every field from that
 * record, so the record, not the widgets, is the source of truth.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    public class UserInfoPanel : MonoBehaviour
    {
        private Text userName;
        private Button reNameBtn;
        private Button sureNameBtn;
        private InputField inputFieldName;

        private Text signTxt;
        private Button reSignBtn;
        private Button sureSignBtn;
        private InputField inputFieldSign;

        private Button closeBtn;

        private Button headbg;
        private Image head;
        private Text lvTxt;

        /// <summary>
        /// Opened by clicking headbg; nothing in this class hides it again.
        /// </summary>
        private GameObject headPanel;
        private Toggle head1Tog;
        private Toggle head2Tog;
        private Toggle head3Tog;
        private Toggle head4Tog;
        /// <summary>
        /// transform.Find returns null for a missing path, so a renamed or moved child makes the
        /// following GetComponent call throw.
        /// </summary>
        private void Awake()
        {
            userName = transform.Find("namebg/userName").GetComponent<Text>();
            reNameBtn = transform.Find("namebg/reNameBtn").GetComponent<Button>();
            sureNameBtn = transform.Find("namebg/sureBtn").GetComponent<Button>();
            inputFieldName = transform.Find("namebg/InputField").GetComponent<InputField>();

            // The signature Text sits on "sign" itself, while its button and input field are
            // children of it.
            signTxt =transform.Find("sign").GetComponent<Text>();
            reSignBtn = transform.Find("sign/reSignBtn").GetComponent<Button>();
            sureSignBtn = transform.Find("sign/sureBtn").GetComponent<Button>();
            inputFieldSign = transform.Find("sign/InputField").GetComponent<InputField>();

            closeBtn = transform.Find("closeBtn").GetComponent<Button>();

            headbg = transform.Find("headbg").GetComponent<Button>();
            head = transform.Find("headbg/head").GetComponent<Image>();
            lvTxt = transform.Find("lv").GetComponent<Text>();


            headPanel = transform.Find("headPanel").gameObject;
            head1Tog = transform.Find("headPanel/1").GetComponent<Toggle>();
            head2Tog = transform.Find("headPanel/2").GetComponent<Toggle>();
            head3Tog = transform.Find("headPanel/3").GetComponent<Toggle>();
            head4Tog = transform.Find("headPanel/4").GetComponent<Toggle>();
        }
        private void Start()
        {

            userName.text = SimpleSingleton<VirusData>.Instance.User.PlayerName;
            // The rename button only reveals the input and the confirm button; the stored name
            // changes only when sureNameBtn accepts the input.
            this.reNameBtn.onClick.AddListener(()=> {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                sureNameBtn.gameObject.SetActive(true);
                inputFieldName.gameObject.SetActive(true);
            });
            this.sureNameBtn.onClick.AddListener(()=> {
                // Empty input is ignored and the input field stays open.
                if (string.IsNullOrEmpty(inputFieldName.text))
                {
                    Debug.Log("输入名字为null");
                    return;
                }
                // Length counts UTF-16 characters, so an 8-character name is accepted and a
                // 9-character one such as "abcdefghi" is rejected, leaving the field open for
                // editing.
                if (inputFieldName.text.Length > 8) {
                    Debug.Log("输入名字过长");
                    return;
                }
                // The new value is saved before the widgets are hidden and redrawn, so RefreshData
                // shows the stored value.
                SimpleSingleton<VirusData>.Instance.User.PlayerName = inputFieldName.text;
                AccountManager.SaveAccountInfo();
                sureNameBtn.gameObject.SetActive(false);
                inputFieldName.gameObject.SetActive(false);
                RefreshData();
            });

            // A null or empty signature shows a fixed placeholder text; the placeholder is only
            // displayed and never written back.
            if (string.IsNullOrEmpty(SimpleSingleton<VirusData>.Instance.User.Sign))
            {
                signTxt.text = "什么也没说";
            }
            else {
                signTxt.text = SimpleSingleton<VirusData>.Instance.User.Sign;
            }
            this.reSignBtn.onClick.AddListener(() => {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                sureSignBtn.gameObject.SetActive(true);
                inputFieldSign.gameObject.SetActive(true);
            });
            this.sureSignBtn.onClick.AddListener(() => {
                if (string.IsNullOrEmpty(inputFieldSign.text))
                {
                    Debug.Log("输入签名为null");
                    return;
                }
                // Same rule as the name, with a 14-character limit.
                if (inputFieldSign.text.Length > 14)
                {
                    Debug.Log("输入签名过长");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Sign = inputFieldSign.text;
                AccountManager.SaveAccountInfo();
                sureSignBtn.gameObject.SetActive(false);
                inputFieldSign.gameObject.SetActive(false);
                RefreshData();
            });

            this.closeBtn.onClick.AddListener(() => {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                // Start runs only once per object, so reopening the panel neither re-adds these
                // listeners nor re-reads the data.
                this.gameObject.SetActive(false);
            });


            // isOn is set before the listeners are attached, so the initial selection does not
            // trigger a save. A PlayerHead outside 1–4 leaves all four toggles off.
            head1Tog.isOn = SimpleSingleton<VirusData>.Instance.User.PlayerHead == 1;
            head2Tog.isOn = SimpleSingleton<VirusData>.Instance.User.PlayerHead == 2;
            head3Tog.isOn = SimpleSingleton<VirusData>.Instance.User.PlayerHead == 3;
            head4Tog.isOn = SimpleSingleton<VirusData>.Instance.User.PlayerHead == 4;
            this.headbg.onClick.AddListener(() => {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                headPanel.SetActive(true);
            });
            // Only a toggle turning on acts. When RefreshData then sets the other toggles to
            // false, their events pass false and are ignored. Setting the chosen toggle to true
            // again does not change its value and raises no event, so the toggle and RefreshData
            // do not call each other in a loop.
            head1Tog.onValueChanged.AddListener((isOn) => {
                if (isOn)
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    SimpleSingleton<VirusData>.Instance.User.PlayerHead = 1;
                    AccountManager.SaveAccountInfo();
                    RefreshData();
                }
            });
            head2Tog.onValueChanged.AddListener((isOn) => {
                if (isOn)
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    SimpleSingleton<VirusData>.Instance.User.PlayerHead = 2;
                    AccountManager.SaveAccountInfo();
                    RefreshData();
                }
            });
            head3Tog.onValueChanged.AddListener((isOn) => {
                if (isOn)
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    SimpleSingleton<VirusData>.Instance.User.PlayerHead = 3;
                    AccountManager.SaveAccountInfo();
                    RefreshData();
                }
            });
            head4Tog.onValueChanged.AddListener((isOn) => {
                if (isOn)
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    SimpleSingleton<VirusData>.Instance.User.PlayerHead = 4;
                    AccountManager.SaveAccountInfo();
                    RefreshData();
                }
            });

            // For example, PlayerHead 3 loads "Virus/Texture/head_3"; a missing asset, or one that
            // is not a Sprite, gives a null sprite.
            head.sprite = Resources.Load("Virus/Texture/head_" + SimpleSingleton<VirusData>.Instance.User.PlayerHead, typeof(Sprite)) as Sprite;
            lvTxt.text = SimpleSingleton<VirusData>.Instance.User.PlayerLv.ToString();
        }

        /// <summary>
        /// Re-reads every displayed value from the shared user record, and must run after any
        /// change to it.
        /// </summary>
        private void RefreshData() {
            head1Tog.isOn = SimpleSingleton<VirusData>.Instance.User.PlayerHead == 1;
            head2Tog.isOn = SimpleSingleton<VirusData>.Instance.User.PlayerHead == 2;
            head3Tog.isOn = SimpleSingleton<VirusData>.Instance.User.PlayerHead == 3;
            head4Tog.isOn = SimpleSingleton<VirusData>.Instance.User.PlayerHead == 4;
            userName.text = SimpleSingleton<VirusData>.Instance.User.PlayerName;
            if (string.IsNullOrEmpty(SimpleSingleton<VirusData>.Instance.User.Sign))
            {
                signTxt.text = "什么也没说";
            }
            else
            {
                signTxt.text = SimpleSingleton<VirusData>.Instance.User.Sign;
            }
            lvTxt.text = SimpleSingleton<VirusData>.Instance.User.PlayerLv.ToString();
            head.sprite = Resources.Load("Virus/Texture/head_" + SimpleSingleton<VirusData>.Instance.User.PlayerHead, typeof(Sprite)) as Sprite;
        }
    }

}
