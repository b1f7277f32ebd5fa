// Stand-in for the sign-in and chat SDK's enums (namespace Quaravel), with the values the game names.
namespace Quaravel
{
	public enum HostConfiguration
	{
		ProductionHost
	}

	[System.Flags]
	public enum AuthorizeOptions
	{
		SimpleSignup = 1,
		UserChoice = 2
	}

	public enum AuthorizationResult
	{
		NotGranted,
		Granted,
		Cancelled
	}

	public enum UserAccountType
	{
		SimpleSignup = 0,
		Verified = 1,
		SilverMembership = 2
	}

	public enum SimpleSignupUpgradeResult
	{
		Upgraded
	}

	public enum UpdateNicknameResult
	{
		SUCCESS
	}

	public enum ChatViewLoadStatus
	{
		kChatViewLoadStatusOk
	}

	public enum ChatViewType
	{
		kChatViewTypeGroupChat,
		kChatViewTypeDiscovery
	}

	/// <summary>default (the first value) means the join worked.</summary>
	public enum GroupJoinResponse
	{
		Joined
	}

	/// <summary>default (the first value) means the leave worked.</summary>
	public enum GroupLeaveResponse
	{
		Left
	}
}
