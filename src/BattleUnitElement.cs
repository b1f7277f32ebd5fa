/*
 * A battle HUD button for one unit type. UpdateElement reads the live unit list from
 * ElementRegistrator.activeUnits and shows the count, the level and a star. When no units are
 * left, it greys the button out and plays the parent's not-enough animation if this type is the
 * current spawn type. PressButton makes this type the spawn type, refreshes the panel, marks this
 * button selected and clears any spell selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BattleUnitElement : BattleElementBase
{
	[SerializeField]
	public Image unitAvatar;
	[SerializeField]
	private Image background;
	[SerializeField]
	private Image starImage;
	[SerializeField]
	public Text unitsCountText;
	[SerializeField]
	private Text unitLevelText;
	[SerializeField]
	private Material grayscaleMaterial;
	private EUnitTypeID type;

	private WarUnitHUD parent;

	public void Initialize(EUnitTypeID type, WarUnitHUD parent)
	{
		this.parent = parent;
		this.type = type;

		UpdateElement();
	}

	public void SetImage(EUnitTypeID type)
	{
		this.type = type;
		unitAvatar.sprite = UnitsSettings.Instance.GetSmallIcon(type, UserData.isNinjaFaction);
	}

	public void UpdateElement()
	{
		if (gameObject.activeSelf)
		{
			List<Unit> elements = new List<Unit>();
			// A button counts as available only when the registry has a non-empty list for this
			// type.
			if (ElementRegistrator.Instance.activeUnits.TryGetValue(type, out elements) && elements.Count > 0)
			{
				Utility.SetValueText(unitsCountText, LanguageController.Instance.GetStringFormat("x.value", elements.Count));
				if (unitLevelText != null)
					Utility.SetValueText(unitLevelText, LanguageController.GetArabicIndicNumeralsIsRTL((ResearcesManager.Instance.GetNextUnitLevel(type) - 1).ToString()));
				starImage.gameObject.SetActive(true);

				unitAvatar.sprite = UnitsSettings.Instance.GetSmallIcon(type, UserData.isNinjaFaction);
			}
			else
			{
				Utility.SetValueText(unitsCountText, LanguageController.Instance.GetStringFormat("x.value", 0));
					Utility.SetValueText(unitLevelText, string.Empty);
				starImage.gameObject.SetActive(false);
				unitAvatar.material = grayscaleMaterial;
				background.material = grayscaleMaterial;
				starImage.material = grayscaleMaterial;

				// The warning plays only when the depleted type is the one currently chosen for
				// spawning.
				if (type == WarUnitSpawner.Instance.activeUnitType)
				{
					WarUnitHUD.Instance.notEnoughtText.SetTrigger("Play");
				}
			}
		}
	}

	public void PressButton()
	{
		WarUnitSpawner.Instance.SetActiveWarrior(type);
		parent.UpdatePanel();
		if (parent.lastSelectedBattleElement != null)
		{
			parent.lastSelectedBattleElement.IsSelected = false;
		}
		IsSelected = true;
		parent.lastSelectedBattleElement = this;
		SpellsManager.Instance.DeselectSpell();
	}
}
