/*
 * The Back button deactivates this help panel. RefreshData destroys every GameObject tracked in
 * LevelObjList and then empties the list, so no destroyed object stays referenced.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    /// <summary>
    /// 帮助面板
    /// </summary>
    public class HelpPanel: MonoBehaviour
    {
        private Button BackBtn;

        private Transform Content;
        private GameObject LvItem;

        private List<GameObject> LevelObjList = new List<GameObject>();

        private void Awake()
        {
            BackBtn = transform.Find("BackBtn").GetComponent<Button>();           
        }


        private void Start()
        {          
            BackBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                this.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData()
        {
            for (int i = 0; i < LevelObjList.Count; i++)
            {
                GameObject.Destroy(LevelObjList[i]);
            }
            LevelObjList.Clear();
        }
    }
}
