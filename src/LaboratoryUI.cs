/*
 * Popup for the research building: it lists the upgradeable units and this faction's spells, and
 * shows the single research in progress with its countdown and the gem price to finish it now.
 * Show builds the rows once, refreshes them and the progress panel, then loads the building
 * picture asynchronously. While the window is enabled it listens to ResearcesManager start and
 * finish events, which switch between the info panel and the in-progress panel. Update recomputes
 * the remaining time and price every frame, and the speed-up click sends those values in an
 * instant-finish request, then refreshes on response.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine.UI;


public class LaboratoryUI : Window
{
	[SerializeField]
	private GameObject						_itemPrefab;
	[SerializeField]
	private Transform						_itemsParent;

	[SerializeField]
	private GameObject						_infoPanel;
	[SerializeField]
	private GameObject						_inProgressPanel;

	[SerializeField]
	protected Text		    				_titleText;

	[SerializeField]
	private Image							_image;
	[SerializeField]
	private Text							_nameText;
	[SerializeField]
	private Text							_timeText;

	[SerializeField]
	private Text							_speedUpPriceText;
	[SerializeField]
	private Button							_speedUpButton;
	[SerializeField]
	private NetworkButton					_speedUpNetworkButton;
	[SerializeField]
	private Image							_speedUpImage;
	
	[SerializeField]
	private Material								_grayscaleMaterial;


	[SerializeField]
	private Image							_labImage;

	/// <summary>
	/// Set by CreateItems so rows are instantiated only on the first Show.
	/// </summary>
	private bool							_itemsCreated;
	private List<LaboratoryUpgradeItem>		_items;
	
	/// <summary>
	/// Rewritten every frame by Update and read by OnSpeedUpButtonClick, so a click uses the last
	/// frame's figures.
	/// </summary>
	protected int							_speedUpPrice;
	protected double						_speedUpTime;

	/// <summary>
	/// Kept so OnDisable can free the icon the card loaded.
	/// </summary>
	private CCategoryShopList				labImageCard;

	protected void Show()
	{
		CreateItems();
		RefreshWindow();

		// Hidden until the texture arrives. The callback then wraps the whole texture in a sprite
		// with a centred pivot.
		_labImage.gameObject.SetActive(false);

		labImageCard = ScriptableSingleton<ShopCategorySettings>.Instance.GetCard(SceneBuilder.BuildingTypeID.Laboratory);
		labImageCard.LoadIcon(UserData.isNinjaFaction, (Texture2D obj) =>
			{
				_labImage.gameObject.SetActive(true);
				_labImage.sprite = Sprite.Create(obj, new Rect(0.0f, 0.0f, obj.width, obj.height), new Vector2(0.5f, 0.5f));
			});
	}

	public override bool IsPopup ()
	{
		return true;
	}

	void OnEnable()
	{
		// Paired with the removals in OnDisable so reopening the window does not register the
		// handlers twice.
		SingletonMonoBehaviour<ResearcesManager>.Instance.startUnitResearch 	+= OnStartUnitResearch;
		SingletonMonoBehaviour<ResearcesManager>.Instance.finishUnitResearch 	+= OnFinishUnitResearch;
		SingletonMonoBehaviour<ResearcesManager>.Instance.startSpellResearch 	+= OnStartSpellResearch;
		SingletonMonoBehaviour<ResearcesManager>.Instance.finishSpellResearch 	+= OnFinishSpellResearch;
	}	

	void OnDisable()
	{
		if (labImageCard != null) {
			labImageCard.FreeResource();
		}

		SingletonMonoBehaviour<ResearcesManager>.Instance.startUnitResearch 	-= OnStartUnitResearch;
		SingletonMonoBehaviour<ResearcesManager>.Instance.finishUnitResearch 	-= OnFinishUnitResearch;
		SingletonMonoBehaviour<ResearcesManager>.Instance.startSpellResearch 	-= OnStartSpellResearch;
		SingletonMonoBehaviour<ResearcesManager>.Instance.finishSpellResearch 	-= OnFinishSpellResearch;
	}


	private void CreateItems()
	{
		if (!_itemsCreated)
		{
			_items = new List<LaboratoryUpgradeItem>();

			int c = 0;
			for (c = 0; c < SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData.Count; c++)
			{
				CreateItem<UnitsStaticData>(SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[c]);
			}

			// Faction code 2 for ninja, 1 otherwise. Only spells are filtered by it; every unit
			// gets a row.
			int faction = UserData.isNinjaFaction ? 2 : 1;
			for (c = 0; c < SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData.Count; c++)
			{
				if (SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData[c].faction == faction)
				{
					CreateItem<SpellsStaticData>(SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData[c]);
				}
			}
			
			_itemsCreated = true;
		}
	}
	
	/// <summary>
	/// Instantiates the row prefab and, when it has a LaboratoryUpgradeItem, fills it, parents it,
	/// hooks the start callback and tracks it. Otherwise it only logs an error, and the instance
	/// stays in the scene unparented.
	/// </summary>
	private void CreateItem<T>(T data)
	{
		GameObject instance = (GameObject)Instantiate(_itemPrefab);
		LaboratoryUpgradeItem upgradeItem = instance.GetComponent<LaboratoryUpgradeItem>();
		if (upgradeItem != null)
		{
			upgradeItem.InitData<T>(data);

			upgradeItem.transform.SetParent(_itemsParent);
			// SetParent keeps the world transform by default, which can change the local scale, so
			// it is reset to one.
			upgradeItem.transform.localScale = Vector3.one;
			upgradeItem.SetUpgradeStartedCallback(OnUpgradeStarted);

			_items.Add(upgradeItem);
		}
		else
		{
			Debug.LogError("Laboratory item dosn`t have \"LaboratoryUpgradeItem\" component");
		}
	}

	private void Update()
	{
		bool show = false;

		// Both blocks write the same fields, so if both researches exist the spell block, running
		// second, wins. For example, a timestamp of 1000 against a server time of 940 gives 60
		// seconds and a price of TimeIntoGems(60).
		if (SingletonMonoBehaviour<ResearcesManager>.Instance.currentUnitResearch != null)
		{
			Utility.SetValueText(_timeText, Helper.CovertTimeFromSecond(SingletonMonoBehaviour<ResearcesManager>.Instance.currentUnitResearch.productionTimeStamp - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp));

			_speedUpTime = SingletonMonoBehaviour<ResearcesManager>.Instance.currentUnitResearch.productionTimeStamp - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
			_speedUpPrice = Helper.TimeIntoGems((float)_speedUpTime);

			Utility.SetValueText(_speedUpPriceText, _speedUpPrice.ToString());

			show = true;
		}

		if (SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch != null)
		{
			Utility.SetValueText(_timeText, Helper.CovertTimeFromSecond(SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch.productionTimeStamp - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp));

			_speedUpTime = SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch.productionTimeStamp - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
			_speedUpPrice = Helper.TimeIntoGems((float)_speedUpTime);
			
			Utility.SetValueText(_speedUpPriceText, _speedUpPrice.ToString());

			show = true;
		}

		// The speed-up button is visible only while some research is running.
		_speedUpButton.gameObject.SetActive(show);
	}
	
	private void RefreshItems()
	{
		// Returns quietly when Show has not built the rows yet.
		if (_items == null) return;

		for (int i=0; i<_items.Count; ++i)
		{
			_items[i].CheckAvailable();
		}
	}

	/// <summary>
	/// Replays the start handlers for any running research so the in-progress panel matches the
	/// current state. With no research the panels stay as they were.
	/// </summary>
	private void RefreshResearch()
	{
		if (SingletonMonoBehaviour<ResearcesManager>.Instance.currentUnitResearch != null)
		{
			OnStartUnitResearch(SingletonMonoBehaviour<ResearcesManager>.Instance.currentUnitResearch.type);
		}

		if (SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch != null)
		{
			OnStartSpellResearch(SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch.type);
		}
	}


	/// <summary>
	/// The int argument is ignored; any started upgrade triggers a full refresh.
	/// </summary>
	private void OnUpgradeStarted(int t)
	{
		RefreshWindow();
	}
	
	private void OnStartUnitResearch(EUnitTypeID type)
	{
		_image.sprite = ScriptableSingleton<UnitsSettings>.Instance.GetSmallIcon(type, UserData.isNinjaFaction);

		StringBuilder sb = new StringBuilder();
		UnitsStaticData currentRearch = SingletonMonoBehaviour<StaticData>.Instance.GetUnitStaticData(type);
		// In right-to-left languages the level comes first and the name last. Non-ninja factions
		// use the ".pirate" variant of the name key.
		if(!LanguageController.IsRTL)
		{
			sb.Append(SingletonMonoBehaviour<LanguageController>.Instance.GetString("units.name." + currentRearch.id.ToString() + (UserData.isNinjaFaction ? string.Empty : ".pirate")));
			sb.Append(" (" + SingletonMonoBehaviour<LanguageController>.Instance.GetString("building.level") + " ");
			sb.Append(SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentUnitLevel(type));
			sb.Append(")");
		}
		else
		{
			sb.Append("(" + SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentUnitLevel(type) + " ");
			sb.Append(SingletonMonoBehaviour<LanguageController>.Instance.GetString("building.level") + ") ");
			sb.Append(SingletonMonoBehaviour<LanguageController>.Instance.GetString("units.name." + currentRearch.id.ToString() + (UserData.isNinjaFaction ? string.Empty : ".pirate")));
		}
		Utility.SetValueText(_nameText, sb.ToString());

		_infoPanel.SetActive(false);
		_inProgressPanel.SetActive(true);
	}
	
	private void OnFinishUnitResearch(EUnitTypeID type, int level)
	{
		List<Building> buildings = null;
		// TryGetValue leaves buildings null when no laboratory is registered. Otherwise the first
		// one's research animation is stopped.
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Laboratory, out buildings);
		if (buildings != null)
		{
			(buildings[0] as Laboratory).ShowResearchAnimation(false);
		}

		_infoPanel.SetActive(true);
		_inProgressPanel.SetActive(false);
		
		// Only unit completion refreshes the rows here; spell completion just swaps the panels.
		RefreshItems();
	}
	

	private void OnStartSpellResearch(SpellTypeID type)
	{
		// Spell icons are loaded from Resources by the enum's name.
		_image.sprite = (Sprite)Resources.Load("Spells/SmallIcons/" + type.ToString(), typeof(Sprite));

		StringBuilder sb = new StringBuilder();

		SpellsStaticData currentRearch = SingletonMonoBehaviour<StaticData>.Instance.GetSpellDataForId((int)type);
		sb.Append(currentRearch.name);
		
		sb.Append(" (" + SingletonMonoBehaviour<LanguageController>.Instance.GetString("building.level") + " ");
		sb.Append(SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentSpellLevel(type));
		sb.Append(")");
		Utility.SetValueText(_nameText, sb.ToString());

		_infoPanel.SetActive(false);
		_inProgressPanel.SetActive(true);
	}
	
	private void OnFinishSpellResearch(SpellTypeID type, int level)
	{
		List<Building> buildings = null;
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Laboratory, out buildings);
		if (buildings != null)
		{
			(buildings[0] as Laboratory).ShowResearchAnimation(false);
		}

		_infoPanel.SetActive(true);
		_inProgressPanel.SetActive(false);
	}

	public void OnSpeedUpButtonClick()
	{
		if (SingletonMonoBehaviour<ResearcesManager>.Instance.currentUnitResearch != null)
		{
			// Logs an analytics event with the product name and the remaining seconds as an int
			// before the request is sent.
			TransactionDDNAEvent.RegisterProductRecieved("spped up", SingletonMonoBehaviour<ResearcesManager>.Instance.currentUnitResearch.GetProductName(), Convert.ToInt32(_speedUpTime));
			SingletonMonoBehaviour<ClientServerManager>.Instance.UnitUpgradeFinishinstant(_speedUpNetworkButton, _speedUpPrice, delegate(WWWResult result) 
			{
				// On response the research is completed locally, then rows and panels are rebuilt.
				SingletonMonoBehaviour<ResearcesManager>.Instance.DoFinishResearchUnit();
				RefreshWindow();
			});
		}

		if (SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch != null)
		{
			TransactionDDNAEvent.RegisterProductRecieved("spped up", SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch.GetProductName(), Convert.ToInt32(_speedUpTime));
			SingletonMonoBehaviour<ClientServerManager>.Instance.SpellUpgradeFinishinstant(_speedUpNetworkButton, _speedUpPrice, delegate(WWWResult result) 
			{
				SingletonMonoBehaviour<ResearcesManager>.Instance.DoFinishResearchSpell();
				RefreshWindow();
			});
		}
	}

	/// <summary>
	/// Rows first, then the research panels.
	/// </summary>
	private void RefreshWindow()
	{
		RefreshItems();
		RefreshResearch();
	}

	public void CloseWindow()
	{
		// Closes only when a WindowsManager instance exists.
		if (WindowsManager.findInstance != null)
		{
			WindowsManager.findInstance.CloseUpgradeUnitsPanel();
		}
	}

}
