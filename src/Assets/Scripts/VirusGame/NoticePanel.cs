/*
 * Shows a notice with a text and an optional confirm action: ShowNotice shows the main object,
 * sets the text and stores the callback. Each of the four buttons hides the panel again, and only
 * the confirm button runs the stored callback, after closing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace VirusGame
{
    public class NoticePanel : MonoBehaviour
    {
        private Text text_content;
        private Action callback;
        private GameObject obj_main;
        void Awake()
        {
            // Registers on VirusApp and caches the children here, so ShowNotice works once this
            // object has awoken, even before Start wires the buttons.
            SimpleSingleton<VirusApp>.Instance.NoticePanel = this;
            obj_main = transform.Find("main").gameObject;
            text_content = obj_main.transform.Find("bg/text_content").GetComponent<Text>();
        }

        void Start()
        {
            // The main object's own Button, plus close and cancel, only dismiss the notice and
            // drop the callback.
            obj_main.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                Close();
            });
            obj_main.transform.Find("bg/btn_close").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                Close();
            });
            obj_main.transform.Find("bg/btn_cancel").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                Close();
            });
            obj_main.transform.Find("bg/btn_sure").GetComponent<Button>().onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                // The callback is copied first because Close clears the field; running it after
                // Close lets it open a new notice without that notice being hidden.
                Action call = callback;
                Close();
                if(call!=null)
                {
                    call();
                }
            });
        }

        private void Close()
        {
            obj_main.SetActive(false);
            callback = null;
        }
        public void ShowNotice( string content,Action call)
        {
            obj_main.SetActive(true);
            // A new call replaces any callback still pending from an earlier notice.
            this.callback = call;
            text_content.text = content;
        }
    }

}
