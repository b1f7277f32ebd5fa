/*
 * Fills one pooled achievement row from a CUIAchievementData with stars, localized name and
 * description, reward amounts, a progress slider and a claim button. SetValues is the entry point.
 * It stores the data, draws everything, then calls OnAwardUI, which looks up the static
 * achievement definition and reports the condition at ClaimIndex - 1 to QuaravelManager. Pressing
 * claim sends the data to ClientServerManager. On a zero error code the data refreshes its
 * conditions and SetValues redraws the same row, so the stored _data is the state every method
 * shares.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ArabicSupport;

public class AchievementElement : MPoolObject
{
    [SerializeField]
    private Image[] _stars;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _desc;
    [SerializeField]
    private Text _reward;
    [SerializeField]
    private Text _exp;
    [SerializeField]
    private Text _gems;
    [SerializeField]
    private Slider _progresSlider;
    [SerializeField]
    private Text _progresText;
    [SerializeField]
    private NetworkButton _claimReward;
    [SerializeField]
    private Text _claimRewardText;

    private CUIAchievementData _data;

    private Sprite Star { get { return BaseWindow.Instance.IconStar; } }
    private Sprite StarHolder { get { return BaseWindow.Instance.IconStarPlace; } }

    private void SetStars()
    {
        for (int i = 0; i < _stars.Length; ++i)
        {
            // Star i (counting from zero) is filled when Stars is at least i + 1; e.g. Stars = 2
            // with three images gives filled, filled, holder.
            _stars[i].sprite = (_data.Stars < i + 1 ? StarHolder : Star);
        }
    }

    public void SetValues(CUIAchievementData _data)
    {
        // Stored before the null check, so a null argument clears the data and the rest of this
        // method, and later OnAwardUI calls, do nothing.
        this._data = _data;

        if (_data != null)
        {
            SetStars();

            if (_name != null)
            {
                Utility.SetLocalizeText(_name, _data.GetKeyForName);
            }
            if (_desc != null)
            {
                // The description template is formatted with Condition and ConditionExtra as its
                // arguments.
                _desc.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat(_data.GetKeyForDesc, _data.Condition, _data.ConditionExtra);
            }
            if (_reward != null)
            {
                Utility.SetLocalizeText(_reward, "Achievements.Rewards");
            }
            if (_gems != null)
            {
                Utility.SetValueText(_gems, _data.RewardGems);
            }
            if (_exp != null)
            {
                Utility.SetValueText(_exp, _data.RewardEXP);
            }

            // Progress is clamped to Condition, so the slider and the text never go past the
            // target; e.g. Progress 12 with Condition 10 gives 10 / 10.
            int progress = _data.Progress > _data.Condition ? _data.Condition : _data.Progress;
            // E.g. 1 of 50 is 0.02, which is raised to 0.07, while zero progress stays at 0.
            _progresSlider.value = progress > 0 ? Mathf.Max((float)progress / (float)_data.Condition, 0.07f) : 0; // set minimum value for slider to make it visible

            if (_progresText != null)
            {
                Utility.SetValueText(_progresText, SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("valueslashvalue", progress, _data.Condition));
            }
            if (_claimReward != null)
            {
                // The claim button and the slider are shown one at a time: the button when a
                // reward can be claimed, the slider otherwise.
                _claimReward.gameObject.SetActive(CanClaimReward);
            }
            _progresSlider.gameObject.SetActive(!CanClaimReward);
            if (_claimRewardText != null)
            {
                _claimRewardText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("achievement.claimreward");
            }

            OnAwardUI();
        }

    }    

    public override void OnPop()
    {
        base.OnPop();

        transform.localScale = Vector3.one;
        // A reused row moves to the end of its parent, so rows keep the order in which they were
        // popped.
        transform.SetAsLastSibling();
    }

    public void OnAwardUI()
    {
        if (_data != null)
        {
            if (_data.Stars != 0)
            {
                var achD = SingletonMonoBehaviour<StaticData>.Instance.AchievementsStaticDataList.FirstOrDefault(a => a.AchievementID == _data.AchievementID);
                // ClaimIndex counts from 1. The range check keeps ClaimIndex - 1 inside the
                // definition's Conditions list before reading it, so ClaimIndex 0 reports nothing.
                if (_data.ClaimIndex - 1 >= 0 && _data.ClaimIndex - 1 <= achD.Conditions.Count - 1 && achD.Conditions.ElementAt(_data.ClaimIndex - 1) != null)
                {
                    SingletonMonoBehaviour<QuaravelManager>.Instance.AchievementAward(achD.Conditions[_data.ClaimIndex - 1].QuaravelID);
                }
            }
        }
    }

    private bool CanClaimReward { get { return _data.CanClaimReward; } }
    public void OnClaimReward()
    {
        Sounds.UiPositiveClick();
        // The callback receives the server's error id and hands it to OnClaimRewardComplete.
        SingletonMonoBehaviour<ClientServerManager>.Instance.ClaimAchievementReward(_data, _claimReward, (int errorId) => OnClaimRewardComplete(errorId));
    }

    private void OnClaimRewardComplete(int errorId)
    {
        // Only error id 0 refreshes and redraws; any other value leaves the row as it was.
        if (errorId == 0)
        {
            _data.RefreshConditions();
            SetValues(_data);
        }
    }
}
