/*
 * Fills an inbox cell with a count and the icon of either a unit or a spell. Units take their icon
 * from UnitsSettings by type and faction. Spells load a sprite from Resources by the SpellTypeID
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public class InboxUnitCell : MonoBehaviour 
{
	[SerializeField]
	public Text count;
	[SerializeField]
	public Image unitIcon;

	public void SetupUnit(int unitId, int count,bool isNinja)
	{
		this.count.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("inbox.unitcell.count", count);
		unitIcon.sprite = ScriptableSingleton<UnitsSettings>.Instance.GetSmallIcon((EUnitTypeID)unitId, isNinja);
	}

	public void SetupSpell(int spellId, int count)
	{
		this.count.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("inbox.unitcell.count", count);
		unitIcon.sprite = GetSpellSprite(spellId);
	}

	/// <summary>
	/// The sprite must sit at Spells/SmallIcons/ under the enum member's name. If no asset is found
	/// there, Resources.Load returns null.
	/// </summary>
	private Sprite GetSpellSprite(int spellId)
	{
		string resourcePath = "Spells/SmallIcons/{0}";
		return Resources.Load<Sprite>(string.Format(resourcePath, ((SpellTypeID)spellId).ToString()));
	}
}
