using System.Collections.Generic;

/// <summary>
/// Defences tab of the inbox: the attacks tab's loading and rows, over the player's defences.
/// </summary>
public class InBoxDefenceTapManager : InboxAttackTabManager
{
	protected override List<UserFightData> Fights
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.UserDefencesData; }
	}
}
