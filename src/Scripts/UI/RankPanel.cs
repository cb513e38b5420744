/*
 * Draws the leaderboard from VirusData.RankList. It clones the hidden item template once per
 * non-null entry and fills in rank, name and score. Clones are tracked in objs. RefreshRankPanel
 * destroys them and draws again, and VirusApp holds this panel so other code can call that. Start
 * draws once after wiring the Back button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    public class RankPanel : MonoBehaviour
    {

        /// <summary>
        /// 返回按钮
        /// </summary>
        private Button BackBtn;
        private Transform ItemContent;
        private GameObject item;

        private List<GameObject> objs = new List<GameObject>();

        private void Awake()
        {
            // Registering in Awake lets other code reach this panel before its Start has run.
            SimpleSingleton<VirusApp>.Instance.RankPanelScripts = this;
            ItemContent = transform.Find("ItemContent");
            item = ItemContent.Find("item").gameObject;
            BackBtn = transform.Find("BackBtn").GetComponent<Button>();
        }

        private void Start()
        {
            BackBtn.onClick.AddListener(() =>
                    {
                        VirusMusic.instance.PlayAudioEffect("virusclick");
                        this.gameObject.SetActive(false);
                    });

            ShowRankInfo();
            
        }

        /// <summary>
        /// 显示排行信息
        /// </summary>
        private void ShowRankInfo()
        {
            for (int i = 0; i < SimpleSingleton<VirusData>.Instance.RankList.Count; i++)
            {
                // Null entries are skipped, so the row count can be lower than RankList.Count.
                if (SimpleSingleton<VirusData>.Instance.RankList[i] != null)
                {
                    GameObject _obj = GameObject.Instantiate(item);
                    _obj.transform.SetParent(ItemContent);
                    _obj.transform.localPosition = Vector3.zero;
                    _obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    _obj.transform.localScale = Vector3.one;

                    // The number shown is the entry's stored rankIndex, not its position in the
                    // list.
                    _obj.transform.Find("bg/rank").GetComponent<Text>().text = SimpleSingleton<VirusData>.Instance.RankList[i].rankIndex + "";
                    _obj.transform.Find("name").GetComponent<Text>().text = SimpleSingleton<VirusData>.Instance.RankList[i].userName;
                    _obj.transform.Find("score").GetComponent<Text>().text = SimpleSingleton<VirusData>.Instance.RankList[i].score + "";
                    _obj.SetActive(true);
                    objs.Add(_obj);
                }
            }
        }

        /// <summary>
        /// 刷新信息
        /// </summary>
        public void RefreshRankPanel()
        {
            for (int i = 0; i < objs.Count; i++)
            {
                GameObject.Destroy(objs[i]);
            }

            // Clears references to the destroyed clones so the next ShowRankInfo starts from an
            // empty list.
            objs.Clear();
            ShowRankInfo();
        }
    }
}
