/*
 * Fills the result window in one Init call from the values the caller passes. It shows either the
 * victory or the defeat group, the loot and score numbers, as many stars as were earned and a text
 * summary of the troops and spells used. ShowLeagueBonus sets a flag that Init reads, and nothing
 * here clears it, so once shown the bonus panel stays visible on later Init calls.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle result window: victory or defeat, loot, trophies, destruction percent, stars and the
/// troops and spells used. Its button returns home.
/// </summary>
public class WinWindow : MonoBehaviour
{
	[SerializeField] private GameObject winObject;
	[SerializeField] private GameObject loseObject;
	[SerializeField] private Text goldText;
	[SerializeField] private Text elixirText;
	[SerializeField] private Text trophiesText;
	[SerializeField] private Text progressText;
	[SerializeField] private GameObject[] stars;
	[SerializeField] private Text youGotLabel;
	[SerializeField] private Text troopsLabel;
	[SerializeField] private Text troopsText;

	[SerializeField] private GameObject leagueBonusObject;
	[SerializeField] private Text leagueBonusGoldText;
	[SerializeField] private Text leagueBonusElixirText;

	private bool leagueBonusShown;

	public void Init(bool win, int gold, int elixir, int trophies, int progressPercent, int starsCount, List<SpawnedWarrior> warriors, Dictionary<SpellTypeID, int> spells)
	{
		gameObject.SetActive(true);

		if (winObject != null) winObject.SetActive(win);
		if (loseObject != null) loseObject.SetActive(!win);
		// Because this reads the flag, ShowLeagueBonus called before Init still leaves the bonus
		// panel visible.
		if (leagueBonusObject != null) leagueBonusObject.SetActive(leagueBonusShown);

		Utility.SetLocalizeText(youGotLabel, LanguageKeys.WinWindowYouGot);
		Utility.SetLocalizeText(troopsLabel, LanguageKeys.WinWindowTroopsExpanded);

		Utility.SetValueText(goldText, gold);
		Utility.SetValueText(elixirText, elixir);
		Utility.SetValueText(trophiesText, trophies);
		Utility.SetValueText(progressText, progressPercent + "%");

		if (stars != null)
		{
			for (int i = 0; i < stars.Length; i++)
			{
				if (stars[i] != null)
				{
					// Star i shows when i is below starsCount. With 2, indexes 0 and 1 show and
					// index 2 hides, and a count above the array length shows all of them.
					stars[i].SetActive(i < starsCount);
				}
			}
		}

		Utility.SetValueText(troopsText, UsedTroops(warriors, spells));
	}

	/// <summary>
	/// Shown with the next Init; only a multiplayer win grants it.
	/// </summary>
	public void ShowLeagueBonus(int gold, int elixir)
	{
		leagueBonusShown = true;
		if (leagueBonusObject != null)
		{
			leagueBonusObject.SetActive(true);
		}
		Utility.SetValueText(leagueBonusGoldText, gold);
		Utility.SetValueText(leagueBonusElixirText, elixir);
	}

	/// <summary>
	/// The return home button calls this.
	/// </summary>
	public void OnReturnHomeClick()
	{
		SingletonMonoBehaviour<WarController>.Instance.GoHome();
	}

	/// <summary>
	/// One line per unit type and spell type used, with its count, in order of first use.
	/// </summary>
	private static string UsedTroops(List<SpawnedWarrior> warriors, Dictionary<SpellTypeID, int> spells)
	{
		// A separate list keeps first-use order, since Dictionary enumeration order is not
		// guaranteed.
		List<EUnitTypeID> order = new List<EUnitTypeID>();
		Dictionary<EUnitTypeID, int> counts = new Dictionary<EUnitTypeID, int>();
		if (warriors != null)
		{
			foreach (SpawnedWarrior spawned in warriors)
			{
				// Entries missing the warrior or its UnitData are skipped rather than counted.
				if (spawned == null || spawned.warrior == null || spawned.warrior.UnitData == null)
				{
					continue;
				}
				EUnitTypeID type = spawned.warrior.UnitData.UnitType;
				if (!counts.ContainsKey(type))
				{
					counts[type] = 0;
					order.Add(type);
				}
				counts[type]++;
			}
		}

		StringBuilder text = new StringBuilder();
		foreach (EUnitTypeID type in order)
		{
			// Appends the enum value's name, so a type spawned three times gives its name followed
			// by x3.
			text.Append(type).Append(" x").Append(counts[type]).Append('\n');
		}
		if (spells != null)
		{
			foreach (KeyValuePair<SpellTypeID, int> spell in spells)
			{
				// Spells with a zero or negative count are left out; the others follow the units
				// in the dictionary's own order.
				if (spell.Value > 0)
				{
					text.Append(spell.Key).Append(" x").Append(spell.Value).Append('\n');
				}
			}
		}
		// TrimEnd drops the final newline, and when nothing was used the text is empty.
		return text.ToString().TrimEnd('\n');
	}
}
