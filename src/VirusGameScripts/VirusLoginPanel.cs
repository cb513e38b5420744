/*
 * Runs the login screen. The button starts a TapTap login, and its callback creates the local
 * account and then waits for the anti-addiction check before playing a loading bar. When the bar
 * fills, the panel hides itself and asks the VirusApp singleton to show the main panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace VirusGame
{
    public class VirusLoginPanel : MonoBehaviour
    {
        private Button loginBtn;
        private Slider slider;
        private void Awake()
        {
            // Registers itself with VirusApp so that other code can start the loading animation
            // through ShowLoginAnim.
            SimpleSingleton<VirusApp>.Instance.VirusLoginPanelScripts = this;
            loginBtn = transform.Find("loginBtn").GetComponent<Button>();
            slider = transform.Find("slider").GetComponent<Slider>();
        }
        private void Start()
        {
            this.loginBtn.onClick.AddListener(() => {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                SimpleSingleton<TapTapManager>.Instance.TabTapLogin((unionid, nickname, sex, headurl) => {
                    AccountManager.CreateAccountInfo(unionid, nickname, sex, headurl);

                    SimpleSingleton<TapTapManager>.Instance.AntiAddiction(() => {
                        StartCoroutine(LoginSliderAnim());
                    });
                });
            });
        }
        /// <summary>
        /// Creates an account with four empty strings, without going through TapTap, and then plays
        /// the same loading animation.
        /// </summary>
        private void CreateVirusToken()
        {
            AccountManager.CreateAccountInfo("", "", "", "");

            ShowLoginAnim();
        }

        public void ShowLoginAnim()
        {
            StartCoroutine(LoginSliderAnim());
        }

        private IEnumerator LoginSliderAnim()
        {
            slider.gameObject.SetActive(true);
            loginBtn.gameObject.SetActive(false);
            // One hundred steps of 0.01 raise the slider by 1 from its current value. Each wait
            // lasts at least 0.01 s, so the bar takes at least about a second.
            for (int i = 0; i < 100; i++)
            {
                slider.value += 0.01f;
                yield return new WaitForSeconds(0.01f);
            }

            this.gameObject.SetActive(false);

            SimpleSingleton<VirusApp>.Instance.VirusStartGameScripts.SetMainPanel();
        }
    }

}
