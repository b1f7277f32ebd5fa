/*
 * Tracks donation taps per unit and shows donation progress in a popup. Tap counts are kept in a
 * dictionary keyed by the unit id as a string. SetFields shows the donation totals on the slider
 * and text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChatPopupDonateUnits : ChatPopup
{
    /// <summary>
    /// Created in Start and cleared by SendDonated.
    /// </summary>
    Dictionary<string, int> donatedUnits;

    public List<ChatUnitDonatedElement> donateElements;
    public Slider donateSlider;
    public Text donateCountText;
    public Text donateDescText;

    void Start()
    {
        donatedUnits = new Dictionary<string, int>();
    }

    /// <summary>
    /// Only empties the tap counts. Nothing is sent from here.
    /// </summary>
    public void SendDonated()
    {
        if (donatedUnits.Count > 0)
        {
            donatedUnits.Clear();
        }
    }

    public void DisableDonateItems()
    {
        for (int i = 0; i < donateElements.Count; i++)
        {
            donateElements[i].DisableIcon();
        }
    }

    #region UI button callbacks

    /// <summary>
    /// Each tap adds one to the unit's count. For example, tapping unit 7 twice leaves "7" → 2.
    /// </summary>
    public void OnDonateUnitClickUI(int unitID)
    {
        int count = 0;
        if (donatedUnits.TryGetValue(unitID.ToString(), out count))
        {
            count++;
            donatedUnits[unitID.ToString()] = count;
            
        }
        else
        {
            donatedUnits.Add(unitID.ToString(), 1);
        }
    }


    /// <summary>
    /// The slider spans 0 to donatedTotal, and the text shows current out of total. For example, 3
    /// and 10 give a half-filled-to-30% bar and the localized progress string formatted with 3 and
    /// 10.
    /// </summary>
    public void SetFields(DonationData data)
    {
        donateSlider.maxValue = data.donatedTotal;
        donateSlider.minValue = 0;
        donateSlider.value = data.donatedCurrent;

        donateCountText.text = LanguageController.ArabicStringFormat(SingletonMonoBehaviour<LanguageController>.Instance.GetString("Chat.DonateProgress"),
                                                               data.donatedCurrent, data.donatedTotal);
        donateDescText.text = data.message;
    }
    #endregion
}
