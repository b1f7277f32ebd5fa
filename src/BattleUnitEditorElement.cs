/*
 * Shows one unit type in the editor battle panel with a remaining count and an icon, and makes
 * that type the active one for EditorUnitSpawner when pressed. The element listens to the
 * spawner's unitSpawnedEvent from Awake until OnDestroy, lowering its count whenever a unit of its
 * own type is spawned.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleUnitEditorElement : BattleElementBase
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
    public Sprite[] icons;
    int unitCount;

    void Awake()
    {
		SingletonMonoBehaviour<EditorUnitSpawner>.Instance.unitSpawnedEvent += Instance_unitSpawnedEvent;
    }
	private void Instance_unitSpawnedEvent(Warrior unit)
    {
        // Every element receives every spawn, so this type check keeps the counts separate, while
        // the redraw below runs for all of them.
        if(unit.UnitData.UnitType == type)
        {
            unitCount--;
        }
		UpdateElement();
    }
    public void Initialize(EUnitTypeID type, WarUnitHUD parent)
    {
        // -1 marks an unset count, and the UpdateElement call at the end of this method turns it
        // into 300.
        unitCount = -1;
        starImage.gameObject.SetActive(false);
        unitLevelText.gameObject.SetActive(false);
        this.parent = parent;
        this.type = type;
		UpdateElement();
    }

    public void UpdateElement()
    {
        if(unitCount == -1)
        {
            unitCount = 300;
        }
        if (gameObject.activeSelf)
        {
            unitsCountText.text = "x" + unitCount;
            // Looks for the sprite named after the type, so Archer matches "Archer (Level 1)".
            // Each entry that does not match sets icons[1] as a fallback, so with no match the
            // avatar ends up as icons[1].
            for (int i = 0; i < icons.Length; i++)
            {
                if (icons[i].name == type.ToString() + " (Level 1)")
                {
                    unitAvatar.sprite = icons[i];
                    break;
                }
                else
                {
                    unitAvatar.sprite = icons[1];
                }
            }
        }
    }

    public void PressButton()
    {
        // The spawner switches type before the parent panel refreshes, and the previous selection
        // is cleared before this one is marked, so only one element stays selected.
        SingletonMonoBehaviour<EditorUnitSpawner>.Instance.SetActiveWarrior(type);
        parent.UpdatePanel();
        if (parent.lastSelectedBattleElement != null)
            parent.lastSelectedBattleElement.IsSelected = false;
        IsSelected = true;
        parent.lastSelectedBattleElement = this;
    }

    void OnDestroy()
    {
        SingletonMonoBehaviour<EditorUnitSpawner>.Instance.unitSpawnedEvent -= Instance_unitSpawnedEvent;
    }


}
