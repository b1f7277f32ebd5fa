using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Barracks training window: one train button per unit type and one tile per stack of units queued
/// in the shown barracks. A button is enabled when the barracks' level allows its unit and the unit
/// fits the barracks' free space. Skipping the training for gems empties the queue tiles.
/// </summary>
public class TrainUnitsUI : Window
{
	public static TrainUnitsUI Instance;

	[SerializeField] protected GameObject _itemPrefab;
	[SerializeField] protected Transform _itemsParent;
	[SerializeField] protected Transform _inProgressParent;
	[SerializeField] protected Text _speedUpPrice;
	[SerializeField] protected NetworkButton _skipNetworkButton;

	private readonly List<TrainUnitsItem> _buttons = new List<TrainUnitsItem>();
	private readonly List<TrainUnitsItem> _inProgress = new List<TrainUnitsItem>();
	private int _speedPrice;

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
	}

	public override bool IsPopup()
	{
		return true;
	}

	// The queue changes as units start, finish, are cancelled or skipped; the window follows it
	// while it is shown.
	private void OnEnable()
	{
		WarriorSpawner.onStartCreatingUnit += Refresh;
		WarriorSpawner.onUnitFinishedOrCancelled += Refresh;
		WarriorSpawner.onSkipCreateUnitsComplete += Refresh;
	}

	private void OnDisable()
	{
		WarriorSpawner.onStartCreatingUnit -= Refresh;
		WarriorSpawner.onUnitFinishedOrCancelled -= Refresh;
		WarriorSpawner.onSkipCreateUnitsComplete -= Refresh;
	}

	protected void Show()
	{
		gameObject.SetActive(true);
		CreateButtons();
		Refresh();
	}

	private void Refresh()
	{
		RefreshInProgress();
		Barracks barrack = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() as Barracks;
		if (barrack == null)
		{
			return;
		}
		for (int i = 0; i < _buttons.Count; i++)
		{
			_buttons[i].CheckAvailable(barrack.totalCapacity - barrack.capacity);
		}
	}

	/// <summary>
	/// The skip button: all units queued in the shown barracks finish at once for gems.
	/// </summary>
	public void OnSkipClick()
	{
		Building barrack = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding();
		if (barrack != null)
		{
			UnitsSpawner.Instance.SkipAllUnit(barrack.id, _speedPrice, _skipNetworkButton);
		}
	}

	/// <summary>
	/// Units the tutorial counts: those already in the village plus those queued in any barracks.
	/// </summary>
	public int GetUnitsCountForTutorial()
	{
		int count = 0;
		if (SingletonMonoBehaviour<ElementRegistrator>.Instance != null)
		{
			count += SingletonMonoBehaviour<ElementRegistrator>.Instance.GetUnitsCount();
		}
		if (UnitsSpawner.Instance != null && UnitsSpawner.Instance.warriorQueue != null)
		{
			foreach (Dictionary<EUnitTypeID, List<WarriorSpawner.SpawnWarriorInfo>> barrackQueue in UnitsSpawner.Instance.warriorQueue.Values)
			{
				foreach (List<WarriorSpawner.SpawnWarriorInfo> units in barrackQueue.Values)
				{
					count += units.Count;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// After all training was finished at once: the queue tiles go and the buttons are refreshed.
	/// </summary>
	public void SkipAllProgress()
	{
		ClearInProgress();
		for (int i = 0; i < _buttons.Count; i++)
		{
			if (_buttons[i] != null)
			{
				_buttons[i].RefreshData();
			}
		}
	}

	private void CreateButtons()
	{
		if (_buttons.Count > 0 || _itemPrefab == null)
		{
			return;
		}
		List<UnitsStaticData> units = SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData;
		for (int i = 0; i < units.Count; i++)
		{
			TrainUnitsItem item = CreateItem(_itemsParent);
			if (item != null)
			{
				item.InitData(units[i]);
				item.SetHoldDoneCallback(action => Refresh());
				_buttons.Add(item);
			}
		}
	}

	private void RefreshInProgress()
	{
		ClearInProgress();
		_speedPrice = 0;

		Building barrack = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding();
		if (barrack == null || UnitsSpawner.Instance == null || UnitsSpawner.Instance.warriorQueue == null)
		{
			return;
		}
		Dictionary<EUnitTypeID, List<WarriorSpawner.SpawnWarriorInfo>> queue;
		if (!UnitsSpawner.Instance.warriorQueue.TryGetValue(barrack.id, out queue))
		{
			return;
		}
		double seconds = 0;
		foreach (KeyValuePair<EUnitTypeID, List<WarriorSpawner.SpawnWarriorInfo>> pair in queue)
		{
			if (pair.Value.Count == 0)
			{
				continue;
			}
			UnitsStaticData data = pair.Value[0].data;
			TrainUnitsItem item = data != null ? CreateItem(_inProgressParent) : null;
			if (item != null)
			{
				item.InitData(data, pair.Value.Count);
				item.SetHoldDoneCallback(action => Refresh());
				_inProgress.Add(item);
				seconds += pair.Value.Count * data.creationTime;
			}
		}
		_speedPrice = Helper.TimeIntoGems((float)seconds);
		Utility.SetValueText(_speedUpPrice, _speedPrice.ToString());
	}

	private void ClearInProgress()
	{
		for (int i = 0; i < _inProgress.Count; i++)
		{
			if (_inProgress[i] != null)
			{
				Destroy(_inProgress[i].gameObject);
			}
		}
		_inProgress.Clear();
	}

	private TrainUnitsItem CreateItem(Transform parent)
	{
		if (_itemPrefab == null)
		{
			return null;
		}
		GameObject go = Instantiate(_itemPrefab) as GameObject;
		go.transform.SetParent(parent);
		go.transform.localScale = Vector3.one;
		return go.GetComponent<TrainUnitsItem>();
	}
}
