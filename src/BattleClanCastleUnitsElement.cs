/*
 * Shows a battle button for the clan castle's units. The count is the sum of every unit-type list
 * in UserData.Instance.clanCastleUnitsData, shown beside the player's clan flag. Initialize stores
 * the owning WarUnitHUD and must run before PressButton, which uses it to swap the selection and
 * set the spawner's clan castle flag. PressButton also hooks onClanCastleUnitsSpawned to the
 * spawner once, and after a donated-unit spawn that handler greys the element out.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class BattleClanCastleUnitsElement : BattleElementBase
{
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

    [SerializeField]
    private ClanCastleFlag flag;
    [SerializeField]
    private GameObject flagObject;

    /// <summary>
    /// True while onClanCastleUnitsSpawned is subscribed, so repeated presses never add the handler
    /// twice.
    /// </summary>
    private bool spawnListenerAdded;

    public void Initialize(WarUnitHUD parent)
    {
        starImage.gameObject.SetActive(false);
        unitLevelText.gameObject.SetActive(false);
        this.parent = parent;
        
        UpdateElement();

    }

    public void UpdateElement()
    {
        // An inactive element keeps its old text and flag; it is only refreshed while its
        // GameObject is active.
        if (gameObject.activeSelf)
        {
            List<Unit> units = new List<Unit>();
            int count = 0;

            foreach (KeyValuePair<EUnitTypeID, List<int>> entry in UserData.Instance.clanCastleUnitsData)
            {
                // Each list holds one entry per unit, so two types with 3 and 2 entries show a
                // count of 5.
                count += entry.Value.Count;
            }

            Utility.SetValueText(unitsCountText, LanguageController.Instance.GetStringFormat("x.value", count));
            flagObject.SetActive(true);
            flag.Set(UserData.Instance.myClanInfo.symbol);
        }
    }

    public void PressButton()
    {
        WarUnitSpawner.Instance.isSpawningClanCastleUnits = true;
        parent.UpdatePanel();

        if (parent.lastSelectedBattleElement != null)
            parent.lastSelectedBattleElement.IsSelected = false;
        // Pressing the element that is already selected clears the spawner flag set above, though
        // the element still ends up marked selected.
        if(parent.lastSelectedBattleElement == this)
            WarUnitSpawner.Instance.isSpawningClanCastleUnits = false;

        IsSelected = true;
        parent.lastSelectedBattleElement = this;

        if (!spawnListenerAdded)
        {
            WarUnitSpawner.Instance.unitSpawnedEvent += onClanCastleUnitsSpawned;
            spawnListenerAdded = true;
        }
    }

    /// <summary>
    /// Fires on the first clan castle spawn after selection: it shows the count as 0, greys out the
    /// element and unsubscribes so it does not run again.
    /// </summary>
    private void onClanCastleUnitsSpawned(Warrior warrior, Vector2 spawnPosition)
    {
        if (spawnListenerAdded && WarUnitSpawner.Instance.spawnDonatedUnits)
        {
            IsSelected = false;
            Utility.SetValueText(unitsCountText, LanguageController.Instance.GetStringFormat("x.value", 0));

            background.material = grayscaleMaterial;
            starImage.material = grayscaleMaterial;
            WarUnitSpawner.Instance.unitSpawnedEvent -= onClanCastleUnitsSpawned;
            spawnListenerAdded = false;
        }

    }
}
