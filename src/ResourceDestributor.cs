using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spreads the resources on hand over the buildings that show them: the headquarters is filled
/// first up to its capacity, and the rest is shared among the finished storages of that resource in
/// proportion to their capacities. In the village the amounts are the player's; in battle they are
/// the enemy's, so the storages also hold the loot. Each storage then redraws its fill level.
/// </summary>
public class ResourceDestributor : SingletonMonoBehaviour<ResourceDestributor>
{
	public void UpdateAllStorageData()
	{
		UpdateGoldStorageData();
		UpdateOilStorageData();
	}

	public void UpdateGoldStorageData()
	{
		Distribute(Storage.StorageType.gold, GetAmount(true));
	}

	public void UpdateOilStorageData()
	{
		Distribute(Storage.StorageType.blackOil, GetAmount(false));
	}

	private static int GetAmount(bool gold)
	{
		// Scene objects are looked up without the singleton accessors, which would create them.
		if (Application.loadedLevelName == "WarScene")
		{
			WarController war = (WarController)FindObjectOfType(typeof(WarController));
			if (war != null && war.warEnemyData != null)
			{
				return gold ? war.warEnemyData.gold : war.warEnemyData.elixir;
			}
			return 0;
		}
		UserData user = SingletonMonoBehaviour<UserData>.Instance;
		if (user == null)
		{
			return 0;
		}
		return gold ? user.CurrentGold : user.CurrentBlackOil;
	}

	private static void Distribute(Storage.StorageType type, int amount)
	{
		ElementRegistrator registrator = (ElementRegistrator)FindObjectOfType(typeof(ElementRegistrator));
		if (registrator == null || registrator.activeBuilds == null)
		{
			return;
		}

		amount = Mathf.Max(0, amount);
		List<Storage> storages = new List<Storage>();
		foreach (List<Building> buildings in registrator.activeBuilds.Values)
		{
			if (buildings == null)
			{
				continue;
			}
			for (int i = 0; i < buildings.Count; i++)
			{
				Building building = buildings[i];
				if (building == null)
				{
					continue;
				}
				Headquarter hq = building as Headquarter;
				if (hq != null)
				{
					int capacity = type == Storage.StorageType.gold ? hq.totalGold : hq.totalOil;
					int stored = Mathf.Min(amount, Mathf.Max(0, capacity));
					if (type == Storage.StorageType.gold)
					{
						hq.currentGold = stored;
					}
					else
					{
						hq.currentOil = stored;
					}
					amount -= stored;
					continue;
				}
				Storage storage = building as Storage;
				if (storage != null && storage.storageType == type && !storage.isBeingBuild)
				{
					storages.Add(storage);
				}
			}
		}

		int totalCapacity = 0;
		for (int i = 0; i < storages.Count; i++)
		{
			totalCapacity += Mathf.Max(0, storages[i].capacity);
		}

		int left = amount;
		for (int i = 0; i < storages.Count; i++)
		{
			Storage storage = storages[i];
			int capacity = Mathf.Max(0, storage.capacity);
			int share = 0;
			if (totalCapacity > 0)
			{
				// The last storage takes the rounding remainder, within its capacity.
				share = i == storages.Count - 1 ? left : Mathf.RoundToInt((float)amount * capacity / totalCapacity);
				share = Mathf.Clamp(share, 0, Mathf.Min(capacity, left));
			}
			storage.storedResource = share;
			left -= share;
			if (capacity > 0 && storage.buildingVisuals != null && storage.buildingVisuals.currentLevelTexture is StorageLevelTextureInterface)
			{
				storage.UpdateStoredResourcesTextures();
			}
		}
	}
}
