/*
 * Info window for units and spells. Each ShowWindow overload records the window type, shows the
 * info or upgrade element group for that type, then passes the unit or spell and its level to
 * InitData. Overloads that take a level also set _nextLevel first; the others leave it unchanged.
 */
using UnityEngine;

public class UnitInfoWindow : UnitInfoUI
{
	[SerializeField]
	private GameObject[] _infoElements;

	[SerializeField]
	private GameObject[] _upgradeElements;

	[SerializeField]
	private GameObject[] _spellElements;


    /// <summary>
    /// Fills the fixed caption labels from localization keys.
    /// </summary>
    private void Localizate()
    {
        Utility.SetLocalizeText(_targetLabel, "info.favoriteTarget");
        Utility.SetLocalizeText(_damageLabel, "info.damageType");
        Utility.SetLocalizeText(_targetsLabel, "info.targets");
        Utility.SetLocalizeText(_spaceLabel, "info.housingSpace");
        Utility.SetLocalizeText(_timeLabel, "info.trainingTime");
        Utility.SetLocalizeText(_speedLabel, "info.movementSpeed");
    }

	private void ActivateElements(InfoWindowType windowType)
	{
		_windowType = windowType;
		// Info elements show only for UnitInfo, and upgrade elements only for UnitUpgrade or
		// SpellUpgrade, so any other window type hides both groups.
		for (int i = 0; i < _infoElements.Length; i++)
		{
			_infoElements[i].gameObject.SetActive(windowType == InfoWindowType.UnitInfo);
		}
		for (int j = 0; j < _upgradeElements.Length; j++)
		{
			_upgradeElements[j].gameObject.SetActive(windowType == InfoWindowType.UnitUpgrade || windowType == InfoWindowType.SpellUpgrade);
		}
	}

	public void ShowWindow(EUnitTypeID unitType, int unitLevel, InfoWindowType windowType, int level)
	{
		_nextLevel = level;
		ActivateElements(windowType);
		InitData(unitType, unitLevel);
	}

	public void ShowWindow(EUnitTypeID unitType, int unitLevel, InfoWindowType windowType)
	{
		ActivateElements(windowType);
		InitData(unitType, unitLevel);
	}

	public void ShowWindow(SpellTypeID spellType, int unitLevel, InfoWindowType windowType, int level)
	{
		_nextLevel = level;
		ActivateElements(windowType);
		InitData(spellType, unitLevel);
	}

	public void ShowWindow(SpellTypeID spellType, int unitLevel, InfoWindowType windowType)
	{
		ActivateElements(windowType);
		InitData(spellType, unitLevel);
	}
}
