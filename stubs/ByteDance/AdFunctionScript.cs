// Stand-in for the ByteDance (Pangle) ad service, which is not rebuilt: no ad is shown;
// a rewarded video reports itself watched, a banner shows nothing. Each call logs one line.
using System;
using UnityEngine;

namespace ByteDance.Union
{
    public class AdFunctionScript
    {
        public void FunctionDispatch(string kind, Action done)
        {
            Debug.Log("ad stand-in: " + kind);
            if (kind == "reward_normal_v") done?.Invoke();
        }

        public void CloseBannerAd() => Debug.Log("ad stand-in: close banner");
    }
}
