// Stand-in for the sign-in and chat SDK's entry point (namespace Quaravel: Connect, Connect.Users, Connect.Chat,
// Connect.Analytics, Connect.AppsFlyer and the handles whose .Wait(Action<T>) hands back an answer).
// No sign-in service is rebuilt here: authorization grants a local user (a new one on an install's first
// sign-up, its session and account type kept in the install's persistent folder for later starts), and user info, contacts,
// achievements, groups, membership and chat views answer from this object's own memory.
// Analytics and attribution events are written to the log. Every answer is given at once, inside Wait.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Quaravel
{
	/// <summary>The handle an SDK call returns; Wait hands its answer to the callback.</summary>
	public class Request<T>
	{
		private readonly T _result;

		internal Request(T result)
		{
			_result = result;
		}

		public void Wait(Action<T> callback)
		{
			if (callback != null)
				callback(_result);
		}
	}

	public class Connect
	{
		public enum Options
		{
			ExitWhenInBackground
		}

		public static bool EnableDebugLogging { get; set; }

		// The local user, made by the first granted authorization.
		internal UserInfo LocalUser;
		internal bool IsAuthorized;
		internal readonly Dictionary<string, UserInfo> KnownUsers = new Dictionary<string, UserInfo>();
		internal readonly List<string> ContactIds = new List<string>();
		private readonly List<int> _achievements = new List<int>();
		private readonly Dictionary<string, Group> _groups = new Dictionary<string, Group>();

		/// <summary>Not part of the SDK: the ids of the users reported so far, for tests to read.</summary>
		public readonly List<string> ReportedUsers = new List<string>();

		public ConnectUsers Users { get; private set; }
		public ConnectChat Chat { get; private set; }
		public ConnectAnalytics Analytics { get; private set; }
		public ConnectAppsFlyer AppsFlyer { get; private set; }

		public Connect(HostConfiguration host, Options options)
		{
			Users = new ConnectUsers(this);
			Chat = new ConnectChat();
			Analytics = new ConnectAnalytics();
			AppsFlyer = new ConnectAppsFlyer();
		}

		/// <summary>Always granted: the install's user, made on its first call (a simple-signup one when asked for).</summary>
		public Request<AuthorizationResult> Authorize(AuthorizeOptions options)
		{
			if (LocalUser == null)
			{
				string[] session = Session((options & AuthorizeOptions.SimpleSignup) != 0 ? UserAccountType.SimpleSignup : UserAccountType.Verified);
				LocalUser = new UserInfo();
				LocalUser.UserId = session[0];
				LocalUser.Nickname = "Player";
				LocalUser.AccountType = (UserAccountType)Enum.Parse(typeof(UserAccountType), session[1]);
				LocalUser.ReputationLevel = 1;
				LocalUser.GameUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
				LocalUser.ProgressToNextLevel = 0f;
				LocalUser.FirstConnectedUTC = DateTime.UtcNow;
				KnownUsers[LocalUser.UserId] = LocalUser;
			}
			LocalUser.LastConnectedUTC = DateTime.UtcNow;
			IsAuthorized = true;
			Log("Authorize " + options + ": Granted, user " + LocalUser.UserId);
			return new Request<AuthorizationResult>(AuthorizationResult.Granted);
		}

		// The session kept on the device: the user id of this install, a new random one (the game reads it as an int)
		// on its first sign-up, so that installs on one server never share a user, and its account type.
		private static string[] Session(UserAccountType signup)
		{
			if (!System.IO.File.Exists(SessionPath))
			{
				System.IO.Directory.CreateDirectory(Application.persistentDataPath);
				System.IO.File.WriteAllLines(SessionPath, new[] { new System.Random().Next(1000000, int.MaxValue).ToString(), signup.ToString() });
			}
			return System.IO.File.ReadAllLines(SessionPath);
		}

		private static string SessionPath { get { return System.IO.Path.Combine(Application.persistentDataPath, "quaravel_session.txt"); } }

		internal void SaveSession()
		{
			System.IO.File.WriteAllLines(SessionPath, new[] { LocalUser.UserId, LocalUser.AccountType.ToString() });
		}

		public void Deauthorize()
		{
			IsAuthorized = false;
			Log("Deauthorize");
		}

		public void AwardAchievement(int achievementId)
		{
			if (!_achievements.Contains(achievementId))
				_achievements.Add(achievementId);
		}

		public Request<List<int>> GetAchievements()
		{
			return new Request<List<int>>(IsAuthorized ? new List<int>(_achievements) : null);
		}

		public Request<UserInfo> GetLocalUserInfo()
		{
			return new Request<UserInfo>(IsAuthorized ? LocalUser : null);
		}

		public Group GetGroup(string groupId)
		{
			Group group;
			if (!_groups.TryGetValue(groupId, out group))
			{
				group = new Group(this, groupId);
				_groups.Add(groupId, group);
			}
			return group;
		}

		/// <summary>The SDK's own app is on this machine when GAME_QUARAVEL_INSTALLED=1; a test's own call may install it (not part of the SDK).</summary>
		public bool IsClientInstalled { get; set; } = Environment.GetEnvironmentVariable("GAME_QUARAVEL_INSTALLED") == "1";

		/// <summary>Not part of the SDK: what was opened, "app" (OpenQuaravel) or "store" (OpenAppStore), in order.</summary>
		public static readonly List<string> Opened = new List<string>();

		public void OpenQuaravel()
		{
			Opened.Add("app");
			Log(IsClientInstalled ? "OpenQuaravel: the app is opened" : "OpenQuaravel: no client app here");
		}

		public void OpenAppStore()
		{
			Opened.Add("store");
			Log("OpenAppStore: no store here");
		}

		internal UserInfo GetOrAddUser(string userId)
		{
			UserInfo info;
			if (!KnownUsers.TryGetValue(userId, out info))
			{
				info = new UserInfo();
				info.UserId = userId;
				info.Nickname = userId;
				info.AccountType = UserAccountType.Verified;
				KnownUsers.Add(userId, info);
			}
			return info;
		}

		internal static void Log(string text)
		{
			Debug.Log("[Quaravel] " + text);
		}

		internal static string Join<TKey, TValue>(Dictionary<TKey, TValue> values)
		{
			if (values == null)
				return "{}";
			StringBuilder sb = new StringBuilder("{");
			foreach (KeyValuePair<TKey, TValue> pair in values)
			{
				if (sb.Length > 1)
					sb.Append(", ");
				sb.Append(pair.Key).Append('=').Append(pair.Value);
			}
			return sb.Append('}').ToString();
		}
	}

	public class ConnectUsers
	{
		private readonly Connect _connect;

		internal ConnectUsers(Connect connect)
		{
			_connect = connect;
		}

		public User GetUser(string userId)
		{
			return new User(_connect, userId);
		}

		public Request<List<User>> GetLocalUserContacts()
		{
			List<User> contacts = new List<User>();
			foreach (string id in _connect.ContactIds)
				contacts.Add(new User(_connect, id));
			return new Request<List<User>>(contacts);
		}

		public Request<SimpleSignupUpgradeResult> UpgradeSimpleSignupAccount()
		{
			if (_connect.LocalUser != null)
			{
				_connect.LocalUser.AccountType = UserAccountType.Verified;
				_connect.SaveSession();
			}
			return new Request<SimpleSignupUpgradeResult>(SimpleSignupUpgradeResult.Upgraded);
		}

		public Request<UpdateNicknameResult> UpdateSimpleSignupNickname(string nickname)
		{
			if (_connect.LocalUser != null)
				_connect.LocalUser.Nickname = nickname;
			return new Request<UpdateNicknameResult>(UpdateNicknameResult.SUCCESS);
		}
	}

	public class ConnectChat
	{
		/// <summary>Raised by the chat views for the game's own commands (here by RaiseGameSpecificEvent).</summary>
		public event Action<string, string, Dictionary<string, string>> GameSpecificEvent;

		/// <summary>Not part of the SDK: what a tap in a chat view raises (a member's or a group's profile).</summary>
		public void RaiseGameSpecificEvent(string eventNamespace, string eventName, Dictionary<string, string> eventParams)
		{
			if (GameSpecificEvent != null)
				GameSpecificEvent(eventNamespace, eventName, eventParams);
		}

		/// <summary>
		/// Not part of the SDK: a touch in the chat view shown, on a member ("member", his sign-in id: his profile;
		/// a group's chat view) or a group ("group", its id: its profile); false while no such view is shown.
		/// </summary>
		public bool Touch(string what, string id)
		{
			if (!IsViewVisible(ChatViewType.kChatViewTypeGroupChat) && (what == "member" || !IsViewVisible(ChatViewType.kChatViewTypeDiscovery))) return false;
			if (what == "member") RaiseGameSpecificEvent("game", "show_subscriber_profile", new Dictionary<string, string> { { "subscriber_id", id } });
			else RaiseGameSpecificEvent("game", "show_group_profile", new Dictionary<string, string> { { "group_id", id } });
			return true;
		}

		/// <summary>Not part of the SDK: whether a chat view of the type is shown.</summary>
		public bool IsViewVisible(ChatViewType type)
		{
			bool visible;
			return _visible.TryGetValue(type, out visible) && visible;
		}

		private readonly Dictionary<ChatViewType, bool> _visible = new Dictionary<ChatViewType, bool>();
		private readonly Dictionary<ChatViewType, ChatViewInsets> _insets = new Dictionary<ChatViewType, ChatViewInsets>();

		public Request<ChatViewLoadStatus> LoadGroupChat(string groupId, bool show)
		{
			Connect.Log("LoadGroupChat " + groupId);
			return new Request<ChatViewLoadStatus>(ChatViewLoadStatus.kChatViewLoadStatusOk);
		}

		public Request<ChatViewLoadStatus> LoadGroupDiscovery()
		{
			return new Request<ChatViewLoadStatus>(ChatViewLoadStatus.kChatViewLoadStatusOk);
		}

		public void SetViewVisibilityOfType(ChatViewType type, bool visible)
		{
			_visible[type] = visible;
		}

		public void DestroyAllViewsOfType(ChatViewType type)
		{
			_visible.Remove(type);
			_insets.Remove(type);
		}

		public void SetInsetsOfType(ChatViewType type, ChatViewInsets insets)
		{
			_insets[type] = insets;
		}
	}

	public class ConnectAnalytics
	{
		/// <summary>Not the SDK's: the events sent so far (name, parameters), for tests to read.</summary>
		public readonly List<KeyValuePair<string, Dictionary<string, object>>> Sent = new List<KeyValuePair<string, Dictionary<string, object>>>();

		public void SendGameEvent(string eventName, Dictionary<string, object> eventParams)
		{
			Sent.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, eventParams));
			Connect.Log("Analytics " + eventName + " " + Connect.Join(eventParams));
		}
	}

	public class ConnectAppsFlyer
	{
		public void TrackEvent(string eventName, string eventParams)
		{
			Connect.Log("AppsFlyer " + eventName + " " + eventParams);
		}
	}
}
