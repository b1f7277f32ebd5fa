/*
 * Drives the chat overlay, which has a group-discovery view and a single group-chat view and shows
 * one at a time. When authorization is reported, Initialize sizes the views, loads discovery and
 * the last saved group, and subscribes to SDK, window and shop events. Deauthorization tears this
 * down and waits for the next authorization. Group switches coming from chat events, the clan
 * button or the discovery button run through QuaravelWebViewChangeGroupCommand, and each new
 * command cancels the previous one. isOpen, isDiscovery and isOverlayShown remember what should be
 * visible, so views can be hidden while a window or the shop is open and restored afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Quaravel;

public class QuaravelWebViewChatController : MonoBehaviour
{
	/// <summary>
	/// Raised when a group chat other than the clan chat is made visible.
	/// </summary>
	public Action onDiscoveryChatShown;


	[HideInInspector]
	public ChatContextMenu contextMenu;

	/// <summary>
	/// Raised right away when not authorized, and otherwise after discovery loads successfully.
	/// </summary>
	public event Action readyToOpen;
	
    /// <summary>
    /// PlayerPrefs key holding the last group whose chat was joined; an empty value leaves no group
    /// chat to load.
    /// </summary>
    public static string PLAYER_PREF_QUARAVEL_LAST_CHANNEL = "QuaravelChatLastChannel";

    public string GroupID
    {
        get
        {
            return currentGroupID;
        }

        set
        {
            currentGroupID = value;
        }
    }
    
    public bool IsChatReady {
		get {
			// Reports ready while unauthorized so callers do not wait. When authorized, discovery
			// must have loaded, and group chat too unless no group is saved.
			return (!QuaravelManager.Instance.isAuthorizated) || (QuaravelManager.Instance.isAuthorizated && discoveryInitalized && (chatInitalized || String.IsNullOrEmpty(newGroupID)));
		}
	}

    public bool ChatInitalized
    {
        get
        {
            return chatInitalized;
        }
        set
        {
            chatInitalized = value;
        }
    }
    	

    /// <summary>
    /// The target group starts as the saved last channel and changes when a group profile event
    /// arrives.
    /// </summary>
    public string SavedGlobalGroupID {
		get { return newGroupID; }
	}

	/// <summary>
	/// isOpen is set from outside; views are only shown while it is true, but they can be hidden at
	/// any time.
	/// </summary>
	[HideInInspector]
	public bool isOpen;
	
	[SerializeField]
	private RectTransform chatBackground;
	
	[SerializeField]
	private RectTransform canvas;
	
	private Quaravel.Connect quaravelConnect;

    /// <summary>
    /// newGroupID is the group the user last asked for; currentGroupID is the group the chat shows
    /// or is moving away from.
    /// </summary>
    private string newGroupID;
    private string currentGroupID;

    private bool initialized;

    private bool discoveryInitalized;
    private bool chatInitalized;
    private bool isDiscovery;

	private bool isOverlayShown;

	private QuaravelWebViewChangeGroupCommand lastChangeGroupCommand;

    public int groupsJoined;

    private void Start()
    {
    	QuaravelManager.onQuaravelAuthorized += Initialize;
		QuaravelManager.onQuaravelDeauthorized += Deinitalize;
        // Handlers are added before the first attempt, so if the manager is not yet authorized, a
        // later authorization still runs Initialize.
        Initialize();
    }

    private void Initialize()
    {
        if(QuaravelManager.Instance.isAuthorizated)
        {
        	quaravelConnect = QuaravelManager.GetQuaravelConnect;

            // quaravelConnect must be assigned before this call, since SetOverlaySize uses it.
            SetOverlaySize(new Quaravel.ChatViewInsets());

            newGroupID = CustomPlayerPrefs.GetString(PLAYER_PREF_QUARAVEL_LAST_CHANNEL, null);
            currentGroupID = newGroupID;

            InitalizeDiscovery();
            InitalizeChat(newGroupID);

            quaravelConnect.Chat.GameSpecificEvent += OnParlingoEvent;

            WindowsManager.onWindowShow += OnWindowShow;
            WindowsManager.onWindowClose += OnWindowClose;

            ShopScreen.onShopShow += OnWindowShow;
            ShopScreen.onShopClose += OnWindowClose;

            // Removed so a repeated authorization does not initialize twice; Deinitalize adds it
            // back.
            QuaravelManager.onQuaravelAuthorized -= Initialize;

			initialized = true;
        }
        else
        {
        	Debug.LogWarning("Quaravel not initialized!");
            if (readyToOpen != null)
                readyToOpen();
        }
    }

    private void InitalizeDiscovery()
    {
        QuaravelManager.GetQuaravelConnect.Chat.LoadGroupDiscovery().Wait((Quaravel.ChatViewLoadStatus status) =>
        {
            // A loaded discovery view is only shown if the overlay is open in discovery mode, and
            // readyToOpen fires only on success.
            discoveryInitalized = (status == Quaravel.ChatViewLoadStatus.kChatViewLoadStatusOk);

            if(isOpen && isDiscovery)
                SetDiscoveryVisibility(true);

			if(discoveryInitalized && readyToOpen != null)
				readyToOpen();
        });
    }

    private void InitalizeChat(string pGroupID)
    {
        // With no saved group the chat stays unloaded, and IsChatReady then only needs discovery.
        if (String.IsNullOrEmpty(pGroupID))
        {
            chatInitalized = false;
            return;
        }

        QuaravelManager.GetQuaravelConnect.Chat.LoadGroupChat(pGroupID, false).Wait((Quaravel.ChatViewLoadStatus status) =>
        {
            chatInitalized = (status == Quaravel.ChatViewLoadStatus.kChatViewLoadStatusOk);

            if(isOpen && !isDiscovery)
                SetChatVisibility(true);
        });
    }

    private void OnParlingoEvent(string eventNamespace, string eventName, Dictionary<string, string> eventParams)
    {
        switch(eventName)
        {
            case QuaravelWebViewChatEvents.SHOW_SUBSCRIBER_PROFILE:
                // subscriber_id is parsed as an int for the context menu. The menu is not shown
                // for the current user, and which menu opens depends on whether the clan chat is
                // current.
                string subscriberID = eventParams["subscriber_id"];
                if(subscriberID != QuaravelManager.Instance.GetUserInfo.UserId)
                {
                    if(currentGroupID == UserData.Instance.myClanInfo.quaravelGroupID)
                        contextMenu.ShowForClan(int.Parse(subscriberID));
                    else
                        contextMenu.ShowForGroupChat(int.Parse(subscriberID));
                }
            break;

            case QuaravelWebViewChatEvents.SHOW_GROUP_PROFILE:
                // The requested group becomes the target at once, while currentGroupID is updated
                // by the command after its chat loads.
                newGroupID = eventParams["group_id"];

                if(lastChangeGroupCommand != null)
                	lastChangeGroupCommand.Cancel();

                lastChangeGroupCommand = new QuaravelWebViewChangeGroupCommand(this, newGroupID, currentGroupID);
                lastChangeGroupCommand.Execute();

            break;
        }
    }

    public void ShowClanChat()
    {
        if(UserData.Instance.UserIsInClan)
        {
            Quaravel.Group currentGroup = QuaravelManager.GetQuaravelConnect.GetGroup(UserData.Instance.myClanInfo.quaravelGroupID);
            // Membership is checked first. A user missing from the clan group is rejoined by the
            // game server, and the chat is shown only if that succeeds.
            currentGroup.GetMembers().Wait((List<GroupMemberInfo> members) => {
                bool isUserInGroup = false;
                
                if(members != null)
                {
                    foreach(GroupMemberInfo member in members)
                    {
                        if(member.UserId == QuaravelManager.Instance.GetUserInfo.UserId)
                        {
                            isUserInGroup = true;
                            break;
                        }
                    }
                }

                if(isUserInGroup)
                    DisplayClanChat();
                else
                    ClientServerManager.Instance.RejoinUserToClanChat(UserData.Instance.UserId, OnRejoinResponse);
            });
        }
    }

    private void OnRejoinResponse(bool isSuccess)
    {
        if(isSuccess)
            DisplayClanChat();
    }

    protected void DisplayClanChat()
    {
        if(currentGroupID != UserData.Instance.myClanInfo.quaravelGroupID)
        {
        	if(lastChangeGroupCommand != null)
                	lastChangeGroupCommand.Cancel();

            // No old group is passed, so the command skips leaving and goes straight to the
            // membership and join steps.
            lastChangeGroupCommand = new QuaravelWebViewChangeGroupCommand(this, UserData.Instance.myClanInfo.quaravelGroupID, null);
            lastChangeGroupCommand.Execute();
        }
        else
        {
        	if(lastChangeGroupCommand != null)
                	lastChangeGroupCommand.Cancel();

            lastChangeGroupCommand = null;
        	// The user is already on the clan chat, so the pending command is dropped and the view
        	// is marked loaded and shown directly.
        	chatInitalized = true;
        	SetChatVisibility(true);
        }
    }

    public void ShowDiscoveryChat()
    {
        if(currentGroupID != newGroupID)
        {
            // The command is built with the group being left before currentGroupID moves on.
            if(lastChangeGroupCommand != null)
                lastChangeGroupCommand.Cancel();

            lastChangeGroupCommand = new QuaravelWebViewChangeGroupCommand(this, newGroupID, currentGroupID);
            currentGroupID = newGroupID;
            lastChangeGroupCommand.Execute();
        }
        else // Necessary hack as if the user is already on the group chat it won't show up on ChangeGroupCommand
        {
            if(lastChangeGroupCommand != null)
                lastChangeGroupCommand.Cancel();

            SetChatVisibility(true);
        }

        groupsJoined++;
    }

    public void SetDiscoveryVisibility(bool visibility)
    {
        // View calls only happen when discovery has loaded and no window or shop is open; showing
        // also needs isOpen, hiding does not. The flags below are updated in every case, so
        // OnWindowClose can restore the view later.
        if(discoveryInitalized && !WindowsManager.anyWindowShowing  && !ShopScreen.Instance.IsShopOpen)
        {
            if(isOpen || !visibility)
            {
                quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeGroupChat, false);
                quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeDiscovery, visibility);

                if(!visibility)
                {
                    // Hiding discovery also cancels any pending group change.
                    if(lastChangeGroupCommand != null)
                        lastChangeGroupCommand.Cancel();
                }
            }
        }

        isOverlayShown = visibility;
        isDiscovery = visibility;
    }

    public void SetChatVisibility(bool visibility)
    {
    	Debug.LogWarning(Time.time + "SetChatVisibility "+visibility);
        // Uses the same gates as SetDiscoveryVisibility but checks chatInitalized; showing group
        // chat always hides discovery and clears isDiscovery.
        if(chatInitalized && !WindowsManager.anyWindowShowing  && !ShopScreen.Instance.IsShopOpen)
        {
            if(isOpen || !visibility)
            {
            	Debug.LogWarning("CHAT SHOW: "+visibility);
                quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeGroupChat, visibility);
                quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeDiscovery, false);

                if(visibility == true && currentGroupID != UserData.Instance.myClanInfo.quaravelGroupID && onDiscoveryChatShown != null)
                	onDiscoveryChatShown();
            }
        }

        isOverlayShown = visibility;
        isDiscovery = false;
    }

    public void QuitChatGroup()
    {
        // Clears the saved channel so the next Initialize loads no group chat, then switches the
        // overlay to discovery.
        CustomPlayerPrefs.SetString(PLAYER_PREF_QUARAVEL_LAST_CHANNEL, string.Empty);
        quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeGroupChat, false);
        SetDiscoveryVisibility(true);
    }

    private void Deinitalize()
    {
    	CleanChatAndDiscovery();
    	CustomPlayerPrefs.SetString(PLAYER_PREF_QUARAVEL_LAST_CHANNEL, string.Empty);
    	// Handlers are only removed if Initialize added them; the saved channel and views are
    	// cleared either way.
    	if(initialized)
    	{
    		quaravelConnect.Chat.GameSpecificEvent -= OnParlingoEvent;
    		WindowsManager.onWindowShow -= OnWindowShow;
    		WindowsManager.onWindowClose -= OnWindowClose;
    		ShopScreen.onShopShow -= OnWindowShow;
    		ShopScreen.onShopClose -= OnWindowClose;
    		initialized = false;
    	}
    	// Removing before adding keeps a single subscription, so the next authorization runs
    	// Initialize once.
    	QuaravelManager.onQuaravelAuthorized -= Initialize;
    	QuaravelManager.onQuaravelAuthorized += Initialize;
    }

    private void CleanChatAndDiscovery()
    {
        if(quaravelConnect != null)
        {
            quaravelConnect.Chat.DestroyAllViewsOfType(Quaravel.ChatViewType.kChatViewTypeDiscovery);
            quaravelConnect.Chat.DestroyAllViewsOfType(Quaravel.ChatViewType.kChatViewTypeGroupChat);
        }


        chatInitalized = false;
        discoveryInitalized = false;
    }

    private void SetOverlaySize(Quaravel.ChatViewInsets inset)
	{
		// Insets are the canvas fractions that chatBackground does not cover. For a 1000 x 1000
		// canvas and a 700-wide, 800-high background, the top inset is 0.2 and the side inset is
		// 0.3 + 0.01 = 0.31. The side inset goes on the right for left-to-right languages and on
		// the left for RTL.
		float topPercent = 1f - chatBackground.GetHeight() / canvas.GetHeight();
		float leftPercent = 1f - chatBackground.GetWidth() / canvas.GetWidth();

		if(LanguageController.IsRTL)
        {
            inset.RightInsetPercentage = 0f;
            inset.LeftInsetPercentage = leftPercent + 0.01f;
        }
        else
        {
            inset.RightInsetPercentage = leftPercent + 0.01f;
            inset.LeftInsetPercentage = 0f;
        }

		inset.TopInsetPercentage = topPercent;                                            
		// Both view types get the same insets, with a fixed 2% bottom margin.
		inset.BottomInsetPercentage = 0.02f;

		quaravelConnect.Chat.SetInsetsOfType (Quaravel.ChatViewType.kChatViewTypeGroupChat, inset);
		quaravelConnect.Chat.SetInsetsOfType (Quaravel.ChatViewType.kChatViewTypeDiscovery, inset);
	}

    private void OnWindowClose()
    {
        // Restores the view that was active before the window opened; group chat only comes back
        // if it was shown.
        if (isOpen == true)
        {
            if (isDiscovery)
            {
                quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeDiscovery, true);
            }
            else if (isOverlayShown)
            {
                quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeGroupChat, true);
            }
        }
    }

    private void OnWindowShow()
    {
        // Hides whichever view is active while a window or the shop is open, leaving the flags
        // untouched.
        if (isOpen == true)
        {
            if (isDiscovery)
            {
                quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeDiscovery, false);
            }
            else
            {
                quaravelConnect.Chat.SetViewVisibilityOfType(Quaravel.ChatViewType.kChatViewTypeGroupChat, false);
            }
        }
    }

    public void CancelLastCommand()
    {
    	if(lastChangeGroupCommand != null)
            lastChangeGroupCommand.Cancel();
    }

    private void OnDestroy()
    {
        // Views and handlers are only cleaned up when Initialize ran; the manager subscriptions
        // are removed in every case.
        if(initialized)
		{
			CleanChatAndDiscovery();

		    quaravelConnect.Chat.GameSpecificEvent -= OnParlingoEvent;
	        WindowsManager.onWindowShow -= OnWindowShow;
	        WindowsManager.onWindowClose -= OnWindowClose;

            ShopScreen.onShopShow -= OnWindowShow;
            ShopScreen.onShopClose -= OnWindowClose;
		}
    	QuaravelManager.onQuaravelAuthorized -= Initialize;
    	QuaravelManager.onQuaravelDeauthorized -= Deinitalize;
    }

    public void ReportUser(int userID) {
		Quaravel.User u = QuaravelManager.GetQuaravelConnect.Users.GetUser(userID.ToString());
			// The report passes the fixed string userreport.message together with the current
			// group ID.
			u.Report("userreport.message", currentGroupID);
	}
}
