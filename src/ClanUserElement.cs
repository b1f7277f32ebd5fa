/*
 * Shows one clan member as a list row: rank, name, troop donation counts, trophies, league icon,
 * role, avatar, trophy change and faction style. Setup fills the row from a ClanMember and its
 * list position, and picks the background from that position. The row shows a donate button when
 * the member has an open donation request that isn't full. UpdateDonation, ShowPopup and
 * ShowDonatePopup pass the member and this row to MyClanTab.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanUserElement : MonoBehaviour
{
    public Text userName;

    public Text id;

    public Text troopsDonated;

    public Text troopsDonatedLabel;

    public Text troopsReceived;

    public Text troopsReceivedLabel;

    public Text trophiesCount;

    public Text deltaValue;

    public Image deltaIcon;
    
    public Image leageIcon;

    public Image background;

    public Text permissionsText;
    
    private RectTransform cachedRectTransform;

    /// <summary>
    /// Amount taken off the row size for the background of every row except the first.
    /// </summary>
    private Vector2 normalBgSize = new Vector2(24f, 17.6f);
    
    public int permossionId;

    public QuaravelUserAvatar avatar;

    public Sprite[] backgroundVariants;

    [SerializeField]
    private GameObject ninjaStyle;

    [SerializeField]
    private GameObject pirateStyle;

    public GameObject donateButton;
    public Text donateButtonText;

    private void Awake()
    {
        cachedRectTransform = GetComponent<RectTransform>();
    }

    public void Start()
    {
        troopsDonatedLabel.text = LanguageController.Instance.GetString("clandialog.myclan.useritem.troopsdonated");
        troopsReceivedLabel.text = LanguageController.Instance.GetString("clandialog.myclan.useritem.troopsreceived");
    }

    public Sprite[] leagueIcons;

    public ClanMember user;

    public void Setup(ClanMember info, int numberInList)
    {
        // numberInList is the 1-based position shown as the rank.
        Utility.SetValueText(id, numberInList);
        userName.text = info.userName;
        Utility.SetValueText(troopsDonated, info.troopsDonated);
        Utility.SetValueText(troopsReceived, info.troopsRecieved);
        Utility.SetValueText(trophiesCount, info.trophies);

        user = info;
        // A league index past the icon array keeps the current sprite.
        if (user.league < leagueIcons.Length)
            leageIcon.sprite = leagueIcons[user.league];

        // The role text is looked up by user.permissions, while permossionId is copied from
        // user.permission.
        Utility.SetValueText(permissionsText, LanguageController.Instance.GetString(LanguageKeys.ClanPermissionNames[user.permissions]));
        this.permossionId = user.permission;
        // Faction 0 shows the ninja style and 1 the pirate style; any other value shows neither.
        this.ninjaStyle.gameObject.SetActive(user.faction == 0);
        this.pirateStyle.gameObject.SetActive(user.faction == 1);
      
        // The default avatar is set first, so a member without a positive id still gets a picture.
        avatar.SetDefaultAvatar();
        if (user.palringId > 0)
        {
            this.avatar.UpdateQuaravelAvatar(user.palringId);
        }

        SetupDelta();
        // SetupBackground works with a 0-based index, so rank 1 becomes index 0.
        SetupBackground(numberInList - 1);

        // donation request
        if (user.donationRequest != null
            && user.donationRequest.donatedCurrent < user.donationRequest.donatedTotal
            && user.userId != UserData.Instance.UserId)
        {
            donateButton.SetActive(true);
            donateButtonText.text = LanguageController.Instance.GetString("Chat.DonateBtnText");
        }
    }

    public void UpdateDonation(int size)
    {
        // The received-troops label must hold a plain integer, or int.Parse throws. Each call
        // raises that label by 1, while the request grows by size.
        var counter = int.Parse(this.troopsReceived.text);
        counter++;
        this.troopsReceived.text = counter.ToString();

        this.user.donationRequest.donatedCurrent += size;
        // Once the request reaches its total, the button and the donate popup are hidden. The
        // popup fields are refreshed in either case.
        if (user.donationRequest.donatedCurrent >= user.donationRequest.donatedTotal)
        {
            this.donateButton.SetActive(false);
            MyClanTab.Instance.donatePopup.Hide();
        }
        MyClanTab.Instance.donatePopup.SetFields(user.donationRequest);
    }

    private void SetupDelta()
    {
        // A zero change hides both the arrow and the number.
        if (user.delta == 0)
        {
            deltaIcon.gameObject.SetActive(false);
            deltaValue.gameObject.SetActive(false);
        }
        else
        {
            var deltaIconScale = deltaIcon.rectTransform.localScale;
            // The arrow points up for a rise and is flipped vertically for a fall.
            deltaIconScale.y = user.delta > 0 ? 1 : -1;
            deltaIcon.rectTransform.localScale = deltaIconScale;
			string deltaString = LanguageController.ArabicStringFormat(user.delta > 0
                ? "clandialog.myclan.useritem.positivedelta"
                : "clandialog.myclan.useritem.negativedelta", user.delta).Trim();
            Utility.SetValueText(deltaValue, deltaString);
        }
    }

    private void SetupBackground(int numberInList)
    {
        // The first row keeps the full row size; for later rows the background shrinks by 24 by
        // 17.6.
        background.rectTransform.SetSize(cachedRectTransform.GetSize() - (numberInList == 0 ? Vector2.zero : normalBgSize));
        // The index is clamped to the last variant: with 3 sprites, row index 4 uses sprite 2.
        var index = numberInList >= backgroundVariants.Length ? backgroundVariants.Length - 1 : numberInList;
        background.sprite = backgroundVariants[index];
    }

    public void ShowPopup()
    {
        Sounds.UiOnClick();

        // Tapping your own row only plays the click sound.
        if (user.userId != UserData.Instance.UserId)
        {
            MyClanTab.Instance.ShowPopup(transform, user, this);
        }
    }

    public void ShowDonatePopup()
    {
        Sounds.UiOnClick();
        MyClanTab.Instance.donatePopup.Show(this);
        MyClanTab.Instance.donatePopup.SetFields(user.donationRequest);
    }

}
