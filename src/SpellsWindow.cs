/*
 * Sets localized text on three labels when the window wakes, before running the inherited SpellsUI
 * Awake, and offers ShowWindow as a public entry that calls Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellsWindow : SpellsUI
{
    [SerializeField]
    private Text _spellsReadyText;

	[SerializeField]
	private Text _totalTimeText;

	[SerializeField]
	private Text _finishBrewingText;

    private void Localizate()
    {
        Utility.SetLocalizeText(_spellsReadyText, "CreateSpells.spellsReady");
        Utility.SetLocalizeText(_totalTimeText, "CreateSpells.totalTime");
		Utility.SetLocalizeText(_finishBrewingText, "SpellFactory.FinishBrewing");
    }

    void Awake()
    {
        Localizate();
        base.Awake();
    }

    public void ShowWindow()
    {
        Show();
    }
}
