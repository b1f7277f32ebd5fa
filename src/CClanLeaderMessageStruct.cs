/*
 * Holds one clan-leader message read from a SimpleJSON node and exposes it through read-only
 * properties. The JSON constructor copies each known key into its field only when that key is
 * present, so any absent key leaves the field at its default: 0 for numbers, null for strings.
 * InBoxClanLeaderMSG.InitData reads these properties to fill a message row.
 */
using System;
using SimpleJSON;

[Serializable]
public class CClanLeaderMessageStruct
{
	private int _messageID;

	private string _message;

	/// <summary>
	/// InBoxClanLeaderMSG subtracts this from UserData.serverTimestamp to get the age of the
	/// message it shows.
	/// </summary>
	private double _timeStamp;

	private int _userID;

	private int _userLeague;

	private int _quaravelID;

	private string _userName;


	public CClanLeaderMessageStruct(){}

	/// <summary>
	/// A null node is accepted and yields the same all-default object as the parameterless
	/// constructor.
	/// </summary>
	public CClanLeaderMessageStruct(JSONNode json)
	{
		if (json != null)
		{
			if (json["id"] != null)
			{
				_messageID = json["id"].AsInt;
			}
			if (json["message"] != null)
			{
				_message = json["message"].Value;
			}

			if (json["timestamp"] != null)
			{
				_timeStamp = json["timestamp"].AsDouble;
			}
			if (json["user_id"] != null)
			{
				_userID = json["user_id"].AsInt;
			}
			if (json["user_league"] != null)
			{
				_userLeague = json["user_league"].AsInt;
			}
			if (json["quaravel_id"] != null)
			{
				_quaravelID = json["quaravel_id"].AsInt;
			}
			if (json["user_name"] != null)
			{
				_userName = json["user_name"].Value;
			}
		}
	}

	public int MessageID
	{
		get { return _messageID; }
	}

	public string Message
	{
		get { return _message; }
	}

	public double TimeStamp
	{
		get { return _timeStamp; }
	}

	public int UserID
	{
		get { return _userID; }
	}

	public int UserLeague
	{
		get { return _userLeague; }
	}

	public int QuaravelID
	{
		get { return _quaravelID; }
	}

	public string UserName
	{
		get { return _userName; }
	}

	/// <summary>
	/// QuaravelID and UserName are not included in this text.
	/// </summary>
	public override string ToString()
	{
		return string.Format("[CClanLeaderMessageStruct: MessageID={0}, Message={1}, TimeStamp={2}, UserID={3}, UserLeague={4}]", MessageID, Message, TimeStamp, UserID, UserLeague);
	}
}
