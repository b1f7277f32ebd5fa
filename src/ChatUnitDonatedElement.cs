/*
 * Shows one unit type in the donation popup with a count of the player's units of that type, and
 * donates one unit per click. OnEnable counts the matching entries in
 * ElementRegistrator.Instance.activeUnits and greys the button when there are none. OnClickButton
 * reads a per-request counter from PlayerPrefs, asks the server to take one unit, and on success
 * removes that unit locally, advances the request's progress and stores the new counter.
 * CheckHaveSpace greys the button when the request has less room left than one unit needs, and
 * hides the popup once the request is full. Every step reads the popup's LastMSG when it is set
 * and LastClanMember otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class ChatUnitDonatedElement : MonoBehaviour
{
	[SerializeField]
	private ChatPopupDonateUnits _chatPopup;

	public EUnitTypeID						type;
	public Material							grayscale;
	public Button							button;
	public Image							bg;
	public Image							unitIcon;
	public Text								countText;
	
	int								count;
	/// <summary>
	/// Camp space one unit of this type takes. OnEnable copies it from the first listed unit, so it
	/// keeps its earlier value (0 at first) when the player has none.
	/// </summary>
	int								campSize;

	void OnEnable()
	{
		count = 0;
		foreach (KeyValuePair<EUnitTypeID, List<Unit>> element in ElementRegistrator.Instance.activeUnits)
		{
			if(element.Key == type && element.Value.Count > 0)
			{
				campSize = element.Value[0].UnitData.SizeInCamp;
				// Adds one per list entry, so count ends equal to the matching list's Count.
				for(int i = 0; i < element.Value.Count; i++)
				{
					count++;
				}
			}
		}
		unitIcon.sprite = ScriptableSingleton<UnitsSettings>.Instance.GetSmallIcon(type,UserData.isNinjaFaction);
		countText.text = "x" + count;
		if(count == 0)
		{
			bg.material = grayscale;
			unitIcon.material = grayscale;
			button.interactable = false;
		}
		else
		{
			// A null material puts the default UI material back, which removes the grey look.
			bg.material = null;
			unitIcon.material = null;
			button.interactable = true;
		}
		// Runs after the count check so that a request without enough room can grey a button the
		// count check just enabled.
		CheckHaveSpace();
	}

	public void OnClickButton()
	{
		int donatedCount = 0;
		// PlayerPrefs key is "chat" plus the request id. GetInt returns 0 for a missing key, so a
		// new request starts at zero donations.
		if(_chatPopup.LastMSG != null)
			donatedCount = PlayerPrefs.GetInt("chat"+_chatPopup.LastMSG.chatMessage.message_id);
		else
			donatedCount = PlayerPrefs.GetInt("chat"+_chatPopup.LastClanMember.user.donationRequest.id);
		// Caps donations from this device at 5 per request. For example, a stored 4 allows one
		// more click, after which 5 is saved on the chat-message path.
		if(count > 0 && donatedCount < 5)
		{
			int user_id = _chatPopup.LastMSG != null ? _chatPopup.LastMSG.chatMessage.user_id : _chatPopup.LastClanMember.user.donationRequest.id;
			// The callback gets an error code (0 means success) and the UnitID of the unit the
			// server took.
			ClientServerManager.Instance.DonateTroop((int)type,1,user_id,delegate(int error, int id) 
                {
					if(error == 0)
					{
						// tmp starts as a fresh Unit, so later lines still hold a reference when
						// no UnitID matches. The break leaves only the inner loop over one type's
						// list.
						Unit tmp = new Unit();
						foreach(KeyValuePair<EUnitTypeID, List<Unit>> element in ElementRegistrator.Instance.activeUnits)
						{
							for(int i = 0; i < ElementRegistrator.Instance.activeUnits[element.Key].Count; i++)
							{
								if(ElementRegistrator.Instance.activeUnits[element.Key][i].UnitData.UnitID == id)
								{
									tmp = ElementRegistrator.Instance.activeUnits[element.Key][i];
									break;
								}
							}
						}
						UnitsSpawner.Instance.RemoveUnitByID(type,id);
						if(_chatPopup.LastMSG != null)
							_chatPopup.LastMSG.UpdateSlider(tmp.UnitData.SizeInCamp);
						else
							_chatPopup.LastClanMember.UpdateDonation(campSize);
						if(ElementRegistrator.Instance.activeUnits.ContainsKey(type) && ElementRegistrator.Instance.activeUnits[type].Count > 0)
							ElementRegistrator.Instance.activeUnits[type].Remove(tmp);
						if(tmp != null && tmp.gameObject != null)
							Destroy(tmp.gameObject);
						// The local count is decremented here rather than recounted, and the
						// button greys out when it reaches 0.
						count--;
						if(count == 0)
						{
							bg.material = grayscale;
							unitIcon.material = grayscale;
							button.interactable = false;
						}
						countText.text = "x" + count;
						donatedCount++;
						// The new counter is saved only on the chat-message path.
						if(_chatPopup.LastMSG != null)
						{
							PlayerPrefs.SetInt("chat"+_chatPopup.LastMSG.chatMessage.message_id, donatedCount);
							_chatPopup.LastMSG.CheckDonatedCount();
						}
					}
				});
			// Runs as soon as the request is sent, before the callback, so it sees the progress
			// values from before this donation.
			CheckHaveSpace();
		}
	}

	private void CheckHaveSpace()
	{
		if(_chatPopup.LastMSG != null)
		{
			// Room left is total minus donated. For example, 20 − 17 = 3 is less than a campSize
			// of 5, so the button greys out.
			if(_chatPopup.LastMSG.chatMessage.donated_total - _chatPopup.LastMSG.chatMessage.donated_units < campSize)
			{
				bg.material = grayscale;
				unitIcon.material = grayscale;
				button.interactable = false;
			}
			if(_chatPopup.LastMSG.chatMessage.donated_units >= _chatPopup.LastMSG.chatMessage.donated_total)
			{
				_chatPopup.gameObject.SetActive(false);
			}
		}
		else
		{
			if(_chatPopup.LastClanMember.user.donationRequest.donatedTotal - _chatPopup.LastClanMember.user.donationRequest.donatedCurrent < campSize)
			{
				bg.material = grayscale;
				unitIcon.material = grayscale;
				button.interactable = false;
			}
			if(_chatPopup.LastClanMember.user.donationRequest.donatedCurrent >= _chatPopup.LastClanMember.user.donationRequest.donatedTotal)
			{
				_chatPopup.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Puts the row into the same grey, non-interactive state without any checks.
	/// </summary>
	public void DisableIcon()
	{
		bg.material = grayscale;
		unitIcon.material = grayscale;
		button.interactable = false;
	}
}
