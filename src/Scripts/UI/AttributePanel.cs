/*
 * Lets the player spend attribute points on four stats (speed, defense, breed, strength), take
 * points back with reset points, earn reset points by watching a rewarded ad, and pick a color.
 * All of this is stored on the shared VirusData.Instance.User record. Awake caches the child
 * widgets and registers the panel on VirusApp. Start wires the buttons and toggles, then calls
 * RefreshData once. AddAttribute and SubAttribute change the user record, save it with
 * AccountManager.SaveAccountInfo, then call RefreshData, which redraws every label, slider, toggle
 * and button state from that record alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    /// <summary>
    /// 个人面板
    /// </summary>
    public class AttributePanel : MonoBehaviour
    {
        #region UI
        private Button BackBtn;

        private Text CountTxt;
        private Text ResetCountTxt;
        private Slider Speed;
        private Slider Defense;
        private Slider Breed;
        private Slider Strength;
        private Button SpeedAddBtn;//增加速度按钮
        private Button SpeedSubBtn;//减小速度按钮
        private Text text_speed;//速度值
        private Button DefenseAddBtn;
        private Button DefenseSubBtn;
        private Text text_defense;
        private Button BreedAddBtn;
        private Button BreedSubBtn;
        private Text text_breed;
        private Button StrengthAddBtn;
        private Button StrengthSubBtn;
        private Text text_strength;
        private Button btn_reset;
        /// <summary>
        /// Color toggles filled in Awake. Each toggle's GameObject name must be an integer string,
        /// because both the click handler and RefreshData match it against User.Cor.
        /// </summary>
        private List<Toggle> MyColor = new List<Toggle>();
        private Transform MyColorTran;

        private Transform Content;
        private GameObject LvItem;
        #endregion

        private List<GameObject> LevelObjList=new List<GameObject>();


        /// <summary>
        /// 速度满属性
        /// </summary>
        private int speedMax = 55;
        /// <summary>
        /// Caps for the other three stats (speedMax above is 55). Each cap bounds AddAttribute,
        /// decides whether its add button is shown, and is the divisor for its slider fill.
        /// </summary>
        private int defenseMax = 50;
        private int breedMax = 50;
        private int strengthMax = 50;

        /// <summary>
        /// Runs before Start, so every reference used by the listeners and by RefreshData exists
        /// before Start wires them.
        /// </summary>
        private void Awake()
        {
            // Registers this panel on VirusApp so other code can reach it, for example to call
            // RefreshData.
            SimpleSingleton<VirusApp>.Instance.AttributePanelScripts = this;
            // transform.Find returns null for a missing path, so the GetComponent calls below
            // throw if the panel hierarchy is renamed.
            BackBtn = transform.Find("BackBtn").GetComponent<Button>();
            CountTxt = transform.Find("Count/Text").GetComponent<Text>();
            ResetCountTxt = transform.Find("resetCount/Text").GetComponent<Text>();
            Speed = transform.Find("attribute/Speed/Slider").GetComponent<Slider>();
            SpeedAddBtn = transform.Find("attribute/Speed/AddBtn").GetComponent<Button>();
            SpeedSubBtn = transform.Find("attribute/Speed/SubBtn").GetComponent<Button>();
            text_speed = transform.Find("attribute/Speed/text_num").GetComponent<Text>();


            Defense = transform.Find("attribute/Defense/Slider").GetComponent<Slider>();
            DefenseAddBtn = transform.Find("attribute/Defense/AddBtn").GetComponent<Button>();
            DefenseSubBtn = transform.Find("attribute/Defense/SubBtn").GetComponent<Button>();
            text_defense = transform.Find("attribute/Defense/text_num").GetComponent<Text>();


            Breed = transform.Find("attribute/Breed/Slider").GetComponent<Slider>();
            BreedAddBtn = transform.Find("attribute/Breed/AddBtn").GetComponent<Button>();
            BreedSubBtn = transform.Find("attribute/Breed/SubBtn").GetComponent<Button>();
            text_breed = transform.Find("attribute/Breed/text_num").GetComponent<Text>();


            Strength = transform.Find("attribute/Strength/Slider").GetComponent<Slider>();
            StrengthAddBtn = transform.Find("attribute/Strength/AddBtn").GetComponent<Button>();
            StrengthSubBtn = transform.Find("attribute/Strength/SubBtn").GetComponent<Button>();
            text_strength = transform.Find("attribute/Strength/text_num").GetComponent<Text>();

            // Passing true also collects toggles on inactive children, so a hidden color option
            // still gets a listener and is still synced.
            Toggle[] _toggles = transform.Find("attribute/MyColor").GetComponentsInChildren<Toggle>(true);
            for (int i = 0; i < _toggles.Length; i++)
            {
                MyColor.Add(_toggles[i]);
            }
        }




        private void Start()
        {
            // btn_reset is only assigned here, and RefreshData sets its interactable flag, so
            // RefreshData depends on Start having run.
            btn_reset = transform.Find("attribute/btn_reset").GetComponent<Button>();
            btn_reset.onClick.AddListener(() =>
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    // The ad is only offered while the four stats summed, minus 4, exceed
                    // ResetCount. Example: speed 3, defense 2, breed 1, strength 1 sum to 7, and 7
                    // - 4 = 3; with ResetCount 3 the click does nothing. RefreshData disables the
                    // button under the same condition.
                    if (SimpleSingleton<VirusData>.Instance.User.Breed + SimpleSingleton<VirusData>.Instance.User.Speed + SimpleSingleton<VirusData>.Instance.User.Strength + SimpleSingleton<VirusData>.Instance.User.Defense - 4 <= SimpleSingleton<VirusData>.Instance.User.ResetCount)
                        return;
                    // Nothing happens unless the player confirms the notice. The confirm callback
                    // starts the rewarded ad, and the inner callback grants the point.
                    SimpleSingleton<VirusApp>.Instance.NoticePanel.ShowNotice("确定观看广告获取可以重置的属性点数吗？", () =>
                      {
                          SimpleSingleton<ByteDance.Union.AdFunctionScript>.Instance.FunctionDispatch("reward_normal_v", () =>
                              {
                                  // Grants one reset point, saves it, and redraws, which can
                                  // enable sub buttons and disable btn_reset again.
                                  SimpleSingleton<VirusData>.Instance.User.ResetCount++;
                                  AccountManager.SaveAccountInfo();
                                  ResetCountTxt.text = "剩余重置点数: " + SimpleSingleton<VirusData>.Instance.User.ResetCount;
                                  RefreshData();
                              });

                      });
                });

            // Closing only deactivates the panel. The listeners and cached references stay in
            // place for the next time it is shown.
            BackBtn.onClick.AddListener(() =>
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    gameObject.SetActive(false);
                });


            SpeedAddBtn.onClick.AddListener(() =>
                {
                    VirusMusic.instance.PlayAudioEffect("virusclick");
                    AddAttribute(AttributeType.Speed);
                });
            SpeedSubBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                SubAttribute(AttributeType.Speed);
            });

            DefenseAddBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                AddAttribute(AttributeType.Defense);
            });

            DefenseSubBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                SubAttribute(AttributeType.Defense);
            });

            BreedAddBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                AddAttribute(AttributeType.Breed);
            });

            BreedSubBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                SubAttribute(AttributeType.Breed);
            });

            StrengthAddBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                AddAttribute(AttributeType.Strength);
            });

            StrengthSubBtn.onClick.AddListener(() =>
            {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                SubAttribute(AttributeType.Strength);
            });
            // Called before the toggle listeners below are added. Its isOn assignments therefore
            // cannot trigger the save logic on this first pass.
            RefreshData();

            for (int i = 0; i < MyColor.Count; i++)
            {
                // Copies the toggle into a variable scoped to each iteration. The for loop
                // variable i is shared across iterations, so a lambda capturing it would read
                // MyColor.Count when clicked.
                Toggle _toggle = MyColor[i];
                _toggle.onValueChanged.AddListener((bool isOn) =>
                {
                    // Switching a toggle off also fires onValueChanged with false. Only the toggle
                    // being switched on acts.
                    if (isOn)
                    {
                        VirusMusic.instance.PlayAudioEffect("virusclick");
                        // int.Parse throws FormatException if a toggle's name is not an integer.
                        int _index = int.Parse(_toggle.name);
                        // Later RefreshData calls set isOn for the current color, which fires this
                        // listener. This early return stops that from re-saving an unchanged
                        // choice.
                        if (_index == SimpleSingleton<VirusData>.Instance.User.Cor)
                        {
                            Debug.Log("已选择该颜色" + _index);
                            return;
                        }
                        Debug.Log("选择颜色" + _index);
                        // Only the stored color index changes here; the toggles are not redrawn.
                        SimpleSingleton<VirusData>.Instance.User.Cor = _index;
                        AccountManager.SaveAccountInfo();
                    }
                });
            }

        }

        /// <summary>
        /// 增加属性
        /// </summary>
        /// <param name="_type"></param>
        private void AddAttribute(AttributeType _type)
        {
            // Each branch checks the stat's cap first, then the free point Count. A failed check
            // returns before saving or RefreshData. Example: Speed 54 with speedMax 55 and Count 2
            // becomes Speed 55 with Count 1, and the next press is refused.
            if (_type == AttributeType.Speed)
            {
                if (SimpleSingleton<VirusData>.Instance.User.Speed >= speedMax)
                {
                    Debug.Log("速度已达最大值");
                    return;
                }
                if (SimpleSingleton<VirusData>.Instance.User.Count <= 0)
                {
                    Debug.Log("没有属性点");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Speed++;
                SimpleSingleton<VirusData>.Instance.User.Count--;
                Debug.Log("速度+:" + SimpleSingleton<VirusData>.Instance.User.Speed);
                // The slider shows the stat as a fraction of its cap, for example 27 / 55 ≈ 0.49.
                // RefreshData below sets the same value again.
                Speed.value = (float)SimpleSingleton<VirusData>.Instance.User.Speed / (float)(speedMax);
                AccountManager.SaveAccountInfo();
            }
            else if (_type == AttributeType.Defense)
            {
                if (SimpleSingleton<VirusData>.Instance.User.Defense >= defenseMax)
                {
                    Debug.Log("防御已达最大值");
                    return;
                }
                if (SimpleSingleton<VirusData>.Instance.User.Count <= 0)
                {
                    Debug.Log("没有属性点");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Defense++;
                SimpleSingleton<VirusData>.Instance.User.Count--;
                Debug.Log("速度+:" + SimpleSingleton<VirusData>.Instance.User.Speed);
                Defense.value = (float)SimpleSingleton<VirusData>.Instance.User.Defense / (float)defenseMax;
                AccountManager.SaveAccountInfo();
            }
            else if (_type == AttributeType.Breed)
            {
                if (SimpleSingleton<VirusData>.Instance.User.Breed >= breedMax)
                {
                    Debug.Log("增殖已达最大值");
                    return;
                }
                if (SimpleSingleton<VirusData>.Instance.User.Count <= 0)
                {
                    Debug.Log("没有属性点");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Breed++;
                SimpleSingleton<VirusData>.Instance.User.Count--;
                Debug.Log("增殖+:" + SimpleSingleton<VirusData>.Instance.User.Breed);
                Breed.value = (float)SimpleSingleton<VirusData>.Instance.User.Breed / (float)breedMax;
                AccountManager.SaveAccountInfo();
            }
            else if (_type == AttributeType.Strength)
            {
                if (SimpleSingleton<VirusData>.Instance.User.Strength >= strengthMax)
                {
                    Debug.Log("力量已达最大值");
                    return;
                }
                if (SimpleSingleton<VirusData>.Instance.User.Count <= 0)
                {
                    Debug.Log("没有属性点");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Strength++;
                SimpleSingleton<VirusData>.Instance.User.Count--;
                Debug.Log("力量+:" + SimpleSingleton<VirusData>.Instance.User.Strength);
                Strength.value = (float)SimpleSingleton<VirusData>.Instance.User.Strength / (float)strengthMax;
                AccountManager.SaveAccountInfo();
            }
            // Redraws everything, which hides this add button once Count reaches 0 or the stat
            // reaches its cap.
            RefreshData();
        }

        /// <summary>
        /// 减少属性
        /// </summary>
        /// <param name="_type"></param>
        private void SubAttribute(AttributeType _type)
        {
            // Each undo costs one reset point. With none left the method returns before touching
            // any stat.
            if (SimpleSingleton<VirusData>.Instance.User.ResetCount <= 0)
            {
                Debug.Log("没有可以重置的属性点");
                return;
            }
            // A stat already at 0 returns early, so neither Count nor ResetCount changes.
            if (_type == AttributeType.Speed)
            {
                if (SimpleSingleton<VirusData>.Instance.User.Speed <= 0)
                {
                    Debug.Log("没有属性点可以重置");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Speed--;
                Debug.Log("速度+:" + SimpleSingleton<VirusData>.Instance.User.Speed);
            }
            else if (_type == AttributeType.Defense)
            {
                if (SimpleSingleton<VirusData>.Instance.User.Defense <= 0)
                {
                    Debug.Log("没有属性点可以重置");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Defense--;
                Debug.Log("Defense+:" + SimpleSingleton<VirusData>.Instance.User.Defense);
            }
            else if (_type == AttributeType.Breed)
            {
                if (SimpleSingleton<VirusData>.Instance.User.Breed <= 0)
                {
                    Debug.Log("没有属性点可以重置");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Breed--;
                Debug.Log("增殖+:" + SimpleSingleton<VirusData>.Instance.User.Breed);
            }
            else if (_type == AttributeType.Strength)
            {
                if (SimpleSingleton<VirusData>.Instance.User.Strength <= 0)
                {
                    Debug.Log("没有属性点可以重置");
                    return;
                }
                SimpleSingleton<VirusData>.Instance.User.Strength--;
                Debug.Log("力量+:" + SimpleSingleton<VirusData>.Instance.User.Strength);
            }
            // The refund happens after the branches: one free point back, one reset point spent.
            // Example: Strength 5, Count 0, ResetCount 2 becomes Strength 4, Count 1, ResetCount
            // 1.
            SimpleSingleton<VirusData>.Instance.User.Count++;
            SimpleSingleton<VirusData>.Instance.User.ResetCount--;
            AccountManager.SaveAccountInfo();
            RefreshData();

        }

        /// <summary>
        /// 刷新界面上属性的数据
        /// </summary>
        public void RefreshData()
        {
            // Reads only from the user record, so it can be called after any change to it and the
            // view will match.
            CountTxt.text = "剩余点数: " + SimpleSingleton<VirusData>.Instance.User.Count;
            ResetCountTxt.text = "剩余重置点数: " + SimpleSingleton<VirusData>.Instance.User.ResetCount;
            // Each slider is set to stat / cap, for example Defense 25 of 50 gives 0.5.
            Speed.value = (float)SimpleSingleton<VirusData>.Instance.User.Speed / (float)(speedMax);
            text_speed.text = SimpleSingleton<VirusData>.Instance.User.Speed + "";
            Defense.value = (float)SimpleSingleton<VirusData>.Instance.User.Defense / (float)(defenseMax);
            text_defense.text = SimpleSingleton<VirusData>.Instance.User.Defense + "";
            Breed.value = (float)SimpleSingleton<VirusData>.Instance.User.Breed / (float)(breedMax);
            text_breed.text = SimpleSingleton<VirusData>.Instance.User.Breed + "";
            Strength.value = (float)SimpleSingleton<VirusData>.Instance.User.Strength / (float)(strengthMax);
            text_strength.text = SimpleSingleton<VirusData>.Instance.User.Strength + "";
            for (int i = 0; i < MyColor.Count; i++)
            {
                // Turns on only the toggle whose name equals User.Cor as text. Assigning isOn
                // fires onValueChanged when the value changes.
                MyColor[i].isOn = (SimpleSingleton<VirusData>.Instance.User.Cor.ToString()) == MyColor[i].name;
            }
            // Add buttons use the same guards as AddAttribute: a free point is left and the stat
            // is under its cap. These rules must change together.
            SpeedAddBtn.gameObject.SetActive(SimpleSingleton<VirusData>.Instance.User.Count > 0 && SimpleSingleton<VirusData>.Instance.User.Speed < speedMax);
            DefenseAddBtn.gameObject.SetActive(SimpleSingleton<VirusData>.Instance.User.Count > 0 && SimpleSingleton<VirusData>.Instance.User.Defense < defenseMax);
            BreedAddBtn.gameObject.SetActive(SimpleSingleton<VirusData>.Instance.User.Count > 0 && SimpleSingleton<VirusData>.Instance.User.Breed < breedMax);
            StrengthAddBtn.gameObject.SetActive(SimpleSingleton<VirusData>.Instance.User.Count > 0 && SimpleSingleton<VirusData>.Instance.User.Strength < strengthMax);

            // Sub buttons use SubAttribute's guards: a reset point is left and the stat is above
            // 0.
            SpeedSubBtn.gameObject.SetActive(SimpleSingleton<VirusData>.Instance.User.ResetCount > 0 && SimpleSingleton<VirusData>.Instance.User.Speed > 0);
            DefenseSubBtn.gameObject.SetActive(SimpleSingleton<VirusData>.Instance.User.ResetCount > 0 && SimpleSingleton<VirusData>.Instance.User.Defense > 0);
            BreedSubBtn.gameObject.SetActive(SimpleSingleton<VirusData>.Instance.User.ResetCount > 0 && SimpleSingleton<VirusData>.Instance.User.Breed > 0);
            StrengthSubBtn.gameObject.SetActive(SimpleSingleton<VirusData>.Instance.User.ResetCount > 0 && SimpleSingleton<VirusData>.Instance.User.Strength > 0);

            int _integral = SimpleSingleton<VirusData>.Instance.User.Breed + SimpleSingleton<VirusData>.Instance.User.Speed + SimpleSingleton<VirusData>.Instance.User.Strength + SimpleSingleton<VirusData>.Instance.User.Defense;
            // The reset/ad button stays usable while the stat total minus 4 is greater than
            // ResetCount. Example: total 10 and ResetCount 5 gives 6 > 5, so it is enabled; at
            // ResetCount 6 it is disabled.
            btn_reset.interactable = _integral - 4 > SimpleSingleton<VirusData>.Instance.User.ResetCount;

        }


    }
}
