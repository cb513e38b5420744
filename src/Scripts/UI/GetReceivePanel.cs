/*
 * Shows a list of rewards. ShowGetAwardGoods clones a hidden template row for each AwardModel,
 * fills in its type and count, tracks the clones in receiveList, and activates the panel. The
 * confirm button destroys every tracked clone, empties the list and hides the panel. Rows
 * therefore accumulate if ShowGetAwardGoods runs twice before confirming.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    /// <summary>
    /// 奖励面板
    /// </summary>
    public class GetReceivePanel : MonoBehaviour
    {
        private Transform content;
        private GameObject item;
        private Button SureBtn;

        /// <summary>
        /// 获得物品的UI队列
        /// </summary>
        List<GameObject> receiveList = new List<GameObject>();

        private void Awake()
        {
            content = this.transform.Find("content");
            // The template row, kept under content. It is only cloned, and each clone is activated
            // separately.
            item = this.transform.Find("content/item").gameObject;
            SureBtn = transform.Find("SureBtn").GetComponent<Button>();
        }

        private void Start()
        {
            SureBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                
                for (int i = 0; i < receiveList.Count; i++)
                {
                    Destroy(receiveList[i]);
                }
                receiveList.Clear();
                
                this.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// 显示出获得的奖品信息
        /// </summary>
        public void ShowGetAwardGoods(List<AwardModel> _getList)
        {
            for (int i = 0; i < _getList.Count; i++)
            {
                GameObject receive = GameObject.Instantiate(item);
                // SetParent keeps the world position by default, so the local position, rotation
                // and scale are reset afterwards to lay the clone out under content.
                receive.transform.SetParent(content);
                receive.transform.localPosition = Vector3.zero;
                receive.transform.localRotation = Quaternion.Euler(Vector3.zero);
                receive.transform.localScale = Vector3.one;

                receive.transform.Find("name").GetComponent<Text>().text = _getList[i].AwardType.ToString();
                receive.transform.Find("count").GetComponent<Text>().text = _getList[i].Count.ToString();
                receive.SetActive(true);
                receiveList.Add(receive);
            }
            this.gameObject.SetActive(true);
        }

    }
}
