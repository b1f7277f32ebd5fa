/*
 * A popup that shows one unit's name, level, description and stats at the player's current
 * research level. Most widgets have an _RTL twin. Awake flips the background and activates only
 * the set matching LanguageController.IsRTL, and the get properties choose the same set so
 * InitData writes into visible widgets. InitData finds the unit's static data by id and builds
 * localisation keys with a ".pirate" suffix for the non-ninja faction. It then fills three sliders
 * against fixed maxima and shows the matching unit image, hiding the one from the previous call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitInfoWindow_old : Window
{
	/// <summary>
	/// These maxima are passed with each stat to SliderObject.UpdateValue as the upper bound for
	/// damage, hit points and training cost.
	/// </summary>
	private const float MAX_DPS = 380f;

	private const float MAX_HP = 4500f;

	private const float MAX_COST = 50000f;

	public Image backgroundImage;

	public Text titleText;

	public Button exitButton;

	public Button exitButton_RTL;

	public Button backButton;

	public Button backButton_RTL;

	public Image unitImage;

	public Image unitImage_RTL;

	public Text descriptionText;

	public Text descriptionText_RTL;

	public GameObject resourcesScroll;

	public GameObject resourcesScroll_RTL;

	public SliderObject dpsSlider;

	public SliderObject dpsSlider_RTL;

	public SliderObject hpSlider;

	public SliderObject hpSlider_RTL;

	public SliderObject costSlider;

	public SliderObject costSlider_RTL;

	private UnitsStaticData info;

	public Sprite[] unitSpritesNinja;

	public Sprite[] unitSpritesPirates;

	public Image[] unitImagesNinja;

	public Image[] unitImagesPirates;

	public Image[] unitImagesNinja_RTL;

	public Image[] unitImagesPirates_RTL;
	
	private Image prevShownImage;

	public Image getUnitImage
	{
		get { return LanguageController.IsRTL ? unitImage_RTL : unitImage; }
	}
	public Text getDescriptionText
	{
		get { return LanguageController.IsRTL ? descriptionText_RTL : descriptionText; }
	}
	public SliderObject getDpsSlider
	{
		get { return LanguageController.IsRTL ? dpsSlider_RTL : dpsSlider; }
	}
	public SliderObject getHpSlider
	{
		get { return LanguageController.IsRTL ? hpSlider_RTL : hpSlider; }
	}
	public SliderObject getCostSlider
	{
		get { return LanguageController.IsRTL ? costSlider_RTL : costSlider; }
	}
	private Sprite[] getUnitSprites
	{
		get { return UserData.isNinjaFaction ? unitSpritesNinja : unitSpritesPirates; }
	}
	private Image[] getUnitImages
	{
		get { return UserData.isNinjaFaction ? (LanguageController.IsRTL ? unitImagesNinja_RTL : unitImagesNinja) : (LanguageController.IsRTL ? unitImagesPirates_RTL : unitImagesPirates); }
	}

	public override bool IsPopup()
	{
		return true;
	}

	private void Awake()
	{
		prevShownImage = null;
		if (LanguageController.IsRTL)
		{
			backgroundImage.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		exitButton.gameObject.SetActive(!LanguageController.IsRTL);
		backButton.gameObject.SetActive(!LanguageController.IsRTL);
		descriptionText.gameObject.SetActive(!LanguageController.IsRTL);
		resourcesScroll.SetActive(!LanguageController.IsRTL);
		exitButton_RTL.gameObject.SetActive(LanguageController.IsRTL);
		backButton_RTL.gameObject.SetActive(LanguageController.IsRTL);
		descriptionText_RTL.gameObject.SetActive(LanguageController.IsRTL);
		resourcesScroll_RTL.SetActive(LanguageController.IsRTL);
	}

	public void InitData(EUnitTypeID unitType)
	{
		// If no entry matches, info keeps its value from the previous call.
		for (int i = 0; i < StaticData.Instance.unitsStaticData.Count; ++i)
		{
			
			if (StaticData.Instance.unitsStaticData[i].id == (int)unitType)
			{
				info = StaticData.Instance.unitsStaticData[i];
				break;
			}
		}
		int level = ResearcesManager.Instance.GetCurrentUnitLevel(unitType);

		// For unit id 3 on the pirate side the name key is "units.name.3.pirate", followed by "
		// (", the level label, the level number and ")".
		titleText.text = LanguageController.Instance.GetString("units.name." + info.id.ToString() + (UserData.isNinjaFaction ? string.Empty : ".pirate")) + " (" + LanguageController.Instance.GetString("Building.Level") + level.ToString () + ")";

		getDpsSlider.UpdateValue("TroopsInfo.Damage", info.GetLevelsData(level).damage, MAX_DPS);
		getHpSlider.UpdateValue("TroopsInfo.Health", info.GetLevelsData (level).hitpoints, MAX_HP);

		getCostSlider.UpdateValue("TroopsInfo.Cost", info.GetLevelsData (level).trainingElixirCost, MAX_COST);

		getDescriptionText.text = LanguageController.Instance.GetString("units.info." + info.id.ToString() + (UserData.isNinjaFaction ? string.Empty : ".pirate"));

		// Hides the image shown by the previous InitData call, since each unit type has its own
		// Image.
		if(prevShownImage != null)
			prevShownImage.gameObject.SetActive(false);

		// Images and sprites are indexed by unit type id minus one, so type 1 uses element 0.
		getUnitImages[((int)unitType)-1].sprite = getUnitSprites [((int)unitType) - 1];
		getUnitImages[((int)unitType)-1].gameObject.SetActive(true);
		prevShownImage = getUnitImages[((int)unitType)-1];
	}

	public void CloseWindow()
	{
		WindowsManager.findInstance.CloseUnitInfoWindow();
	}
    /// <summary>
    /// Closes this popup first, then returns to the training units panel.
    /// </summary>
    public void OnBackButtonClick()
    {
        CloseWindow();
        WindowsManager.findInstance.ShowTrainingUnitsPanel();
    }
}
