/*
 * Clan symbol editor tab. Awake localizes the labels and shows only the elements for the player's
 * faction, while the embedded FlagCreator holds the actual selection. Symbols go in through Init
 * or the symbolManager setter. They come out as a new SymbolManager built from the creator's
 * current indices.
 */
using UnityEngine;
using UnityEngine.UI;

public class SymbolWindow : WindowTab
{

    [SerializeField]
    private FlagCreator flagCreator;
    public GameObject createClanTab;
    public GameObject createdFlagTab;
    public Text editClanSymbolLabel;
    public Text patternLabel;
    public Text backgroundLabel;
    public Text borderLabel;

    public GameObject ninjaBackgroundElements;
    public GameObject pirateBackgroundElements;
    public Image ninjaClanCastle;
    public Image piratesClanCastle;
    public Text saveButonText;

    public static SymbolWindow Instance { get; private set; }
    public GameObject loadingText;

    void Awake()
    {
        Instance = this;
        editClanSymbolLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("CreateFlag.editClanText");
        patternLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("CreateFlag.patternText");
        backgroundLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("CreateFlag.backgroundText");
        borderLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("CreateFlag.borderText");
        saveButonText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("clandialog.createclan.save");
        ninjaBackgroundElements.SetActive(UserData.isNinjaFaction);
        ninjaClanCastle.gameObject.SetActive(UserData.isNinjaFaction);
        pirateBackgroundElements.SetActive(UserData.isPirateFaction);
        piratesClanCastle.gameObject.SetActive(UserData.isPirateFaction);
    }

    /// <summary>
    /// The loading text is hidden while the tab is enabled and shown again when it is disabled.
    /// </summary>
    void OnEnable()
    {
        loadingText.SetActive(false);        
    }

    void OnDisable()
    {
        loadingText.SetActive(true);
       
    }
    /// <summary>
    /// The getter passes pattern as shape, color as back and background as image, which matches how
    /// FlagCreator.Init reads them. As a result, a value that is read and then set again keeps the
    /// same selection. Each read makes a new object, and before any Init all three indices are -1.
    /// </summary>
    public SymbolManager symbolManager
    {
        get
        {
           
            return new SymbolManager(flagCreator.PaternIndex, flagCreator.ColorIndex, flagCreator.BackgroundIndex);
        }
        set
        {           
            flagCreator.Init(value);
        }
    }

    public void Init(SymbolManager symbol)
    {
        
        symbolManager = symbol;
    }


}
