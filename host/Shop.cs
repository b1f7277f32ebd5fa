// The shop part of the village (and of the battle and editor scenes, which carry the shop too): the
// shop's category screen with its card prefabs (shield, building, treasure), the popups a purchase
// asks through, and the achievements window with its row prefab. Art is blank placeholders.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void ShopWindows(WindowsManager windows, string scene)
		{
			ShopCategoryScreen categories = Own<ShopCategoryScreen>(windows.Shop, "_categoryScreen");
			Set(categories, "_sheild", ShopCard(typeof(ShopItemSheild), "ShieldCard"));
			Set(categories, "_build", ShopCard(typeof(ShopItemLocationObject), "BuildCard"));
			Set(categories, "_consume", ShopCard(typeof(ShopItemTreasures), "TreasureCard"));
			// One button a category on the shop's first page, each set up before its Awake.
			System.Collections.Generic.List<ShopCategoryButton> buttons = new System.Collections.Generic.List<ShopCategoryButton>();
			foreach (LanguageKeys.EShopCategory category in System.Enum.GetValues(typeof(LanguageKeys.EShopCategory)))
			{
				ShopCategoryButton button = Add<ShopCategoryButton>(category.ToString(), windows.Shop.transform, false);
				Set(button, "_localKey", category);
				Set(button, "_shop", windows.Shop);
				button.gameObject.SetActive(true);
				buttons.Add(button);
			}
			Set(windows.Shop, "_categoryButtons", buttons);
			// The shop is closed until shown (its Awake has set it up).
			windows.Shop.gameObject.SetActive(false);

			// The achievements window, inactive until first shown (its Awake fills the row pool).
			AchievementsScreen achievements = Add<AchievementsScreen>("AchievementsScreen", windows.transform, false);
			AchievementElement row = Engine.CreatePrefab("AchievementElement", typeof(AchievementElement)).GetComponent<AchievementElement>();
			Own<NetworkButton>(row, "_claimReward");
			UnityEngine.UI.Image[] stars = new UnityEngine.UI.Image[3];
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i] = Engine.CreatePrefab("Star" + (i + 1), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
				stars[i].transform.SetParent(row.transform);
			}
			Set(row, "_stars", stars);
			Set(achievements, "_elementPrefab", row);
			Own<QuaravelButton>(achievements, "_quaravelDivide");
			Own<QuaravelButton>(achievements, "_goToQuaravel");
			windows.achievementsWindow = achievements;
		}

		// A shop card prefab: the card script with its two amount parts (time or count, price).
		static MPoolObject ShopCard(System.Type type, string name)
		{
			ShopItem card = (ShopItem)Engine.CreatePrefab(name, type).GetComponent(type);
			Own<CAmountComponent>(card, "_leftComponent");
			Own<CAmountComponent>(card, "_rigthComponent");
			// The face and the back (the info side), and the flip's turn: to the edge and back.
			foreach (string side in new[] { "_listOfFaceGO", "_listOfBackGO" })
			{
				GameObject go = Engine.CreatePrefab(side == "_listOfFaceGO" ? "Face" : "Back");
				go.transform.SetParent(card.transform);
				Set(card, side, new System.Collections.Generic.List<GameObject> { go });
			}
			Set(card, "_flipCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 90f), new Keyframe(1f, 0f)));
			return card;
		}
	}
}
