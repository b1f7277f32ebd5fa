/*
 * Moves the chat overlay from one group chat to another as a chain of asynchronous calls, each one
 * continuing in a Wait callback. The command first checks whether the user belongs to the old
 * group and leaves it when needed. It then checks the new group and either loads its chat, joins
 * it, or asks the game server to rejoin the user to the clan chat. When the chat loads, the result
 * is written back to the controller. Cancel sets a flag that every callback checks first, so a
 * cancelled command stops at its next step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Quaravel;

public class QuaravelWebViewChangeGroupCommand : IQuaravelWebViewCommand
{
    /// <summary>
    /// isFinished is set only after the chat load answers, and from then on Cancel does nothing.
    /// </summary>
    private bool isCanceled;
    private bool isFinished;

    private Quaravel.Connect quaravelConnect;

    private Quaravel.Group oldGroup;
    private Quaravel.Group newGroup;

    private string oldGroupID;
    private string newGroupID;

    private QuaravelWebViewChatController chatController;

    public QuaravelWebViewChangeGroupCommand(QuaravelWebViewChatController chatController, string newGroupID, string oldGroupID)
    {
        // newGroup and oldGroup stay null when their ID is empty; every path goes on to use
        // newGroup, so a non-empty new ID is required.
        quaravelConnect = QuaravelManager.GetQuaravelConnect;
        this.chatController = chatController;

        if (!String.IsNullOrEmpty(newGroupID))
        {
            newGroup = quaravelConnect.GetGroup(newGroupID);
            this.newGroupID = newGroupID;
        }

        if (!String.IsNullOrEmpty(oldGroupID))
        {
            oldGroup = quaravelConnect.GetGroup(oldGroupID);
            this.oldGroupID = oldGroupID;
        }
    }

    public void Execute()
    {
        ChangeChatGroup();
    }

    public void Cancel()
    {
        if (isFinished)
        {
            Debug.Log("Command already finished, no need to cancel");
            return;
        }

        Debug.LogWarning("ChangeGroupCommand Canceled");
        isCanceled = true;
    }

    private void ChangeChatGroup()
    {
        if (isCanceled)
            return;

        Debug.Log("New group ID: " + newGroupID + " | Old group ID: " + oldGroupID);

        // The old group is only left when switching to a different group and an old group was
        // given; DisplayClanChat passes null, so it skips this step.
        bool mustLeaveOldGroup = newGroupID != oldGroupID && oldGroup != null;

        if (mustLeaveOldGroup)
            oldGroup.GetMembers().Wait(OnGroupMembersGetResponseLeave);
        else
            newGroup.GetMembers().Wait(OnGroupMembersGetResponseJoin);
    }

    private void OnLoadChatResponse(Quaravel.ChatViewLoadStatus chatLoadResponse)
    {
        if (isCanceled)
            return;

        if (chatLoadResponse != Quaravel.ChatViewLoadStatus.kChatViewLoadStatusOk)
        {
            string error = "Chat failed to load: " + chatLoadResponse;
            // Marking the chat not initialized keeps SetChatVisibility from showing a view that
            // failed to load.
            chatController.ChatInitalized = false;
            Debug.LogError(error);
            OnChatFailed(error);
            isFinished = true;
            return;
        }

        Debug.Log("Chat loaded with success: " + newGroupID);
        chatController.ChatInitalized = true;
        // The controller's current group moves to the new group here, after its chat has loaded.
        chatController.GroupID = newGroupID;
        chatController.SetChatVisibility(true);
        isFinished = true;
    }

    private void OnGroupJoinResponse(Quaravel.GroupJoinResponse joinResponse)
    {
        if (isCanceled)
            return;

        // The default enum value counts as success; any other value is reported as an error and
        // the chain ends.
        if (joinResponse != default(Quaravel.GroupJoinResponse))
        {
            string error = "User failed to join group: " + joinResponse;
            Debug.LogError(error);
            OnChatFailed(error);
            return;
        }

        Debug.Log("User correctly joined group: " + newGroupID);
        LoadJoinedGroupChat();
    }

    private void OnGroupLeaveResponse(Quaravel.GroupLeaveResponse leaveResponse)
    {
        if (isCanceled)
            return;

        if (leaveResponse == default(Quaravel.GroupLeaveResponse))
            Debug.Log("User correctly left group: " + oldGroupID);
        else
            Debug.LogError("User failed to leave group: " + leaveResponse);

        // A failed leave is only logged, and the command still goes on to the join step.
        newGroup.GetMembers().Wait(OnGroupMembersGetResponseJoin);
    }

    private void OnGroupMembersGetResponseJoin(List<GroupMemberInfo> membersResponse)
    {
        if (isCanceled)
            return;

        bool isUserInGroup = IsCurrentUserInMembers(membersResponse);

        // If the user is already a member, the chat loads directly. If not, a non-clan group is
        // joined through the SDK, while the clan group is rejoined through the game server.
        if (isUserInGroup)
            quaravelConnect.Chat.LoadGroupChat(newGroupID, false).Wait(OnLoadChatResponse);
        else if (newGroupID != UserData.Instance.myClanInfo.quaravelGroupID)
            newGroup.Join().Wait(OnGroupJoinResponse);
        else
            ClientServerManager.Instance.RejoinUserToClanChat(UserData.Instance.UserId, OnClanChatRejoin);
    }

    private void OnClanChatRejoin(bool isSuccess)
    {
        if (isCanceled)
            return;

        if (!isSuccess)
        {
            string error = "User failed to rejoin clan group";
            Debug.LogError(error);
            OnChatFailed(error);
            return;
        }

        Debug.Log("User correctly joined group: " + newGroupID);
        LoadJoinedGroupChat();
    }

    private void OnGroupMembersGetResponseLeave(List<GroupMemberInfo> membersResponse)
    {
        if (isCanceled)
            return;

        bool isUserInGroup = IsCurrentUserInMembers(membersResponse);

        // The clan group is never left here, even when switching away from it; in that case the
        // chain goes straight to the join step.
        if (isUserInGroup && oldGroupID != UserData.Instance.myClanInfo.quaravelGroupID)
            oldGroup.Leave().Wait(OnGroupLeaveResponse);
        else
            newGroup.GetMembers().Wait(OnGroupMembersGetResponseJoin);
    }

    /// <summary>
    /// Shows an OK popup with a localized title and the error text; any button closes it.
    /// </summary>
    public void OnChatFailed(string error)
    {
        if (isCanceled)
            return;

        string title = LanguageController.Instance.GetString("ServerConnectionErrorWindow.Title");
        WindowsManager.findInstance.OpenPopupWindow(title, error, false, PopUpWindow.TypePopup.OK,
            (WindowsManager.ButtonType buttonCallback, PopUpWindow popUpWindow) =>
            {
                WindowsManager.findInstance.ClosePopupWindow();
            });
    }

    private void LoadJoinedGroupChat()
    {
        // Saving the group as the last channel lets Initialize reopen it on the next start.
        CustomPlayerPrefs.SetString(QuaravelWebViewChatController.PLAYER_PREF_QUARAVEL_LAST_CHANNEL, newGroupID);
        oldGroupID = newGroupID;
        QuaravelManager.GetQuaravelConnect.Chat.LoadGroupChat(newGroupID, false).Wait(OnLoadChatResponse);
    }

    private bool IsCurrentUserInMembers(List<GroupMemberInfo> members)
    {
        // A null list counts as not being a member, so the old group is not left and the new group
        // is joined or rejoined.
        if (members == null)
        {
            Debug.LogError("OnGroupMembersGetResponse is NULL!");
            return false;
        }

        Debug.Log("OnGroupMembersGetResponse: " + members);

        string userID = QuaravelManager.Instance.GetUserInfo.UserId;
        foreach (GroupMemberInfo member in members)
        {
            if (member.UserId == userID)
                return true;
        }

        return false;
    }
}
