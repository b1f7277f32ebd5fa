using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Barracks training window: one train button per unit type and one tile per stack of units queued
/// in the shown barracks. Skipping the training empties the queue tiles.
/// </summary>
public class TrainUnitsUI : Window
{
	public static TrainUnitsUI Instance;

	[SerializeField] protected GameObject _itemPrefab;
	[SerializeField] protected Transform _itemsParent;
	[SerializeField] protected Transform _inProgressParent;

	private readonly List<TrainUnitsItem> _buttons = new List<TrainUnitsItem>();
	private readonly List<TrainUnitsItem> _inProgress = new List<TrainUnitsItem>();

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
	}

	public override bool IsPopup()
	{
		return true;
	}

	protected void Show()
	{
		gameObject.SetActive(true);
		CreateButtons();
		RefreshInProgress();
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
				_buttons.Add(item);
			}
		}
	}

	private void RefreshInProgress()
	{
		ClearInProgress();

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
				_inProgress.Add(item);
			}
		}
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
