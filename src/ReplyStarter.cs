/*
 * Starts the war scene in replay mode. Start records the static Instance and, when ReplyManager
 * has a replay pending, builds the scene, then SetReply swaps the battle UI for the replay panel.
 */
using UnityEngine;

public class ReplyStarter : MonoBehaviour
{
	public ReplyUI replyInformation;
	public GameObject battleUI;
	public static ReplyStarter Instance;

	void Start()
	{
		Instance = this;
		if (SingletonMonoBehaviour<ReplyManager>.Instance.reply)
		{
			SingletonMonoBehaviour<ReplyManager>.Instance.BuildScene(SingletonMonoBehaviour<UserData>.Instance.gamestateNode);
			// The tutorial path never reaches SetReply, so the UI swap is done here.
			if(SingletonMonoBehaviour<ReplyManager>.Instance.battleForTutorial)
			{
				battleUI.SetActive(false);
				replyInformation.gameObject.SetActive(true);
			}
		}
	}

	public void SetReply(ReplyData data)
	{
		battleUI.SetActive(false);
		replyInformation.gameObject.SetActive(true);
        replyInformation.SetReplyTexts(data);
	}

	void OnApplicationQuit()
	{
		// Quitting during the "GonaBattle" tutorial step marks that step complete.
		if(SingletonMonoBehaviour<TutorialManager>.Instance && SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "GonaBattle")
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("GonaBattle");
		}
	}
}
