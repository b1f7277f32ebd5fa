/*
 * Opens and closes the chat panel and routes message taps to its two popups. Opening records the
 * time, starts the shift animation and starts parsing on the active tab's page. Web overlays are
 * allowed only once the shift finishes. Closing reverses this and sends a ChatOpenDDNAEvent with
 * the gap since the last close, the open duration and the number of groups joined.
 * OnMessagePressed and OpenDonatePopup each hide the other popup first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChatScreen : MonoBehaviour
{
    [SerializeField]
    MPoolObject MSGPrefabNormal, MSGPrefabRTL;

    [SerializeField]
    TabsController _TabsControl;

    [SerializeField]
    Transform _stateChatIcon;

    [SerializeField]
    TheShiftObject _shift;

    [SerializeField]
    private List<ChatPage> _chatPages;

    [SerializeField]
    private Button _chatFoldButton;

    /// <summary>
    /// The right-to-left message prefab is used only when a LanguageController instance exists and
    /// reports RTL.
    /// </summary>
    public MPoolObject MSGPrefab
    {
        get
        {
            if (SingletonMonoBehaviour<LanguageController>.Instance != null)
            {
                return LanguageController.IsRTL ? MSGPrefabRTL : MSGPrefabNormal;
            }
            return MSGPrefabNormal;
        }
    }
    public ChatContextMenu ContextMenu;
    public ChatPopupDonateUnits DonateMenu; 

    public bool IsOpened;
    protected float chatOpenTime;
    /// <summary>
    /// Static, so it is shared by all ChatScreen instances. It stays 0 until the first close, so
    /// the first gap is measured from time 0.
    /// </summary>
    public static float lastCloseTime = 0;

    [SerializeField]
    QuaravelWebViewChatController   _webChatController;

    protected void Awake()
    {
        // The fold button stays disabled until the web chat controller raises readyToOpen. The
        // controller is also given ContextMenu so it can open the menu itself.
        _shift.shiftFromCompleted = OnChatOpened;
        _webChatController.contextMenu = ContextMenu;
        _webChatController.readyToOpen += OnChatReady;
        _chatFoldButton.interactable = false;
    }

    public void OnChatButtonClickUI()
    {
        Sounds.UiChatClick();
        // Ignored entirely during the tutorial, including the icon flip.
        if(!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
        {
            ChangeChatStateIcon();
            if (!IsOpened)
            {
                OpenChat();
            }
            else
            {
                CloseChat();
            }
        }        
    }

    private void OnChatReady()
    {
        _chatFoldButton.interactable = true;
    }

    private void OpenChat()
    {
        chatOpenTime = Time.time;
        Debug.LogWarning("CHAT OPEN");

        IsOpened = true;
        _webChatController.isOpen = IsOpened;

        // Overlays are not enabled here. OnChatOpened enables them once the shift animation
        // completes.
        _shift.ShiftFrom();

        CTab tab = _TabsControl.Tabs.FirstOrDefault(p => p.IsActive);

        if (tab != null)
        {
            ChatPage currentPage = tab.GetPageGo.GetComponent<ChatPage>();

            if (currentPage != null)
            {
                currentPage.StartParsingCycle();
            }
        }
    }

    private void OnChatOpened()
    {
        Debug.Log("Chat opened");
        //Global Chat
        foreach (var chatPage in _chatPages)
        {
            chatPage.UpdateAllowOverlayStatus(true);
        }
    }

    private void CloseChat()
    {
        Debug.LogWarning(Time.time + "CHAT CLOSING");
        _shift.ShiftTo();
        IsOpened = false;
        _webChatController.isOpen = IsOpened;

        CTab tab = _TabsControl.Tabs.FirstOrDefault(p => p.IsActive);
        
        if (tab != null)
        {
            ChatPage currentPage = tab.GetPageGo.GetComponent<ChatPage>();

            if (currentPage != null)
            {
                currentPage.StopParsingCycle();
            }
        }

        //Global Chat
        foreach (var chatPage in _chatPages)
        {
            chatPage.UpdateAllowOverlayStatus(false);
        }

        // For example, open at 30, close at 50 and a previous close at 10 give a gap of 20 and a
        // duration of 20. lastCloseTime then becomes 50 and the group counter restarts at 0.
        ChatOpenDDNAEvent.create(chatOpenTime - lastCloseTime, Time.time - chatOpenTime, _webChatController.groupsJoined).execute();
        lastCloseTime = Time.time;
        _webChatController.groupsJoined = 0;
    }

    private void ChangeChatStateIcon()
    {
        Vector3 scale = _stateChatIcon.localScale;
        // Negating x mirrors the icon, so every open or close flips it once.
        scale.x *= -1;
        _stateChatIcon.localScale = scale;
    }

    public void OnMessagePressed(ChatMessageElement element)
    {
        DonateMenu.Hide();
        ContextMenu.SetPosition(element);
    }

    public void OpenDonatePopup(ChatMessageElement element)
    {
        ContextMenu.Hide();
        DonateMenu.Show(element);
    }
}
