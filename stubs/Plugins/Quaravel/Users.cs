// Stand-in for the sign-in and chat SDK's user and group objects (namespace Quaravel: User, Group, UserInfo,
// GroupMemberInfo, TextureContainer, ChatViewInsets). They answer from the Connect stand-in's memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Users and groups are handles onto the shared Connect object. User info comes from
	/// Connect.GetOrAddUser, and contact requests and reports are recorded in Connect's lists. A
	/// group's member list lives only in that Group instance, and Join and Leave change it for the
	/// local user.
	/// </summary>
	public class UserInfo
	{
		public string UserId { get; set; }
		public string Nickname { get; set; }
		public UserAccountType AccountType { get; set; }
		public int ReputationLevel { get; set; }
		public string GameUniqueIdentifier { get; set; }
		public float ProgressToNextLevel { get; set; }
		public DateTime FirstConnectedUTC { get; set; }
		public DateTime LastConnectedUTC { get; set; }
	}

	public class TextureContainer
	{
		public Texture Texture { get; set; }
	}

	public class User
	{
		private readonly Connect _connect;
		private readonly string _userId;

		internal User(Connect connect, string userId)
		{
			_connect = connect;
			_userId = userId;
		}

		public Request<UserInfo> GetUserInfo()
		{
			return new Request<UserInfo>(_connect.GetOrAddUser(_userId));
		}

		/// <summary>A blank picture named after the user stands for his avatar.</summary>
		public Request<TextureContainer> GetAvatar()
		{
			Texture2D picture = new Texture2D(1, 1);
			picture.name = "Avatar " + _userId;
			TextureContainer avatar = new TextureContainer();
			avatar.Texture = picture;
			return new Request<TextureContainer>(avatar);
		}

		public Request<bool> SendContactRequest()
		{
			if (!_connect.ContactIds.Contains(_userId))
				_connect.ContactIds.Add(_userId);
			return new Request<bool>(true);
		}

		public void Report(string messageKey, string groupId)
		{
			_connect.ReportedUsers.Add(_userId);
			Connect.Log("Report user " + _userId + " in group " + groupId + ": " + messageKey);
		}
	}

	public class GroupMemberInfo
	{
		public string UserId { get; set; }
	}

	public class Group
	{
		private readonly Connect _connect;
		private readonly string _groupId;
		private readonly List<string> _memberIds = new List<string>();

		internal Group(Connect connect, string groupId)
		{
			_connect = connect;
			_groupId = groupId;
		}

		public Request<List<GroupMemberInfo>> GetMembers()
		{
			List<GroupMemberInfo> members = new List<GroupMemberInfo>();
			foreach (string id in _memberIds)
			{
				GroupMemberInfo member = new GroupMemberInfo();
				member.UserId = id;
				members.Add(member);
			}
			return new Request<List<GroupMemberInfo>>(members);
		}

		/// <summary>The local user joins; default(GroupJoinResponse) is success.</summary>
		public Request<GroupJoinResponse> Join()
		{
			if (_connect.LocalUser != null && !_memberIds.Contains(_connect.LocalUser.UserId))
				_memberIds.Add(_connect.LocalUser.UserId);
			Connect.Log("Join group " + _groupId);
			return new Request<GroupJoinResponse>(default(GroupJoinResponse));
		}

		/// <summary>The local user leaves; default(GroupLeaveResponse) is success.</summary>
		public Request<GroupLeaveResponse> Leave()
		{
			if (_connect.LocalUser != null)
				_memberIds.Remove(_connect.LocalUser.UserId);
			Connect.Log("Leave group " + _groupId);
			return new Request<GroupLeaveResponse>(default(GroupLeaveResponse));
		}
	}

	public class ChatViewInsets
	{
		public float RightInsetPercentage;
		public float LeftInsetPercentage;
		public float TopInsetPercentage;
		public float BottomInsetPercentage;
	}
}
