/*
 * A battle HUD button for one spell type. Initialize stores the owning WarUnitHUD and the type,
 * loads the icon and calls UpdateElement. UpdateElement shows how many spells of that type the
 * user holds and their researched level, and greys out the button when none are held. PressButton
 * makes the first spell of the type active and toggles selection through the parent's
 * lastSelectedBattleElement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleSpellElement : BattleElementBase
{
	[SerializeField]
	public Image spellImage;

	[SerializeField]
	private Image background;
	[SerializeField]
	private Image starImage;
	[SerializeField]
	private Text spellLevelText;
	[SerializeField]
	private Text spellCountText;
	[SerializeField]
	private Material grayscaleMaterial;

	private SpellData userSpellInfo;

	private WarUnitHUD parent;

	private SpellTypeID _spellTypeId;

	public void Initialize(SpellTypeID spellTypeId, WarUnitHUD parent)
	{
		this.parent = parent;
		_spellTypeId = spellTypeId;
		SetSpellIcon(_spellTypeId);
		UpdateElement();
	}

	public void UpdateElement()
	{
		if (gameObject.activeSelf)
		{
			List<SpellData> spellData = new List<SpellData>();

			var spells = SpellsManager.Instance.GetUserSpellsByType();
			if (spells != null)
				spells.TryGetValue(_spellTypeId, out spellData);
			
			int val = spellData != null ? spellData.Count : 0;
			Utility.SetValueText(spellCountText, "x" + val);

			userSpellInfo = SpellsManager.Instance.GetFirstUserSpellByType(_spellTypeId);
			if (userSpellInfo != null)
			{
				Utility.SetValueText(spellLevelText, ResearcesManager.Instance.GetCurrentSpellLevel(userSpellInfo.SpellTypeId).ToString());
			}
			else
			{
				spellLevelText.text = string.Empty;
				spellCountText.text = string.Empty;
				// The grayscale materials are applied here and are not reset by this class.
				spellImage.material = grayscaleMaterial;
				background.material = grayscaleMaterial;
				starImage.material = grayscaleMaterial;
			}
		}
	}

	public void PressButton()
	{
		SpellData spellData = null;
		// userSpellInfo comes from the last UpdateElement; looking it up by id makes sure the
		// spell is still owned before it is activated.
		SpellsManager.Instance.GetUserSpells.TryGetValue(userSpellInfo.SpellId, out spellData);

		if (spellData == null)
			return;
		
		SpellsManager.Instance.SetActiveSpell(userSpellInfo);
		parent.UpdatePanel();
		if (parent.lastSelectedBattleElement != null)
		{
			parent.lastSelectedBattleElement.IsSelected = false;
		}
		// Pressing the button that is already selected deselects the spell and clears the parent's
		// selection.
		if (parent.lastSelectedBattleElement == this)
		{
			SpellsManager.Instance.DeselectSpell();
			IsSelected = false;
			parent.lastSelectedBattleElement = null;
		}
		else
		{
			IsSelected = true;
			parent.lastSelectedBattleElement = this;
		}
	}

	public void SetSpellIcon(SpellTypeID spellTypeId)
	{
		// The sprite is loaded from Resources using the enum name as the file name.
		spellImage.sprite = (Sprite)Resources.Load("Spells/SmallIcons/" + spellTypeId.ToString(), typeof(Sprite));
	}
}
