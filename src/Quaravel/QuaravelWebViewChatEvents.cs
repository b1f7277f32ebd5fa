/// <summary>
/// This file contains a list of trigggered events by Quaravel Chat.
/// </summary>
namespace Quaravel
{
	/// <summary>
	/// Event names as sent in GameSpecificEvent, matched in OnParlingoEvent.
	/// </summary>
	public class QuaravelWebViewChatEvents
	{
		public const string SHOW_SUBSCRIBER_PROFILE = "show_subscriber_profile";
		public const string SHOW_GROUP_PROFILE = "show_group_profile";
	}
}
