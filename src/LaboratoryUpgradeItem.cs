/*
 * One row in the research list for either a unit or a spell: it shows icon, level and elixir
 * price, and becomes clickable only when requirements are met. Otherwise it turns grey with a
 * reason text. InitData decides the kind from the runtime type of its data and sets _isUnit, which
 * every other method branches on. CheckAvailable reloads level data, then tests the building
 * levels, any active research and the maximum level. OnClick opens the unit info window for
 * enabled rows.
 */
using UnityEngine;
using System;

using UnityEngine.UI;


public class LaboratoryUpgradeItem : MonoBehaviour
{
	[SerializeField]
	private Image							_image;
	[SerializeField]
	private Text							_levelText;
	[SerializeField]
	private Text							_priceText;
	[SerializeField]
	private Text							_infoText;
	
	[SerializeField]
	private GameObject						_levelGO;
	[SerializeField]
	private GameObject						_priceGO;
	[SerializeField]
	private GameObject						_infoGO;
	
	[SerializeField]
	private Material								_grayscaleMaterial;

	// ==============================================

	private bool							_isUnit;

	/// <summary>
	/// Set by Enable and Disable, and checked by OnClick.
	/// </summary>
	private bool							_isEnabled;

	/// <summary>
	/// Holds the current level after InitData or RefreshData. CheckAvailable then overwrites it
	/// with the manager's next level, which the max-level test and OnClick use.
	/// </summary>
	private int								_nextLevel;
	
	// ==============================================
	// Units
	private EUnitTypeID						_unitTypeId;
	
	private UnitsStaticData					_unitData; 
	private UnitLevelStaticData				_unitLevelData;
	
	// ==============================================
	// Spells
	private SpellTypeID						_spellTypeId;
	
	private SpellsStaticData				_spellData; 
	private SpellUpgradesStaticData			_spellLevelData;

	// ==============================================

	private Action<int>						_upgradeStartedCallback;
	
	// ==============================================


	public void InitData<T>(T data)
	{
		// Anything that is not UnitsStaticData goes down the spell branch; `as` yields null there
		// if the data is neither type.
		_isUnit = data is UnitsStaticData;
		if (_isUnit)
		{
			_unitData 	= data as UnitsStaticData;
			_unitTypeId = (EUnitTypeID)_unitData.id;
			
			_nextLevel = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentUnitLevel(_unitTypeId);
			_unitLevelData = _unitData.GetLevelsData(_nextLevel);
			
			_image.sprite = ScriptableSingleton<UnitsSettings>.Instance.GetSmallIcon(_unitTypeId, UserData.isNinjaFaction);
		}
		else
		{
			_spellData 		= data as SpellsStaticData;
			_spellTypeId 	= (SpellTypeID)_spellData.id;
			
			_nextLevel = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentSpellLevel(_spellTypeId);
			_spellLevelData = _spellData.GetLevelsData(_nextLevel);
			
			_image.sprite = (Sprite)Resources.Load("Spells/SmallIcons/" + _spellTypeId.ToString(), typeof(Sprite));
		}


		Utility.SetValueText(_levelText, _nextLevel);

		Utility.SetValueText(_priceText, GetUpgradePrice());

		CheckAvailable();
	}

	/// <summary>
	/// Units price the level above: a unit at level 2 reads researchElixirCost from level 3's data.
	/// Spells read condition_research_elixir at the current level.
	/// </summary>
	private int GetUpgradePrice()
	{
		if (_isUnit)
		{
			return _unitData.GetLevelsData(_nextLevel + 1).researchElixirCost;
		}
		else
		{
			return _spellData.GetLevelsData(_nextLevel).condition_research_elixir;
		}
	}

	private void RefreshData()
	{
		if (_isUnit)
		{
			_nextLevel = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentUnitLevel(_unitTypeId);
			_unitLevelData = _unitData.GetLevelsData(_nextLevel);
		}
		else
		{
			_nextLevel = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentSpellLevel(_spellTypeId);
			_spellLevelData = _spellData.GetLevelsData(_nextLevel);
		}
		
		Utility.SetValueText(_levelText, _nextLevel);
		
		Utility.SetValueText(_priceText, GetUpgradePrice());
	}


	public void CheckAvailable()
	{
		RefreshData();

			// Runs after RefreshData has displayed the current level, so the label shows the
			// current level while _nextLevel holds the next one.
			_nextLevel = _isUnit ? SingletonMonoBehaviour<ResearcesManager>.Instance.GetNextUnitLevel(_unitTypeId) : SingletonMonoBehaviour<ResearcesManager>.Instance.GetNextSpellLevel(_spellTypeId);

		Laboratory currentBuilding = WindowsManager.findInstance.lastShownBuilding as Laboratory;
		// Returns before any enable or disable when the last shown building is not a Laboratory,
		// leaving the row's state unchanged.
		if (currentBuilding == null) return;

		int maxLevel = _isUnit ? SingletonMonoBehaviour<StaticData>.Instance.GetUnitStaticData(_unitTypeId).GetLevelsCount() : SingletonMonoBehaviour<StaticData>.Instance.GetSpellDataForId((int)_spellTypeId).GetLevelsCount();

		// For example, with maxLevel 5 and a next level of 6 the row is disabled. Because neither
		// building branch below fires, the info text keeps whatever it showed before; the same
		// happens when only an active research blocks the row.
		if (HasLaboratoryNeededLevel() 
		    && HasProductionBuildingNeededLevel()
		    && NoResearchActive() 
		    && _nextLevel <= maxLevel)
		{
			Enable();
		}
		else
		{
			Disable();

			string masg;
			// The production building is checked first, so its message takes precedence over the
			// laboratory one.
			if (!HasProductionBuildingNeededLevel())
			{
				if (_isUnit)
				{
					masg = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("TroopsUpgrade.NeedBarracks", new object[] { _unitData.neededBarrackLevel.ToString() } );
				}
				else
				{
					masg = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("TroopsUpgrade.NeedSpellFactory", new object[] { _spellData.condition_spell_factory_level.ToString() } );
				}

				ShowMessage(masg);
			}
			else if (!HasLaboratoryNeededLevel())
			{
				if (_isUnit)
				{
					// The required laboratory level comes from the level data loaded in
					// RefreshData.
					masg =  LanguageController.ArabicStringFormat(SingletonMonoBehaviour<LanguageController>.Instance.GetString("TroopsUpgrade.NeedLaboratory"), new object[] { _unitLevelData.research_condition_lab_level.ToString() } );
				}
				else
				{
					masg =  LanguageController.ArabicStringFormat(SingletonMonoBehaviour<LanguageController>.Instance.GetString("TroopsUpgrade.NeedLaboratory"), new object[] { _spellLevelData.condition_research_lab_level.ToString() } );
				}

				ShowMessage(masg);
			}
		}
	}


	/// <summary>
	/// A research of either kind blocks every row, units and spells alike.
	/// </summary>
	private bool NoResearchActive()
	{
		return (SingletonMonoBehaviour<ResearcesManager>.Instance.currentUnitResearch == null && SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch == null);
	}

	private bool HasProductionBuildingNeededLevel()
	{
		if (_isUnit)
		{
			// The requirement is compared with the highest barracks level the player owns.
			int barracksLevel = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetBarracksMaxLevel();
			return (_unitData.neededBarrackLevel <= barracksLevel);
		}
		else
		{
			int spellFactoryLevel = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetSpellFactoryMaxLevel();
			return (_spellData.condition_spell_factory_level <= spellFactoryLevel);
		}
	}

	private bool HasLaboratoryNeededLevel()
	{
		int labLevel = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetLaboratoryMaxLevel();
		if (_isUnit)
		{
			return (_unitLevelData.research_condition_lab_level <= labLevel);
		}
		else
		{
			return (_spellLevelData.condition_research_lab_level <= labLevel);
		}
	}

	/// <summary>
	/// Enable hides the reason text and shows the price. Disable only hides the price, so the
	/// reason text changes only through ShowMessage.
	/// </summary>
	private void Enable()
	{
		_isEnabled = true;

		_image.material = null;
		
		_infoGO.SetActive(false);
		_priceGO.SetActive(true);
	}

	private void Disable()
	{
		_isEnabled = false;

		_image.material = _grayscaleMaterial;
	
		_priceGO.SetActive(false);
	}


	private void ShowMessage(string text)
	{
		_infoGO.SetActive(true);
		Utility.SetValueText(_infoText, text);
	}


	public void SetUpgradeStartedCallback(Action<int> callback)
	{
		_upgradeStartedCallback = callback;
	}


	/// <summary>
	/// Closes the list, then opens the info window with _nextLevel and the next level read again
	/// from the manager.
	/// </summary>
	public void OnClick()
	{
		if (_isUnit)
		{
			if (!_isEnabled) return;
			
			WindowsManager.findInstance.CloseUpgradeUnitsPanel();
			WindowsManager.findInstance.ShowUnitInfoWindow(_unitTypeId, _nextLevel, UnitInfoUI.InfoWindowType.UnitUpgrade, SingletonMonoBehaviour<ResearcesManager>.Instance.GetNextUnitLevel(_unitTypeId));
		}
		else
		{
			if (!_isEnabled) return;

			WindowsManager.findInstance.CloseUpgradeUnitsPanel();
			WindowsManager.findInstance.ShowUnitInfoWindow(_spellTypeId, _nextLevel, UnitInfoUI.InfoWindowType.SpellUpgrade, SingletonMonoBehaviour<ResearcesManager>.Instance.GetNextSpellLevel(_spellTypeId));
		}
	}
}
