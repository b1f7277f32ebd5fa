/*
 * One entry in the attack or defence log. Setup copies a UserFightData into the texts, flag, stars
 * and win or loss visuals, and keeps the data and fight id for later calls. SetupUsedItems adds a
 * cell for each unit and each spell used. SendReply posts the fight id to clan chat, ReplyOnClick
 * fetches the replay and loads it, and OnRevengeButton looks up the opponent and, if found, loads
 * the war scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class InboxElement : MonoBehaviour
{
	public Text ShareReplay;
	public Text Replay;
	public Text Revenge;
	public Text WinText;
	public Text LostText;

	public Text opponentName;
	public Text opponentClanName;
	public Text opponentTrophies;
	public Text timeText;
	public Text ratingDelta;
	public Text goldStolenText;
	public Text oilStolenText;
	public Text fightProgress;
	
	public GameObject winBG;
	public GameObject lostBG;
	public GameObject winText;
	public GameObject lostText;
	
	public GameObject[] starsBG;
	public GameObject[] starsFG;
	public GameObject flagContainer;
	public GameObject itemsContainer;

	public QuaravelUserAvatar quaravelAvatar;

	public ClanCastleFlag _flag;
	public Button revenge;
	private int id;
	public int opponentId;
	public NestedScrollRect scroll;
	[SerializeField] private GameObject unitCellPrefab;
	/// <summary>
	/// Kept by Setup so that SetupUsedItems can read the units and spells.
	/// </summary>
	private UserFightData data;


	public void Setup(UserFightData data) {
		this.data = data;
		opponentId = data.opponentId;
		// The fight id reused by SendReply and ReplyOnClick.
		id = data.id;

		quaravelAvatar.SetDefaultAvatar();
		quaravelAvatar.UpdateQuaravelAvatar(data.opponentPalringId);

		Utility.SetValueText(timeText, Helper.CovertTimeFromSecond(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - data.timestamp));

		Utility.SetValueText(goldStolenText, data.goldGrabbed);
		Utility.SetValueText(oilStolenText, data.elixirGrabbed);
		opponentName.text = data.OpponentName;
		Utility.SetValueText(opponentTrophies, data.opponentTrophies);

		// Clan name and flag appear only for a positive clan id, and the flag always uses the
		// pirate flag info.
		if (data.opponentClanId > 0) {
			opponentClanName.text = data.opponentClanName;
			_flag.Set(data.opponentClanEmblemShape, data.opponentClanEmblemImage, data.opponentClanEmblemBack, BaseWindow.Instance.PirateFlagInfo);
		} else {
			opponentClanName.gameObject.SetActive(false);
			flagContainer.SetActive(false);
		}

		// Example: an attack with 2 stars is a win; a defence with 0 stars is a win for the player
		// as defender; a defence with 1 star is a loss.
		bool hasWon = (data.Stars > 0 && data.isAttack) || (data.Stars == 0 && !data.isAttack);

		// The absolute value is used because the sign comes from choosing the plus or minus format
		// key.
		ratingDelta.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat(hasWon ? "plusvalue" : "minusvalue", Mathf.Abs(data.ratingDelta));
		winBG.SetActive(hasWon);
		winText.SetActive(hasWon);
		lostBG.SetActive(!hasWon);
		lostText.SetActive(!hasWon);

		fightProgress.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("valuepercents", data.fightProgress);

		// With Stars = 2 and three stars, indices 0 and 1 show the filled star and index 2 the
		// empty one; starsFG must be at least as long as starsBG.
		for (int i = 0; i < starsBG.Length; i++) {
			starsBG[i].SetActive(i + 1 > data.Stars);
			starsFG[i].SetActive(i + 1 <= data.Stars);
		}

		SetupUsedItems();

		// Revenge is hidden for the player's own attacks or once revenge is marked done, and Setup
		// never shows it again.
		if (data.isAttack || data.isRevangePerfomed == 1) {
			revenge.gameObject.SetActive(false);
		}

		WinText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(data.isAttack ? "events.element.winattack" : "events.element.win");
		LostText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(data.isAttack ? "events.element.lostattack" : "events.element.lost");
	}

	void SetupUsedItems() {
		foreach (var unit in data.units) {
			// Each unit and spell adds a new cell to itemsContainer, so running Setup twice on one
			// element adds the cells twice.
			var unitGO = Instantiate(unitCellPrefab);
			unitGO.Parent(itemsContainer);
			var unitCell = unitGO.GetComponent<InboxUnitCell>();
			// Units belong to the attacker: the player on attacks, the opponent on defences; the
			// flag is true when that faction is 0 (the opponent's comes in the server's numbering).
			var isAttackerNinja = data.isAttack ? SingletonMonoBehaviour<UserData>.Instance.faction == 0 : Helper.FactionServerToClient(data.opponentFaction) == 0;
			unitCell.SetupUnit(unit.unit_id, unit.count, isAttackerNinja);
		}

		foreach (var spell in data.spells) {
			var unitGO = Instantiate(unitCellPrefab);
			unitGO.Parent(itemsContainer);
			var unitCell = unitGO.GetComponent<InboxUnitCell>();
			unitCell.SetupSpell(spell.unit_id, spell.count);
		}
	}

	private void Start()
	{
		UpdateAllText();
	}
	
	public void SendReply()
	{
		// The chat message is a JSON object holding the fight id as a string under "replay_id";
		// the sent counter rises whenever the callback runs, without checking its error code.
		JSONClass who = new JSONClass();
		who.Add("replay_id", id.ToString());
		SingletonMonoBehaviour<ClientServerManager>.Instance.SendClanChat(who.ToString(), delegate(int e, List<ChatMessage> l)
		   {
			SingletonMonoBehaviour<UserData>.Instance.statistics.msgReplSentCount++;
		});
	}
	
	public void ReplyOnClick()
	{
		// The window closes and the replay loads only when a non-null replay comes back; otherwise
		// nothing visible happens.
		SingletonMonoBehaviour<ClientServerManager>.Instance.GetReplyById(id, delegate(ReplyData res)
		{
			if (res != null)
			{
				SingletonMonoBehaviour<UserData>.Instance.statistics.msgReplWatchCount++;
				WindowsManager.findInstance.CloseInBoxWindow();
				SingletonMonoBehaviour<ReplyManager>.Instance.LoadReply(res);
			}
		});
	}

	public void OnRevengeButton()  {
		// Without units for battle the window closes and the need-units prompt opens, and the
		// server is not called.
		if (SingletonMonoBehaviour<ElementRegistrator>.Instance.HasUnitsForBattle()) {
			SingletonMonoBehaviour<ClientServerManager>.Instance.FindConcreteOpponent(opponentId, delegate(int error) {
				if (error == 0) {
					WindowsManager.findInstance.CloseInBoxWindow();
					SingletonMonoBehaviour<WarController>.Instance.SetRevenge(true);
					LoadingCanvas.Instance.StartLoadingScene("WarScene", false, true);
					// The popup text is set after scene loading has started.
					WindowsManager.findInstance.popUpWindow.inputText.text = "Found. Wait!";
				} else {
					// Any nonzero error code is shown to the player as a number.
					WindowsManager.findInstance.popUpWindow.inputText.text = "Sorry #" + error.ToString();
				}
			});
		} else {
			WindowsManager.findInstance.CloseInBoxWindow();
			WindowsManager.findInstance.ShowNeedUnits();
		}
	}

	void UpdateAllText()
	{
		Revenge.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Events.Element.Revenge");
	}
	
}
