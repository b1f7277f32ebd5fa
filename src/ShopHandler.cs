/*
 * Turns the shop cards of one category into the list that is shown. GetItems takes the category's
 * cards from the ShopCategorySettings asset and drops cards meant for the other faction. It fills
 * each remaining card from the static lists given to Init, or from the player's storage and the
 * store's products, and keeps only the cards that could be filled. Before Init every lookup runs
 * on empty lists, so only treasure cards can be listed. The cards are the settings asset's own
 * objects and are written in place, so each call overwrites the values left by the previous one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Fills the shop cards of ShopCategorySettings with live data (price, build time, how many are
/// built against how many are allowed, and the headquarters level needed) and picks the cards of
/// the player's faction.
/// Treasure cards: a paid card sells the store product TreasuresID[ItemID]; an unpaid card sells
/// ItemID percent of the storage capacity for gems, gold for an even PaidCategory and elixir for
/// an odd one, and is left out while that amount is zero.
/// </summary>
public static class ShopHandler
{
	/// <summary>
	/// Init replaces these tables wholesale and turns null arguments into empty lists, so the
	/// lookups below never see null.
	/// </summary>
	private static List<BuildingsStaticData> _buildings = new List<BuildingsStaticData>();
	private static List<StaticData.TrapStaticData> _traps = new List<StaticData.TrapStaticData>();
	private static List<DecorationStaticData> _decorations = new List<DecorationStaticData>();
	private static List<ShieldStaticData> _shields = new List<ShieldStaticData>();

	public static void Init(List<BuildingsStaticData> buildings, List<StaticData.TrapStaticData> traps, List<DecorationStaticData> decorations, List<ShieldStaticData> shields)
	{
		_buildings = buildings ?? new List<BuildingsStaticData>();
		_traps = traps ?? new List<StaticData.TrapStaticData>();
		_decorations = decorations ?? new List<DecorationStaticData>();
		_shields = shields ?? new List<ShieldStaticData>();
	}

	public static bool IsGold(ENotPaidCategory category)
	{
		return ((int)category) % 2 == 0;
	}

	public static List<CCategoryShopList> GetItems(LanguageKeys.EShopCategory category)
	{
		List<CCategoryShopList> result = new List<CCategoryShopList>();
		List<CCategoryShopList> cards = GetCards(category);
		if (cards == null)
		{
			return result;
		}

		// The faction and headquarters level are read once per call, so every card is judged
		// against the same values.
		bool isNinja = UserData.isNinjaFaction;
		int hqLevel = GetHQLevel();
		foreach (CCategoryShopList card in cards)
		{
			// A null card is skipped instead of failing the whole list.
			if (card == null || !IsForFaction(card.ForFaction, isNinja))
			{
				continue;
			}
			bool listed;
			if (category == LanguageKeys.EShopCategory.CategoryTreasures)
			{
				listed = FillTreasure(card);
			}
			else if (category == LanguageKeys.EShopCategory.CategoryShields)
			{
				listed = FillShield(card);
			}
			else
			{
				listed = FillBuild(card, hqLevel, isNinja);
			}
			if (listed)
			{
				result.Add(card);
			}
		}

		// OrderBy is a stable sort, so paid cards with equal PaidSortOrder keep their listed
		// order.
		if (category == LanguageKeys.EShopCategory.CategoryTreasures)
		{
			// Paid packs first, in their sort order; resource packs after them, as listed.
			result = result.Where(c => c.IsPaid).OrderBy(c => c.PaidSortOrder)
				.Concat(result.Where(c => !c.IsPaid)).ToList();
		}
		return result;
	}

	private static List<CCategoryShopList> GetCards(LanguageKeys.EShopCategory category)
	{
		// A missing asset or an unlisted category gives null, and GetItems then returns an empty
		// list.
		ShopCategorySettings settings = ScriptableSingleton<ShopCategorySettings>.Instance;
		if (settings == null)
		{
			return null;
		}
		switch (category)
		{
			case LanguageKeys.EShopCategory.CategoryTreasures:
				return settings.Treasures;
			case LanguageKeys.EShopCategory.CategoryResources:
				return settings.Resource;
			case LanguageKeys.EShopCategory.CategoryDecorations:
				return settings.Decor;
			case LanguageKeys.EShopCategory.CategoryArmy:
				return settings.Army;
			case LanguageKeys.EShopCategory.CategoryDefenses:
				return settings.Defence;
			case LanguageKeys.EShopCategory.CategoryShields:
				return settings.Sheilds;
		}
		return null;
	}

	private static bool IsForFaction(EFractionType cardFaction, bool isNinja)
	{
		// Any value other than Ninja or Pirat is shown to both factions.
		switch (cardFaction)
		{
			case EFractionType.Ninja:
				return isNinja;
			case EFractionType.Pirat:
				return !isNinja;
			default:
				return true;
		}
	}

	/// <summary>
	/// Gives 1 when there is no registrator, no headquarters entry, or an empty or null first
	/// entry. It never returns less than 1, so the level lookups stay in range.
	/// </summary>
	private static int GetHQLevel()
	{
		ElementRegistrator registrator = SingletonMonoBehaviour<ElementRegistrator>.Instance;
		List<Building> hqs;
		if (registrator != null && registrator.activeBuilds != null &&
			registrator.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Headquarter, out hqs) && hqs.Count > 0 && hqs[0] != null)
		{
			return Mathf.Max(1, hqs[0].level);
		}
		return 1;
	}

	private static bool FillBuild(CCategoryShopList card, int hqLevel, bool isNinja)
	{
		switch (card.BuildCategory)
		{
			case EBuildCategory.Traps:
			{
				// A card whose ItemID has no static entry is dropped rather than shown with stale
				// values.
				StaticData.TrapStaticData data = _traps.FirstOrDefault(t => t.id == card.ItemID);
				if (data == null)
				{
					return false;
				}
				int built = ElementRegistrator.GetBuildingsCount(card.Traps);
				card.CoastValue = data.GetCoastValue();
				card.ConditionTime = data.GetBuildingTime();
				SetCounts(card, built, hqLevel, data.GetHQRequairedPreLevel(), data.conditionsData.Count, data.GetBuildsCountPerLevel);
				return true;
			}
			case EBuildCategory.Decorations:
			{
				DecorationStaticData data = _decorations.FirstOrDefault(d => d.id == card.ItemID);
				if (data == null)
				{
					return false;
				}
				// This is a second faction check on top of the card's ForFaction, so a neutral
				// card for a faction-bound decoration is still filtered out.
				if ((data.faction == Building.Faction.ninja && !isNinja) || (data.faction == Building.Faction.pirate && isNinja))
				{
					return false;
				}
				int built = ElementRegistrator.GetBuildingsCount(card.Decorations);
				card.CoastValue = data.GetCoastValue();
				card.ConditionTime = data.GetBuildingTime();
				// Decorations have one fixed allowed count, and their ConditionsHQ skips the
				// per-level search of SetCounts.
				card.BuildsCount = new Vector2(built, data.count);
				card.ConditionsHQ = new Vector2(data.GetHQRequairedPreLevel(), hqLevel);
				return true;
			}
			default:
			{
				BuildingsStaticData data = _buildings.FirstOrDefault(b => b.id == card.ItemID);
				if (data == null)
				{
					return false;
				}
				int built = ElementRegistrator.GetBuildingsCount(card.Builds);
				card.CoastValue = data.GetCoastValue();
				card.ConditionTime = data.GetBuildingTime();
				SetCounts(card, built, hqLevel, data.GetHQRequairedPreLevel(), data.conditionsData.Count, data.GetBuildsCountPerLevel);
				return true;
			}
		}
	}

	/// <summary>
	/// BuildsCount is (built, allowed at this headquarters level). ConditionsHQ is (level needed
	/// for one more, current level): the first level that allows more than are built, or the
	/// current level when none does.
	/// </summary>
	private static void SetCounts(CCategoryShopList card, int built, int hqLevel, int firstLevel, int levelsCount, System.Func<int, int> countAtLevel)
	{
		// Clamping keeps the level passed to countAtLevel within 1 to levelsCount, so a
		// headquarters above the last listed level uses the last one. With no levels, the allowed
		// count is 0.
		int level = Mathf.Clamp(hqLevel, 1, Mathf.Max(1, levelsCount));
		int allowed = levelsCount > 0 ? countAtLevel(level) : 0;
		card.BuildsCount = new Vector2(built, allowed);

		int needed = Mathf.Max(firstLevel, hqLevel);
		// Example: hqLevel 3, firstLevel 1, counts 1,1,2,2,3 for levels 1 to 5 and built 2. Then
		// allowed is countAtLevel(3), which is 2, so the loop tries level 4 (2, not more than 2)
		// and then level 5 (3), and ConditionsHQ becomes (5, 3).
		if (built >= allowed)
		{
			needed = hqLevel;
			for (int l = hqLevel + 1; l <= levelsCount; l++)
			{
				if (countAtLevel(l) > built)
				{
					needed = Mathf.Max(l, firstLevel);
					break;
				}
			}
		}
		else if (firstLevel <= hqLevel)
		{
			needed = firstLevel;
		}
		card.ConditionsHQ = new Vector2(needed, hqLevel);
	}

	private static bool FillShield(CCategoryShopList card)
	{
		ShieldStaticData data = _shields.FirstOrDefault(s => s.id == card.ItemID);
		if (data == null)
		{
			return false;
		}
		card.CoastValue = new CCoast(0, 0, data.cost);
		// For shields, ConditionTime carries the shield's duration rather than a build time.
		card.ConditionTime = data.duration;
		return true;
	}

	private static bool FillTreasure(CCategoryShopList card)
	{
		if (card.IsPaid)
		{
			// A missing or out-of-range product list drops the card instead of throwing.
			if (card.TreasuresID == null || card.ItemID < 0 || card.ItemID >= card.TreasuresID.Count)
			{
				return false;
			}
			string productId = card.TreasuresID[card.ItemID];
			IAPManager iap = SingletonMonoBehaviour<IAPManager>.Instance;
			// With no store ready or no matching product, the card keeps the currencyPrice it
			// already had, which may come from an earlier call or be null; null becomes an empty
			// CoastPaid.
			if (iap != null && iap.Manager != null && iap.Products != null)
			{
				IAPProduct product = iap.Products.FirstOrDefault(p => p.productId == productId);
				if (product != null)
				{
					card.currencyPrice = product.price;
					card.currencyCode = product.currencyCode;
				}
			}
			CCoast paid = new CCoast();
			paid.Currency = ECurrency.Gems;
			paid.CoastPaid = card.currencyPrice ?? string.Empty;
			card.CoastValue = paid;
			return true;
		}

		UserData user = SingletonMonoBehaviour<UserData>.Instance;
		if (user == null)
		{
			return false;
		}
		bool gold = IsGold(card.PaidCategory);
		int capacity = gold ? user.TotalGold : user.TotalBlackOil;
		int current = gold ? user.CurrentGold : user.CurrentBlackOil;
		// Example: capacity 10000, current 7000 and ItemID 50 give min(5000, 3000) = 3000, so a
		// pack never exceeds the free space and full storage drops the card.
		int amount = Mathf.Min(Mathf.RoundToInt(capacity * card.ItemID / 100f), capacity - current);
		if (amount <= 0)
		{
			return false;
		}
		CCoast coast = new CCoast(0, 0, Helper.ResourceIntoGems(amount));
		// NeededResource and CoastPaid carry the resource amount, while the gem price comes from
		// Helper.ResourceIntoGems.
		coast.NeededResource = amount;
		coast.CoastPaid = amount.ToString();
		card.CoastValue = coast;
		return true;
	}
}
