/*
 * Builds the battle's bottom bar of unit, spell and clan castle buttons under parentTransform, and
 * tracks which button is selected. In editor mode it creates one editor button per static unit.
 * Otherwise GenerateIcons adds unit buttons for types that still have units, or hides the whole
 * bar during a replay. Start then adds one spell button per spell type and a clan castle button
 * when donated units exist. The first button is pressed so something starts selected, and
 * UpdatePanel refreshes every button after a press.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WarUnitHUD : MonoBehaviour
{
	[SerializeField]
	private RectTransform parentTransform;

	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private GameObject editorItemPrefab;

	[SerializeField]
	private GameObject spellItemPrefab;

	[SerializeField]
	private GameObject clanCastleItemPrefab;

	private List<BattleUnitElement> elements;

	private List<BattleUnitEditorElement> editorElements;

	private List<BattleSpellElement> spellElements;

	private BattleClanCastleUnitsElement clanCastleUnitsElement;

	public static WarUnitHUD Instance;

	public Animator notEnoughtText;

	public Text notEnoughLabel;

	public BattleElementBase lastSelectedBattleElement;

	void Awake()
	{
		// Instance is set in Awake because unit buttons reach the HUD through it in UpdateElement.
		Instance = this;

		notEnoughLabel.text = LanguageController.Instance.GetString("war.notenoughunits");
	}

	void Start()
	{
		if (GameManagers.Instance.isEditor)
		{
			InitializeInEditor();
		}
		else
		{
			GenerateIcons();

			if (elements != null && elements.Count > 0)
			{
				// Pressing the first unit gives the bar a starting selection and clears any spell
				// choice.
				elements[0].PressButton();
			}

			if (SpellsManager.Instance.GetUserSpells != null)
			{
				var groupedSpells = SpellsManager.Instance.GetUserSpellsByType();
				if (groupedSpells != null)
				{
					foreach (var item in groupedSpells)
					{
						GameObject par = Instantiate(spellItemPrefab);
						par.transform.SetParent(parentTransform);
						// SetParent keeps world scale by default, so local scale is set back to 1
						// after parenting.
						par.transform.localScale = new Vector3(1, 1, 1);

						// During a replay GenerateIcons leaves spellElements null, so spawned
						// spell objects are not added or initialized.
						if (spellElements != null)
						{
							spellElements.Add(par.GetComponent<BattleSpellElement>());
							spellElements[spellElements.Count - 1].Initialize(item.Key, this);
						}
					}
				}

			}

			// Donated units are requested before clanCastleUnitsData is checked for entries.
			UserData.Instance.GetDonatedUnits();

			if (UserData.Instance.clanCastleUnitsData.Keys.Count > 0)
			{
				GameObject par = Instantiate(clanCastleItemPrefab);
				par.transform.SetParent(parentTransform);
				par.transform.localScale = new Vector3(1, 1, 1);
	
				clanCastleUnitsElement = par.GetComponent<BattleClanCastleUnitsElement>();
				clanCastleUnitsElement.Initialize(this);
			}
		}
	}

	private void GenerateIcons()
	{
		if (!ReplyManager.Instance.reply)
		{
			elements = new List<BattleUnitElement>();

			spellElements = new List<BattleSpellElement>();
			foreach (var item in ElementRegistrator.Instance.activeUnits)
			{
				if (item.Value.Count > 0)
				{
					GameObject par = Instantiate(itemPrefab);
					par.transform.SetParent(parentTransform);
					par.transform.localScale = new Vector3(1, 1, 1);

					elements.Add(par.GetComponent<BattleUnitElement>());
					elements[elements.Count - 1].Initialize(item.Key, this);
				}
			}
		}
		else
		{
			// Replays deactivate the bar, and UpdatePanel's activeSelf check then skips the lists
			// that were never created.
			gameObject.SetActive(false);
		}
	}

	private void InitializeInEditor()
	{
		editorElements = new List<BattleUnitEditorElement>();
		for (int i = 0; i < StaticData.Instance.unitsStaticData.Count; i++)
		{
			GameObject par = Instantiate(editorItemPrefab);
			par.transform.SetParent(parentTransform);
			par.transform.localScale = new Vector3(1, 1, 1);

			editorElements.Add(par.GetComponent<BattleUnitEditorElement>());
			// Each static unit id is cast directly to EUnitTypeID.
			editorElements[editorElements.Count - 1].Initialize((EUnitTypeID)StaticData.Instance.unitsStaticData[i].id, this);
		}  

		if (editorElements.Count > 0)
		{
			editorElements[0].PressButton();
		}
	}

	public void UpdatePanel()
	{
		if (GameManagers.Instance.isEditor)
		{
			for (int i = 0; i < editorElements.Count; i++)
			{
				editorElements[i].UpdateElement();
			}
		}
		else if (gameObject.activeSelf)
		{
			for (int i = 0; i < elements.Count; i++)
			{
				elements[i].UpdateElement();
			}

			for (int i = 0; i < spellElements.Count; i++)
			{
				spellElements[i].UpdateElement();
			}

			if (clanCastleUnitsElement != null)
			{
				clanCastleUnitsElement.UpdateElement();
			}
		}
	}
}
