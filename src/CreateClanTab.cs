/*
 * Drives the clan tab in two modes. SetupCreateClan shows the create button, a name input and a
 * blank symbol. SetupEditClan shows the save button and the current name as a label, and fills the
 * description, join type and trophy selectors from UserData's clan info. The working symbol lives
 * in symbolManager: the symbol editor tab receives it in OnEditSymbolClicked and hands it back in
 * OnClanSymbolEditSaved, and the flag preview is redrawn each time it changes. SaveClanInfo sends
 * the edit and, on success, copies that symbol into the clan window, the user data and the clan
 * castle's flag.
 */
using UnityEngine;

public class CreateClanTab : WindowTab
{
	[SerializeField]
	private UnityEngine.UI.Text clanName;
	[SerializeField]
	private UnityEngine.UI.Text symbol;
	[SerializeField]
	private UnityEngine.UI.Text description;
	[SerializeField]
	private UnityEngine.UI.Text clanType;
	[SerializeField]
	private UnityEngine.UI.Text minimumTrophies;
	[SerializeField]
	private UnityEngine.UI.Text browse;
	[SerializeField]
	private UnityEngine.UI.Text inputName;
	[SerializeField]
	private UnityEngine.UI.Text inputDescription;
	public UnityEngine.UI.Text clanNameValue;
	[SerializeField]
	private UnityEngine.UI.Text saveButtonText;
	[SerializeField]
	private NetworkButton clanCreateButton;
	[SerializeField]
	private NetworkButton clanSaveButton;
	[SerializeField]
	private UnityEngine.UI.InputField clanNameInputField;
	public UnityEngine.UI.Text clanDescriptionPalceholder;
	public UnityEngine.UI.InputField clanDescriptionField;
	
	public ClanCastleFlag flag;
	
	public SelectablePanel joinTypeSelect;
	public SelectablePanel minimumTrophiesSelect;
	
	public SymbolManager symbolManager;
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened tab.
	/// </summary>
	public static CreateClanTab instance;
	
	// Use this for initialization
	public void Awake( ) { instance = this; }
	public void Start () {
		clanName.text = LanguageController.Instance.GetString("clandialog.createclan.clanname");
		symbol.text = LanguageController.Instance.GetString("clandialog.createclan.symbol");
		description.text = LanguageController.Instance.GetString("clandialog.createclan.description");
		clanType.text = LanguageController.Instance.GetString("clandialog.createclan.clantype");
		minimumTrophies.text = LanguageController.Instance.GetString("clandialog.createclan.minimumtrophies");
		browse.text = LanguageController.Instance.GetString("clandialog.createclan.browse");
	}
	
	public void SetupCreateClan( )
	{
		inputName.text = LanguageController.Instance.GetString("clandialog.createclan.entername");
		clanDescriptionPalceholder.text = LanguageController.Instance.GetString("clandialog.createclan.enterdescription");
		ToggleElements(false);
	}

	/// <summary>
	/// Shows exactly one of each pair: the save or the create button, and the fixed name label or
	/// the name input. Editing starts from the clan's stored symbol, while creating starts from a
	/// fresh SymbolManager(0, 0, 0).
	/// </summary>
	void ToggleElements(bool isEditting) {
		clanSaveButton.gameObject.SetActive(isEditting);
		clanCreateButton.gameObject.SetActive(!isEditting);
		
		clanNameValue.gameObject.SetActive(isEditting);
		clanNameInputField.gameObject.SetActive(!isEditting);
		
		symbolManager = isEditting ? UserData.Instance.myClanInfo.symbol : new SymbolManager(0, 0, 0);
		flag.Set(symbolManager);
	}
	
	public void SetupEditClan( )
	{
		ClanInfo myClanInfo = UserData.Instance.myClanInfo;
		// With no clan info, the tab is left exactly as it was.
		if(myClanInfo == null) {
			return;
		}

		ToggleElements(true);
		clanNameValue.text = myClanInfo.clanName;
		clanDescriptionField.text = myClanInfo.clanDescription == null ? string.Empty : myClanInfo.clanDescription;


		// joinType is shifted to a zero-based option index, so a joinType of 1 selects option 0.
		joinTypeSelect.Setup( (int)myClanInfo.joinType - 1);
		// The trophy value is matched as text against the options. When it is absent, IndexOf
		// gives -1 and Max turns that into the first option.
		minimumTrophiesSelect.Setup(Mathf.Max(0, minimumTrophiesSelect.Options.IndexOf(myClanInfo.joinMinTrophies.ToString())));

		saveButtonText.text = LanguageController.Instance.GetString("clandialog.createclan.save");
		clanDescriptionPalceholder.text = LanguageController.Instance.GetString("clandialog.createclan.enterdescription");
	}
	
	public void SaveClanInfo( )
	{
		ClientServerManager.Instance.EditClan(clanSaveButton, (error) => {
			
			if(error == 0) {
				TabPanel.Instance.OnClick(TabPanel.Tabs.MyClan);
				
				
				ClanWindow.Instance.symbol = symbolManager;
				UserData.Instance.myClanInfo.symbol = symbolManager;
				ClanWindow.Instance.clanInfoTab.Refresh();

				// Expects the ClanCastle entry to hold at least one building; the first one gets
				// its flag redrawn from the symbol stored just above.
				ClanCastle castle = ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ClanCastle][0] as ClanCastle;
				castle.UpdateFlag();
			}
			
		});
		
	}

	public void OnClanSymbolEditSaved( )
	{
		TabPanel.Instance.Back( );
		symbolManager = ClanWindow.Instance.editSymbolTab.symbolManager;
		flag.Set(symbolManager);
	}
	
	public void OnEditSymbolClicked( )
	{
		TabPanel.Instance.PushTab(TabPanel.Tabs.Symbol);
		ClanWindow.Instance.editSymbolTab.Init(symbolManager);
	}

	public override void Show( ) {
		base.Show();
		string loc = LanguageController.Instance.GetString("Clan.Create");
		tabHeaderSelectedLabel.text = tabHeaderUnSelectedLabel.text = loc;
	}
	
}
