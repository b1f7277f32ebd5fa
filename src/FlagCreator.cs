/*
 * Builds the clan flag editor. Awake hooks three sliders, picks the pirate or ninja preview images
 * by faction, and fills each option list with that faction's color, pattern and border sprites.
 * Picking a slider item, or calling Init with a saved symbol, swaps the matching preview sprite
 * and writes a position-over-total counter. The chosen indices are read back through the public
 * properties, and the handlers added in Awake are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FlagCreator :MonoBehaviour
{
    [SerializeField]
    private CustomSlider backgroundSlider;
    [SerializeField]
    private CustomSlider paternSlider;
    [SerializeField]
    private CustomSlider colorSlider;
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image paternPirate;
    [SerializeField]
    private Image colorPirate;
    [SerializeField]
    private Image paternNinja;
    [SerializeField]
    private Image colorNinja;
    [SerializeField]
    private Text paternText;
    [SerializeField]
    private Text backgroundText;
    [SerializeField]
    private Text borderText;
    [SerializeField]
    private List<Image> colorImages;
    [SerializeField]
    private List<Image> patternImages;
    [SerializeField]
    private List<Image> borderImages;
    private Image color;
    private Image patern;
    public int PaternIndex { get { return paternIndex; } }
    public int BackgroundIndex { get { return backgroundIndex; } }
    public int ColorIndex { get { return colorIndex; } }

    /// <summary>
    /// -1 means nothing is chosen yet, so a first selection of index 0 still passes the change
    /// check in the handlers.
    /// </summary>
    private int paternIndex = -1;
    private int backgroundIndex = -1;
    private int colorIndex = -1;

	void Awake ()
	{
        backgroundSlider.itemSelected += backgroundSlider_itemSelected;
        paternSlider.itemSelected += paternSlider_itemSelected;
        colorSlider.itemSelected += colorSlider_itemSelected;
        // Faction 1 shows the pirate preview and hides the ninja one; any other value gets the
        // ninja preview.
        if (SingletonMonoBehaviour<UserData>.Instance.faction == 1)
        {
            colorNinja.transform.parent.gameObject.SetActive(false);
            colorPirate.transform.parent.gameObject.SetActive(true);
            color = colorPirate;
            patern = paternPirate;
        
        }
        else
        {
            colorPirate.transform.parent.gameObject.SetActive(false);
            colorNinja.transform.parent.gameObject.SetActive(true);
            color = colorNinja;
            patern = paternNinja;
         
        }
        CreateItems(colorImages, ColorSprites);
        CreateItems(patternImages, PatternSprites);
        CreateItems(borderImages, BorderSprites);
	}

    private Sprite[] ColorSprites
    {
        get
        {
            return UserData.isNinjaFaction ? BaseWindow.Instance.NinjaFlagInfo.Colors : BaseWindow.Instance.PirateFlagInfo.Colors;
        }
    }

    private Sprite[] PatternSprites
    {
        get
        {
            return UserData.isNinjaFaction ? BaseWindow.Instance.NinjaFlagInfo.Paterns : BaseWindow.Instance.PirateFlagInfo.Paterns;
        }
    }

    private Sprite[] BorderSprites
    {
        get
        {
            return UserData.isNinjaFaction ? BaseWindow.Instance.NinjaFlagInfo.Backgrounds : BaseWindow.Instance.PirateFlagInfo.Backgrounds;
        }
    }

    /// <summary>
    /// Gives images[i] the sprite at i, and clones images[0] under the same parent while the list
    /// is shorter than the array. Example: 2 images and 5 sprites reuse the two and add three
    /// clones. Entries past the array's length keep their old sprite.
    /// </summary>
    private void CreateItems(List<Image> images,Sprite[] sprites)
    {
        for(int i =0; i<sprites.Length;i++)
        {
            if(images.Count-1 < i )
            {
                // An empty list has no template to clone, so nothing is created.
                if(i==0)
                {
                    break;
                }
                // The clone joins the template's parent and the list, with the template's
                // sprite replaced.
                GameObject go = Instantiate(images[0].gameObject);
                go.transform.SetParent(images[0].transform.parent, false);
                Image image = go.GetComponent<Image>();
                image.sprite = sprites[i];
                images.Add(image);
            }
            else
            {
                images[i].sprite = sprites[i];
            }
        }
    }

    /// <summary>
    /// Applies a saved symbol, or index 0 for all three when symbol is null. Each slider jumps
    /// straight to its index, and the matching handler is called directly with what InstantSelect
    /// returned. emblem_back maps to color, emblem_shape to pattern and emblem_image to background.
    /// </summary>
    public void Init(SymbolManager symbol)
    {
        int colorIndex = 0;
        int paternIndex = 0;
        int backgroundIndex = 0;
        if (symbol != null)
        {
            colorIndex = symbol.emblem_back;
            paternIndex = symbol.emblem_shape;
            backgroundIndex  = symbol.emblem_image;
        }

       
        backgroundSlider_itemSelected(backgroundSlider.InstantSelect(backgroundIndex), backgroundIndex);
        paternSlider_itemSelected(paternSlider.InstantSelect(paternIndex), paternIndex);
        colorSlider_itemSelected(colorSlider.InstantSelect(colorIndex), colorIndex);

    }

    private void colorSlider_itemSelected(GameObject obj, int index)
    {

        // Nothing changes when the reported index is already the stored one.
        if (colorIndex != index)
        {

            colorIndex = index;

            // Shows the 1-based position over the number of children in the slider content, e.g.
            // index 2 of 6 items reads as 3 over 6.
            backgroundText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("valueslashvalue", index + 1, colorSlider.content.childCount);

            color.sprite = ColorSprites[index];
        }

    }

    private void paternSlider_itemSelected(GameObject obj, int index)
    {
        if (paternIndex != index)
        {
      
            // The index goes straight into the faction's sprite array, so it must be below that
            // array's length.
            patern.sprite = PatternSprites[index];

            paternIndex = index;

            paternText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("valueslashvalue", index + 1, paternSlider.content.childCount);
        }

    }

    private void backgroundSlider_itemSelected(GameObject obj, int index)
    {

        if (backgroundIndex != index)
        {
            background.sprite = BorderSprites[index];

            backgroundIndex = index;

            borderText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("valueslashvalue", index + 1, backgroundSlider.content.childCount);
        }

    }

    /// <summary>
    /// Unsubscribes the handlers added in Awake so that the sliders stop calling into this
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        backgroundSlider.itemSelected -= backgroundSlider_itemSelected;
        paternSlider.itemSelected -= paternSlider_itemSelected;
        colorSlider.itemSelected -= colorSlider_itemSelected;
    }
}
