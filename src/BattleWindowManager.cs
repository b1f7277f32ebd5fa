/*
 * Drives the battle window, where the player starts a search for an opponent, and localizes all of
 * its labels. Awake shows the icons and spyglasses for the player's faction and locks vertical map
 * scrolling during the tutorial. OnEnable fills the labels and resumes the "finding" animation if
 * a search is already running. FindOpponent warns a shielded player with a yes/no popup before it
 * calls StartFindOpponent. StartFindOpponent asks WarController to search and starts the Animate
 * coroutine. Animate polls WarController.Instance.isOpponentFinding, cycles trailing dots on the
 * find label, and turns the button back on when the search ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BattleWindowManager : Window
{
	/// <summary>
	/// Base text for the search animation, set from the "BattleWindow.Finding" key on each enable.
	/// </summary>
	private string findingStr;

	/// <summary>
	/// Delay in seconds between dot steps in Animate.
	/// </summary>
	public float animationTime;
	[SerializeField]
	private Button findButton;
	[SerializeField]
	private Text findLabel;

	[SerializeField]
	private Text multiplayerLabel;

	[SerializeField]
	private Text singleplayerLabel;

	[SerializeField]
	private Text descLabel;

	[SerializeField]
	private Text starsCountLabel;

	[SerializeField]
	private Text trophiesLabel;

	[SerializeField]
	private Text matchCostLabel;

	[SerializeField]
	private Text matchCostTitleLabel;

    [SerializeField]
    private Text availibleLabel;

    [SerializeField]
    private Text trophiesNumber;

    [SerializeField]
    private ScrollRect map;

    [SerializeField]
    private GameObject piratesIcons;

    [SerializeField]
    private GameObject ninjasIcons;

    [SerializeField]
    private GameObject piratesSpyGlass;

    [SerializeField]
    private GameObject ninjasSpyGlass;

    [SerializeField]
    private NetworkButton searchOpponentNetworkButton;
    /// <summary>
    /// Text that the find label returns to when the search ends or the window is disabled.
    /// </summary>
    private string defaultStr;

    private void Awake()
    {
        base.Awake();
        // Only one faction's icons are switched on, and the spyglass of the other faction is
        // shown.
        if (UserData.isPirateFaction)
        {
            this.piratesIcons.SetActive(true);
            this.piratesSpyGlass.SetActive(false);
            this.ninjasSpyGlass.SetActive(true);
        }
        else
        {
            this.ninjasIcons.SetActive(true);
            this.piratesSpyGlass.SetActive(true);
            this.ninjasSpyGlass.SetActive(false);
        }
        // The map is only touched when a tutorial is running and a ScrollRect is assigned; it then
        // scrolls horizontally only.
        if (TutorialManager.Instance != null && TutorialManager.Instance.isTutorial() && this.map != null)
        {
            this.map.vertical = false;
        }
    }

	private void OnEnable()
	{
		// The label's text is only cached when defaultStr is empty, so the value from an earlier
		// enable stays; the localized key below then replaces it on every enable.
		if (string.IsNullOrEmpty(defaultStr))
			defaultStr = findLabel.text;

		// A search started before the window was closed is still running, so the animation resumes
		// instead of the button being enabled.
		if (WarController.Instance.isOpponentFinding)
		{
			StartCoroutine(Animate());
		}
		else
		{
			findButton.enabled = true;
		}

		Utility.SetValueText(findLabel, LanguageController.Instance.GetString("BattleWindow.Find"));
		Utility.SetValueText(multiplayerLabel, LanguageController.Instance.GetString("BattleWindow.Multiplayer"));
		Utility.SetValueText(singleplayerLabel, LanguageController.Instance.GetString("BattleWindow.Singleplayer"));
		Utility.SetValueText(descLabel, LanguageController.Instance.GetString("BattleWindow.Desc"));
		Utility.SetValueText(starsCountLabel, LanguageController.Instance.GetString("BattleWindow.StarsTotal"));
		Utility.SetValueText(trophiesLabel,LanguageController.Instance.GetString("BattleWindow.Tropheys"));
		// The match price depends on the player's headquarters level.
		Utility.SetValueText(matchCostLabel, StaticData.Instance.GetMatchPrice(UserData.Instance.headquarterLevel));
		Utility.SetValueText(availibleLabel,LanguageController.Instance.GetString ("BattleWindow.Loot"));

		findingStr = LanguageController.Instance.GetString("BattleWindow.Finding");
        defaultStr = LanguageController.Instance.GetString("BattleWindow.Find");
		Utility.SetValueText(matchCostTitleLabel, LanguageController.Instance.GetString ("War.MatchCost"));

        Utility.SetValueText(trophiesNumber, UserData.Instance.Trophies);
    }

	public void CloseWindow()
    {
        WindowsManager.findInstance.CloseBattleWindow();
    }

	public void FindOpponent()
	{
        // Searching is blocked while a tutorial is active. A missing TutorialManager counts as "no
        // tutorial".
        if (TutorialManager.Instance == null || !TutorialManager.Instance.isTutorial())
        {
            // An active shield gets a yes/no confirmation first; only a yes answer goes on to the
            // search.
            if (UserData.Instance.HasShield)
            {
                WindowsManager.findInstance.OpenPopupWindow(
                   LanguageController.Instance.GetString("ShieldMessage.Title"),
                   LanguageController.Instance.GetString("ShieldMessage.Text"),
                   false,
                   PopUpWindow.TypePopup.YesNo,
                   (buttonCallback, popUpWindow) =>
                   {
                       WindowsManager.findInstance.ClosePopupWindow();
                       Debug.Log("buttonCallback = " + buttonCallback);
                       if (buttonCallback == WindowsManager.ButtonType.yes)
                       {
                           StartFindOpponent();
                       }
                   });
            }
            else
            {
                StartFindOpponent();
            }
        }		
	}

    private void StartFindOpponent()
    {
        // The tutorial check is repeated here, so the search acts the same when called directly or
        // from the popup callback.
        if (TutorialManager.Instance != null)
        {
            if (!TutorialManager.Instance.isTutorial())
            {
                FindOponentButton();
            }
        }
        else
        {
            FindOponentButton();
        }
    }

    private void FindOponentButton()
    {
        // The network button is handed to WarController along with the search request.
        WarController.Instance.FindOpponent(this.searchOpponentNetworkButton);
        StartCoroutine(Animate());
    }

	private IEnumerator Animate()
	{
		// The count goes 1, 2, 3, 0, 1, ..., so the label shows "Finding.", "Finding..",
		// "Finding...", "Finding" in turn.
		int pointCount = 0;
		// The button stays disabled for the whole search, so a second search can't start from this
		// window.
		findButton.enabled = false;
		while (WarController.Instance.isOpponentFinding)
		{
			pointCount++;
			pointCount %= 4;
            var sb = new System.Text.StringBuilder();
			for (int i = 0; i < pointCount; i++)
			{
				sb.Append(".");
			}
			Utility.SetValueText(findLabel, findingStr + sb);
			yield return new UnityEngine.WaitForSeconds(animationTime);
		}
		// The loop ends only once WarController reports the search is over; then the label and the
		// button are restored.
		Utility.SetValueText(findLabel, defaultStr);
		findButton.enabled = true;
	}
	private void OnDisable()
	{
		StopCoroutine(Animate());
		Utility.SetValueText(findLabel, defaultStr);
	}

}
