/*
 * Builds the single-player campaign map. Start walks 50 map entries and copies each map's total
 * gold and elixir from the maps data. It subtracts what the player already took and marks each
 * entry as coming soon, starred, open or locked. It then selects one entry through Click, which
 * moves the visible attack button and refreshes the loot labels. RecalculateStars totals earned
 * stars against three per element. ScrollMap switches background chunks on and off around the
 * scroll position.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class BattleMapElementsController : MonoBehaviour
{
	public static BattleMapElementsController Instance;

	[SerializeField]
	private int comingSoonFromLevel = 11;
	[SerializeField]
	private BattleMapElement[] elements;

	[SerializeField]
	private BattleMapElement lastSelected;

	[SerializeField]
	private Text starsCount;

	[SerializeField]
	private Text lootGoldText;

	[SerializeField]
	private Text lootOilText;

	[SerializeField]
	private GameObject[] elementsBg;

	[SerializeField]
	private ScrollRect scroll;

	private int count;
	private bool startedLoadingMap;

	private float part;

	private int lastPart = -1;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		// count is the last index of elementsBg, and part is the share of the scroll range covered
		// by one chunk; for example 5 backgrounds give count 4 and part 0.25.
		count = elementsBg.Length - 1;
		part = 1f / count;
		startedLoadingMap = false;

		JSONNode nodeData = UserData.Instance.singleplayerNode;
		JSONNode nodeMapsData = SingleplayerMapsData.Instance.mapsNode;
		int res = -1;

		// The loop bound is fixed at 50, so elements must hold at least 50 entries.
		for (int i = 0; i < 50; i++)
		{
			int lootGold = 0;
			int lootOil = 0;
			if (nodeMapsData[i] != null)
			{
				lootGold = elements[i].totalGold = nodeMapsData[i]["gold"].AsInt;
				lootOil = elements[i].totalOil = nodeMapsData[i]["elixir"].AsInt;
			}
			else
			{
				Log.Error("Map " + i + " Not Found");
			}

			if (i >= comingSoonFromLevel)
			{
				// If no unplayed level came earlier, the level just before the first coming-soon
				// one becomes the selected entry.
				if (res == -1)
				{
					res = i - 1;
				}
				elements[i].ComingSoon();
			}
			else if (nodeData[i] != null)
			{
				elements[i].AddStars(nodeData[i]["stars"].AsInt);
				// Shown loot is the map total minus what was already taken; for example 1000 gold
				// with 300 taken leaves 700.
				lootGold -= nodeData[i]["gold"].AsInt;
				lootOil -= nodeData[i]["elixir"].AsInt;
				elements[i].lastProgress = nodeData[i]["rating"].AsInt;
			}
			else
			{
				if (res == -1)
				{
					// The first unplayed level becomes the selection. It stays open when the
					// previous level has at least one star, and level 0 is never locked here.
					res = i;
					if (i > 0 && nodeData[i - 1]["stars"].AsInt <= 0)
					{
						elements[i].Locked();
					}
				}
				else
				{
					// Every unplayed level after the first one is locked.
					elements[i].Locked();
				}
			}
			elements[i].loadingLevelIndex = i;
			elements[i].mapNameText.text = LanguageController.Instance.GetString("singlegame.name." + (i + 1));
			elements[i].lootGold = lootGold;
			elements[i].lootOil = lootOil;
		}

		// Click sets lastSelected, and ChangeLoot reads lastSelected to fill the loot labels.
		Click(elements[res]);
		RecalculateStars();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.U))
		{
			foreach (var item in elements)
			{
				item.Unlocked();
			}
		}
	}

	public void Click(BattleMapElement element)
	{
		if (lastSelected != null)
		{
			lastSelected.HideButton();
		}
		element.ShowButton();

		lastSelected = element;

		ChangeLoot();
	}

	public void AttackClick(BattleMapElement element)
	{
		// The flag blocks a second load while one is starting; it is cleared when parsing fails so
		// the player can try again.
		if (!startedLoadingMap)
		{
			startedLoadingMap = true;

			if (UserData.Instance.UserIsInClan)
			{
				ClientServerManager.Instance.GetDonatedUnits(delegate(Dictionary<EUnitTypeID, List<int>> res)
				{
				});
			}
			if (SingleplayerMapsData.Instance.LoadAndParseMapData(element))
			{
				WarController.Instance.warIsSingleplayer = true;
				WindowsManager.findInstance.CloseBattleWindow();
				LoadingCanvas.Instance.StartLoadingScene("WarScene", false, true);
			}
			else
			{
				startedLoadingMap = false;
			}
		}
	}

	private void ChangeLoot()
	{
		lootGoldText.text = LanguageController.GetArabicIndicNumeralsIsRTL(lastSelected.lootGold.ToString());
		lootOilText.text = LanguageController.GetArabicIndicNumeralsIsRTL(lastSelected.lootOil.ToString());
	}

	public void RecalculateStars()
	{
		int count = 0;
		int countActive = 0;
		for (int i = 0; i < elements.Length; i++)
		{
			// Each element counts as three possible stars.
			count += 3;
			countActive += elements[i].activeStars;
		}
		starsCount.text = LanguageController.Instance.GetStringFormat("valueslashvalue", countActive, count);
	}

	public void ScrollMap()
	{
		// A normalized position of 1 (the top) maps to chunk 0. With count 4 and part 0.25, a
		// position of 0.3 gives 0.3/0.25 = 1.2, which truncates to 1, so the chunk is 4 - 1 = 3.
		int position = count - (int)(scroll.verticalNormalizedPosition / part);
		// Background chunks are toggled only when the chunk index changes.
		if (lastPart == position)
		{
			return;
		}
		lastPart = position;
		if (position >= 0 && position < count + 1)
		{
			// The current chunk, the chunks two below and one above it are switched on, and the
			// chunks three below and two above it are switched off.
			elementsBg[position].SetActive(true);
			if (position > 1)
			{
				elementsBg[position - 2].SetActive(true);
				if (position > 2)
				{
					elementsBg[position - 3].SetActive(false);
				}
			}
			if (position < count)
			{
				elementsBg[position + 1].SetActive(true);
				if (position < count - 1)
				{
					elementsBg[position + 2].SetActive(false);
				}
			}
		}
	}
}
