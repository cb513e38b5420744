/*
 * Drives two Unity UI panels: a settings panel that binds the music and effect volume sliders to
 * the VirusMusic singleton, and a monthly sign-in panel. In Awake, the sign-in panel reads the
 * current month's record from sign.txt. It writes a fresh record when the file is missing,
 * unreadable or from another month. It also builds the daily and cumulative award tables and
 * indexes the award buttons by their numeric names. Start clones one calendar cell per stored day,
 * counts the signed days and the longest streak, and fills the award labels. Clicking today's cell
 * records the sign-in, rewrites the file, repaints the calendar, grants the day's Tili award and,
 * when the new total reaches a threshold exactly, the matching bonus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VirusGame
{
    /// <summary>
    /// Children are looked up by fixed paths in Awake and Start, so the prefab must contain
    /// BackBtn, close, music/Slider, effect/Slider and VerImg/ver; a failed Find returns null and
    /// the following GetComponent call throws.
    /// </summary>
    public class SetPanel : MonoBehaviour 
    {
        private Button BackBtn;
        private Transform Content;
        private GameObject LvItem;

        private Slider musicSlider;
        private Slider effectSlider;
        private Text verTxt;
        private void Awake()
        {
            BackBtn = transform.Find("BackBtn").GetComponent<Button>();
            musicSlider= transform.Find("music/Slider").GetComponent<Slider>();
            effectSlider = transform.Find("effect/Slider").GetComponent<Slider>();
            verTxt= transform.Find("VerImg/ver").GetComponent<Text>();
        }
        private void Start()
        {
            // The sliders take the stored volumes before any listener is attached, so this first
            // assignment is not sent back to VirusMusic as a volume change.
            effectSlider.value= VirusMusic.Instance.NowNormalVolume;
            musicSlider.value = VirusMusic.Instance.BgmVolume;
            this.BackBtn.onClick.AddListener(() => {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                this.gameObject.SetActive(false);
            });
            transform.Find("close").GetComponent<Button>().onClick.AddListener(() => {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                this.gameObject.SetActive(false);
            });
            // The lambda argument is ignored and the slider's current value is read instead, which
            // is the same number onValueChanged delivers.
            musicSlider.onValueChanged.AddListener((a) => {
                VirusMusic.Instance.SetBgmAudioVolume(musicSlider.value);
            });
            effectSlider.onValueChanged.AddListener((a) => {
                VirusMusic.Instance.SetNormalAudioVolume(effectSlider.value);
            });
        }

    }

    /// <summary>
    /// Links one cumulative-sign award button to its threshold (count, parsed from the button's
    /// name) and to the Tili it grants (awardCount); awardCount stays 1 unless SignAwardModelDic
    /// has an entry for that count.
    /// </summary>
    public class AwardShowInfo {
        public Button btn;
        public GameObject signObj;
        public Text labelTxt;
        public Text countTxt;
        public int count = 1;
        public int awardCount = 1;
    }

    public class SignPanel : MonoBehaviour
    {
        /// <summary>
        /// Holds one entry per day of the current month, with index 0 being day 1; SignAction reads
        /// entry day-1.
        /// </summary>
        private List<List<AwardModel>> MonthAwardModel = new List<List<AwardModel>>();
        /// <summary>
        /// Keys are cumulative sign totals; each value is the bonus paid when a sign-in brings the
        /// month's total to exactly that key.
        /// </summary>
        private Dictionary<int,AwardModel> SignAwardModelDic = new Dictionary<int,AwardModel>();
        private Dictionary<int, AwardShowInfo> AwardShowInfoDic = new Dictionary<int, AwardShowInfo>();
        private List<AwardShowInfo> AwardShowInfoList = new List<AwardShowInfo>();

        private SignModel Model;
        private Button BackBtn;
        private Transform SignContent;
        private GameObject signItem;

        /// <summary>
        /// Holds the calendar clones created by ShowSignDays; RefreshSignDays finds them again by
        /// their name, which is the day number.
        /// </summary>
        private List<GameObject> signDaysList = new List<GameObject>();
        private Text signTime;
        private Text signCountTxt;
        private Text continueSignTxt;

        private Button[] signCountBtns;
        private Button receiveBtn;
        private void Awake()
        {
            BackBtn = transform.Find("BackBtn").GetComponent<Button>();
            SignContent = transform.Find("SignContent");
            signItem = transform.Find("SignContent/signItem").gameObject;

            signTime = transform.Find("signTime").GetComponent<Text>();

            signCountTxt = transform.Find("signCount/Text").GetComponent<Text>();
            continueSignTxt = transform.Find("continueSign/Text").GetComponent<Text>();

            receiveBtn = transform.Find("Award/receiveBtn").GetComponent<Button>();

            //当月已经发奖的天数
            Transform SignCountPanel = transform.Find("Award/signCount");
            // Passing true includes inactive buttons, so hidden award buttons are still indexed.
            signCountBtns = SignCountPanel.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < signCountBtns.Length; i++)
            {
                GameObject go = signCountBtns[i].gameObject;
                // Each button's name must be an integer threshold, otherwise int.Parse throws; a
                // repeated name overwrites the dictionary entry but adds a second list entry.
                int _index = int.Parse(go.name);
                AwardShowInfo _info = new AwardShowInfo();
                _info.count = _index;
                _info.btn = go.GetComponent<Button>();
                _info.signObj = go.transform.Find("sign").gameObject;
                _info.labelTxt = go.transform.Find("Label").GetComponent<Text>();
                _info.countTxt = go.transform.Find("count").GetComponent<Text>();

                AwardShowInfoDic[_index] = _info;
                AwardShowInfoList.Add(_info);
            }

            // Loading runs in Awake so that Model and the award tables exist before Start builds
            // the calendar and the labels.
            LoadSignInfo();
            LoadAwardInfo();
        }
        private void Start()
        {
            this.BackBtn.onClick.AddListener(() => {
                VirusMusic.instance.PlayAudioEffect("virusclick");
                this.gameObject.SetActive(false);
            });
            // ShowSignDays marks the reached awards through the int overload; the parameterless
            // overload then fills in each award's Tili amount and label text.
            ShowSignDays();
            ShowGetContinueSignInfo();
        }

        #region 读取时间签到信息
        private void LoadSignInfo()
        {
            string _data = "";

            if (FileTools.FileExists(SimpleSingleton<VirusData>.Instance.VirusDataPath + "/VirusInfo", "sign.txt"))
            {
                _data = FileTools.LoadFile(Application.persistentDataPath + "/VirusInfo", "sign.txt", false);
            }

            //确定当月天数
            DateTime _dt = DateTime.Now;
            // A missing or empty file leaves Model null, and so does any record ResolveSignData
            // rejects, including one saved in an earlier month; both cases fall through to a fresh
            // default record.
            if (!string.IsNullOrEmpty(_data))
            {
                Model = ResolveSignData(_data, _dt.Year, _dt.Month);
            }

            if (Model == null)
            {
                //写入默认信息
                int _days = DateTime.DaysInMonth(_dt.Year, _dt.Month);
                Model = new SignModel();
                Model.Year = _dt.Year;
                Model.Month = _dt.Month;
                // Days runs from 1 to the month length, e.g. 1 through 30 for a 30-day month.
                for (int i = 1; i < _days + 1; i++)
                {
                    Model.Days.Add(i);
                }

                // Writing at once means the next load finds a valid record for this month.
                WriteSignData(Model);
            }
        }
        #endregion

        #region 签到次数信息
        private void LoadAwardInfo()
        {
            //检查奖励信息
            DateTime _dt = DateTime.Now;
            int _days = DateTime.DaysInMonth(_dt.Year, _dt.Month);
            // Day i+1 pays 5 Tili when it is a multiple of 5 and 2 otherwise: day 10 is i=9, 10 %
            // 5 == 0, so it pays 5; day 11 pays 2.
            for (int i = 0; i < _days; i++)
            {
                int awardCount = 2;
                if ((i + 1) % 5 == 0) {
                    awardCount = 5;                }
                MonthAwardModel.Add(new List<AwardModel> { new AwardModel(GoodsType.TiLi,awardCount) });
            }
            // A threshold with no matching button is never shown or paid, and a button with no
            // matching key keeps awardCount 1 and its prefab labels.
            SignAwardModelDic.Add(1, new AwardModel(GoodsType.TiLi, 1));
            SignAwardModelDic.Add(3, new AwardModel(GoodsType.TiLi, 2));
            SignAwardModelDic.Add(5, new AwardModel(GoodsType.TiLi, 3));
            SignAwardModelDic.Add(7, new AwardModel(GoodsType.TiLi, 4));
            SignAwardModelDic.Add(14, new AwardModel(GoodsType.TiLi, 6));
            SignAwardModelDic.Add(22, new AwardModel(GoodsType.TiLi, 10));
            SignAwardModelDic.Add(26, new AwardModel(GoodsType.TiLi, 15));
        }

        /// <summary>
        /// Copies each threshold's bonus into its AwardShowInfo so that SignAction can pay
        /// awardCount without consulting the dictionary, then writes the amount and threshold
        /// texts.
        /// </summary>
        private void ShowGetContinueSignInfo() {
            for (int i = 0; i < AwardShowInfoList.Count; i++)
            {
                AwardModel _info;
                if (SignAwardModelDic.TryGetValue(AwardShowInfoList[i].count, out _info))
                {
                    if (_info != null) {
                        AwardShowInfoList[i].awardCount = _info.Count;
                        AwardShowInfoList[i].countTxt.text = _info.Count + " 体力";
                        AwardShowInfoList[i].labelTxt.text = "签到 " + AwardShowInfoList[i].count + " 次";
                    }
                }
            }
        }
        /// <summary>
        /// Shows the reached mark on every award whose threshold is at most the given count;
        /// ShowSignDays passes the total of signed days, so 5 lights thresholds 1, 3 and 5.
        /// </summary>
        private void ShowGetContinueSignInfo(int continueCount)
        {
            for (int i = 0; i < AwardShowInfoList.Count; i++)
            {
                AwardShowInfoList[i].signObj.SetActive(continueCount >= AwardShowInfoList[i].count);
            }
        }
        #endregion
        //解析月签到数据
        public SignModel ResolveSignData(string info,int sureYear,int sureMonth) {

            // The expected format is year*month*days*signed, with days and signed as
            // underscore-joined integers; for a 30-day month with days 3 and 4 signed it reads
            // year*month*1_2_…_30*3_4. Text lacking either separator is rejected without a log.
            if (!info.Contains("*") || !info.Contains("_"))
            {
                return null;
            }
            string[] _split1 = info.Split('*');
            // Exactly four parts are required; a record with no signed days still splits into four
            // because WriteSignData always writes the third star.
            if (_split1.Length != 4)
            {
                Debug.LogError("A月份获取失败:" + info);
                return null;
            }

            //年份
            int _year = 0;
            int _month = 0;
            if (!int.TryParse(_split1[0], out _year))
            {
                Debug.LogError("B月份获取失败:" + _split1[0]);
                return null;
            }
            // A record from another year or month is rejected, so LoadSignInfo starts a fresh
            // month and the old sign-ins are dropped.
            if (sureYear != _year)
            {
                Debug.LogError($"当年{sureYear},存储{_year}");
                return null;
            }

            //月份
            if (!int.TryParse(_split1[1], out _month))
            {
                Debug.LogError("B月份获取失败:" + _split1[1]);
                return null;
            }
            if (sureMonth != _month)
            {
                Debug.LogError($"当月{sureMonth},存储{_month}");
                return null;
            }

            //日期列表
            string[] _daysSplit = _split1[2].Split('_');
            List<int> _days = new List<int>();
            // An unparsable entry is logged and skipped rather than failing the whole record;
            // sorting afterwards makes the order in the file irrelevant.
            for (int i = 0; i < _daysSplit.Length; i++)
            {
                int _day = 0;
                if (int.TryParse(_daysSplit[i], out _day))
                {
                    _days.Add(_day);
                }
                else
                {
                    Debug.LogError("获取每日异常:" + _daysSplit[i]);
                }
            }
            _days.Sort();

            //已签到日
            List<int> _signList = new List<int>();
            // An empty fourth part means no day has been signed yet.
            if (!string.IsNullOrEmpty(_split1[3]))
            {
                string[] _signSplit = _split1[3].Split('_');
                for (int i = 0; i < _signSplit.Length; i++)
                {
                    int _day = 0;
                    if (int.TryParse(_signSplit[i], out _day))
                    {
                        _signList.Add(_day);
                    }
                    else
                    {
                        Debug.LogError("获取每日异常:" + _signSplit[i]);
                    }
                }
                _signList.Sort();
            }

            return new SignModel() { Year = _year,Month=_month ,Days= _days,SignDays = _signList};
        }

        public void WriteSignData(SignModel model)
        {
            if (model == null)
            {
                Debug.LogError("WriteSignData-error:null");
            }
            // Builds the text ResolveSignData expects: each list is written with a trailing
            // underscore after every item, and Substring then removes the last one.
            string info = "";
            info += model.Year + "*";
            info += model.Month + "*";
            for (int i = 0; i < model.Days.Count; i++)
            {
                info += model.Days[i] + "_";
            }
            info = info.Substring(0, info.Length - 1) + "*";
            // With no signed days nothing follows the third star, which ResolveSignData reads as
            // an empty list.
            if (model.SignDays.Count > 0)
            {
                for (int i = 0; i < model.SignDays.Count; i++)
                {
                    info += model.SignDays[i] + "_";
                }
                info = info.Substring(0, info.Length - 1);
            }

            FileTools.CreateFile(Application.persistentDataPath + "/VirusInfo", "sign.txt", info);
        }
        
        /// <summary>
        /// Builds one calendar cell per entry in Model.Days, sets each cell's marks, and counts
        /// both the total of signed days and the longest run of signed entries; each call adds a
        /// new set of clones.
        /// </summary>
        private void ShowSignDays()
        {
            if (Model == null)
            {
                Debug.LogError("ShowSignDays-null");
                return;
            }
            signTime.text = Model.Year + " 年 " + Model.Month +" 月";

            DateTime _nowTime = DateTime.Now;

            int _signCount = 0;
            int _signNeedCount = 0;
            int _maxContinue = 0;
            bool _signState = false;
            for (int i = 0; i < Model.Days.Count; i++)
            {

                // SetParent keeps the world transform by default, so the local values are reset
                // afterwards to place the clone at the content's origin with unit scale.
                GameObject signDay = GameObject.Instantiate(signItem);
                signDay.transform.SetParent(SignContent);
                signDay.transform.localPosition = Vector3.zero;
                signDay.transform.localRotation = Quaternion.Euler(Vector3.zero);
                signDay.transform.localScale = Vector3.one;

                Text _textDay = signDay.transform.Find("day").GetComponent<Text>();
                _textDay.text = Model.Days[i].ToString();
                // The cell's name is the day number, and RefreshSignDays relies on it to find this
                // cell.
                signDay.name = Model.Days[i].ToString();

                // The day is copied into a per-iteration local so that each button's lambda
                // captures its own day.
                int _days = Model.Days[i];
                signDay.GetComponent<Button>().onClick.AddListener(() => { SignAction(_days); } );

                GameObject yesGo = signDay.transform.Find("yes").gameObject;
                GameObject noGo = signDay.transform.Find("no").gameObject;
                // Signed days show yes, unsigned past days show no, and today and later days show
                // neither; comparing only the day number works because LoadSignInfo keeps Model on
                // the current month.
                if (Model.SignDays.Contains(Model.Days[i]))
                {
                    _signCount ++;
                    _signState = true;
                    yesGo.SetActive(true);
                    noGo.SetActive(false);
                }
                else {
                    _signState = false;
                    if (_nowTime.Day > Model.Days[i])
                    {
                        yesGo.SetActive(false);
                        noGo.SetActive(true);
                    }
                    else {
                        yesGo.SetActive(false);
                        noGo.SetActive(false);
                    }
                }

                // Longest streak: with signed days 1,2,4,5,6 a run of 2 ends at day 3, then a run
                // of 3 follows, so _maxContinue ends at 3. Runs are counted over list entries,
                // which match calendar days when Days holds 1 through the month length.
                if (_signState)
                {
                    _signNeedCount += 1;
                    if (_signNeedCount > _maxContinue)
                    {
                        _maxContinue = _signNeedCount;
                    }
                }
                else { 
                    if (_signNeedCount > _maxContinue)
                    {
                        _maxContinue = _signNeedCount;
                        Debug.Log("最大连续签到次数" + _maxContinue);
                    }
                    _signNeedCount = 0;
                }
                // Instantiate copies the template's active state, so each clone is activated
                // explicitly.
                signDay.SetActive(true);
                signDaysList.Add(signDay);
            }
            signCountTxt.text = _signCount.ToString();
            continueSignTxt.text = _maxContinue.ToString();
            // The total of signed days, not the longest streak, decides which award marks show.
            ShowGetContinueSignInfo(_signCount);
        }
        //点击进行签到
        private void SignAction(int days)
        {
            //是否当天
            int _day = DateTime.Now.Day;
            // Only today's cell reacts, and only once per day; past or future cells, or a today
            // that is already signed, do nothing.
            if (_day == days)
            {
                if (!Model.SignDays.Contains(_day))
                {
                    Model.SignDays.Add(_day);
                    // The sign-in is saved before any award is paid out.
                    WriteSignData(Model);

                    // Repaints the existing cells and returns the new total of signed days.
                    int _newSignCount = RefreshSignDays(_day);

                    // Bounds check for MonthAwardModel[day - 1], since the list holds one entry
                    // per day of the current month.
                    if (MonthAwardModel.Count >= _day&& _day >= 1)
                    {
                        List<AwardModel> _mr=MonthAwardModel[_day - 1];
                        GetAward(_mr);
                    }

                    // The bonus is paid only when the new total equals a threshold exactly; for
                    // example, the third sign-in of the month pays the threshold-3 button's
                    // awardCount (2 Tili). The break limits it to one bonus per sign-in, and this
                    // bonus bypasses the GetReceivePanel popup.
                    for (int i = 0; i < AwardShowInfoList.Count; i++)
                    {
                        if (AwardShowInfoList[i].count == _newSignCount) {
                            //奖励
                            AwardShowInfoList[i].signObj.SetActive(true);
                            SimpleSingleton<VirusData>.Instance.User.Tili+= AwardShowInfoList[i].awardCount;
                            SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts.RefreshTili();
                            break;
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Repeats ShowSignDays' marking and counting on the existing cells without creating new
        /// ones; days that have no matching cell are skipped.
        /// </summary>
        private int RefreshSignDays(int days)
        {
            DateTime _nowTime = DateTime.Now;

            int _signCount = 0;
            int _signNeedCount = 0;
            int _maxContinue = 0;
            bool _signState = false;
            for (int i = 0; i < Model.Days.Count; i++)
            {
                GameObject signDay = null;
                // Cells are matched to days by linear search on the name set in ShowSignDays;
                // destroyed entries compare equal to null and are passed over.
                for (int j = 0; j < signDaysList.Count; j++)
                {
                    if (signDaysList[j] == null)
                    {
                        continue;
                    }
                    if (signDaysList[j].name == Model.Days[i].ToString())
                    {
                        signDay=signDaysList[j];
                        break;
                    }
                }
                if (signDay == null)
                {
                    continue;
                }

                GameObject yesGo = signDay.transform.Find("yes").gameObject;
                GameObject noGo = signDay.transform.Find("no").gameObject;
                if (Model.SignDays.Contains(Model.Days[i]))
                {
                    _signCount ++;
                    _signState = true;
                    yesGo.SetActive(true);
                    noGo.SetActive(false);
                }
                else
                {
                    _signState = false;
                    if (_nowTime.Day > Model.Days[i])
                    {
                        yesGo.SetActive(false);
                        noGo.SetActive(true);
                    }
                    else
                    {
                        yesGo.SetActive(false);
                        noGo.SetActive(false);
                    }
                }

                if (_signState)
                {
                    _signNeedCount += 1;
                    if (_signNeedCount > _maxContinue)
                    {
                        _maxContinue = _signNeedCount;
                    }
                }
                else
                {
                    if (_signNeedCount > _maxContinue)
                    {
                        _maxContinue = _signNeedCount;
                    }
                    _signNeedCount = 0;
                }

                signCountTxt.text = _signCount.ToString();
                continueSignTxt.text = _maxContinue.ToString();
            }

            // The total is returned for SignAction's threshold check, while the streak is only
            // displayed.
            return _signCount;
        }
        //奖励
        private void GetAward(List<AwardModel> awards) {
            // Only TiLi adds to the player's Tili and refreshes the main panel's display; the
            // other goods types pass through with no effect.
            for (int i = 0; i < awards.Count; i++)
            {
                switch (awards[i].AwardType)
                {
                    case GoodsType.None:
                        break;
                    case GoodsType.Score:
                        break;
                    case GoodsType.Gold:
                        break;
                    case GoodsType.Consume:
                        break;
                    case GoodsType.DressUp:
                        break;
                    case GoodsType.TiLi:
                        SimpleSingleton<VirusData>.Instance.User.Tili += awards[i].Count;
                        SimpleSingleton<VirusApp>.Instance.VirusMainPanelScripts.RefreshTili();
                        break;
                    default:
                        break;
                }
            }
            // Shows every award in the list, including types that granted nothing, on a sibling
            // named GetReceivePanel under this panel's parent.
            transform.parent.Find("GetReceivePanel").GetComponent<GetReceivePanel>().ShowGetAwardGoods(awards);
        }
    }

}
