/*
 * Runs fill-amount animations on UI images as coroutines owned by this component, so they stop if
 * its object is deactivated or destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    /// <summary>
    /// 图片动画
    /// </summary>
    public class ImageTools : MonoBehaviour
    {
        private void Awake()
        {
            SimpleSingleton<VirusApp>.Instance.imageTools = this;
        }

        /// <summary>
        /// seconds秒内图片填充量从 from/seconds 变到 to/seconds，结束后回调
        /// </summary>
        public void ChangeImgFillAmount(Image img, float seconds, float from, float to, Action done)
        {
            StartCoroutine(FillAmountAnim(img, seconds, from, to, done));
        }

        private IEnumerator FillAmountAnim(Image img, float seconds, float from, float to, Action done)
        {
            // Progress uses scaled Time.time. Example: from 0 to 2 over 2 seconds gives 1 at the
            // halfway point, and dividing by seconds sets 0.5.
            float startTime = Time.time;
            while (Time.time - startTime < seconds)
            {
                if (img)
                {
                    img.fillAmount = (from + (to - from) * (Time.time - startTime) / seconds) / seconds;
                }
                yield return null;
            }
            // A destroyed image skips these writes, but done is still called.
            if (img)
            {
                img.fillAmount = to / seconds;
            }
            done?.Invoke();
        }
    }
}
