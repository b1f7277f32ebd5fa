/*
 * Supplies the chat part of analytics events: a message type string chosen by the caller plus four
 * message counters read from UserData statistics. Each counter is sent as a small dictionary that
 * pairs the current count under COUNT with the base class's MAX_INT_VALUE under MAX.
 */
using System.Collections.Generic;

public class DeltaDNAParamChatGroup : DeltaDNAParamBaseGroup
{
	public const string TYPE_PUBLIC 		= "Public";
	public const string TYPE_CLAN 			= "Clan";
	public const string TYPE_ANNOUNCEMENT 	= "Announcement";

	#region Private Fields
	private string type;
	#endregion
	/// <summary>
	/// The type is not checked against the TYPE_ constants; whatever string is passed is stored as
	/// given.
	/// </summary>
	public static DeltaDNAParamChatGroup create(string type)
	{
		DeltaDNAParamChatGroup group = new DeltaDNAParamChatGroup();

		group.type 				 = type;
		group.init();

		return group;
	}
	#region Protected Methods
	protected void init()
	{
		// Each property is read once here, so the counters reflect the statistics at the moment
		// the group is created, and every read builds a new dictionary.
		registerParam("msgType", 		getType);
		registerParam("msgPublicChat", 	getPublicChat);
		registerParam("msgClanChat", 	getClanChat);
		registerParam("msgReplSent", 	getReplSent);
		registerParam("msgReplWatch", 	getReplWatch);
	}

	#endregion
	public string getType
	{
		get { return type; }
	}

	public Dictionary<string, int> getPublicChat
	{
		get { return new Dictionary<string, int>() { { COUNT, SingletonMonoBehaviour<UserData>.Instance.statistics.msgPublicChatCount}, { MAX, MAX_INT_VALUE } }; }
	}

	public Dictionary<string, int> getClanChat
	{
		get { return new Dictionary<string, int>() { { COUNT, SingletonMonoBehaviour<UserData>.Instance.statistics.msgClanChatCount}, { MAX, MAX_INT_VALUE } }; }
	}

	public Dictionary<string, int> getReplSent
	{
		get { return new Dictionary<string, int>() { { COUNT, SingletonMonoBehaviour<UserData>.Instance.statistics.msgReplSentCount}, { MAX, MAX_INT_VALUE } }; }
	}
	public Dictionary<string, int> getReplWatch
	{
		get { return new Dictionary<string, int>() { { COUNT, SingletonMonoBehaviour<UserData>.Instance.statistics.msgReplWatchCount}, { MAX, MAX_INT_VALUE } }; }
	}
}
