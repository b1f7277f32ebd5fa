/*
 * Full achievements window. Its title texts are localized before the base Awake builds the row
 * pool. ShowScreen writes the completed and total counts as one formatted value, then hands the
 * user's achievement list to the base class, which reveals the rows one by one. Closing goes
 * through WindowsManager, and only when an instance of it exists.
 */
using UnityEngine;

public class AchievementsScreen : AchievementsUI
{
    [SerializeField]
    private QuaravelButton _quaravelDivide;
    [SerializeField]
    private QuaravelButton _goToQuaravel;
    [SerializeField]
    private UnityEngine.UI.Text _achCount;
    [SerializeField]
    private UnityEngine.UI.Text _title;
    [SerializeField]
    private UnityEngine.UI.Text _completed;

    private void Localize()
    {
        Utility.SetLocalizeText(_title, "Achievments.Title");
        Utility.SetLocalizeText(_completed, "Achievements.Completed");
    }

    protected override void Awake()
    {
        Localize();
        base.Awake();
    }
    public void OnCloseClickUI()
    {
        if (WindowsManager.findInstance != null)
            WindowsManager.findInstance.CloseAchievementsWindow();
    }

    public void ShowScreen()
    {
        Utility.SetValueText(_achCount, LanguageController.Instance.GetStringFormat("valueslashvalue", AchievementHandler.Instance.GetCountOfCompleteAchievements, AchievementHandler.Instance.GetCountOfAchievements));
        Show(AchievementHandler.Instance.GetUserAchievements());
    }
}
