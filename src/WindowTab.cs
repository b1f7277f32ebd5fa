/*
 * A tab in a Unity window: selecting it shows the tab's own content object and switches its header
 * to the selected look, and unselecting hides the content and restores the unselected look. Enable
 * and Disable toggle the whole header separately from that state. The label setters write one
 * localized key into both header labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowTab : MonoBehaviour
{
    public GameObject tabHeaderSelected;
    public GameObject tabHeaderUnselected;
    public GameObject tabHeader;
    public Text tabHeaderSelectedLabel;
    public Text tabHeaderUnSelectedLabel;

    /// <summary>
    /// Select and Unselect always set the two header variants to opposite states, so only one
    /// header look is active at a time.
    /// </summary>
    public virtual void Select()
    {
        Show();
        tabHeaderSelected.gameObject.SetActive(true);
        tabHeaderUnselected.gameObject.SetActive(false);
    }



    public virtual void Unselect()
    {
        Hide();
        tabHeaderSelected.gameObject.SetActive(false);
        tabHeaderUnselected.gameObject.SetActive(true);
    }


    /// <summary>
    /// Only the header is hidden, so the content's visibility and the selected or unselected header
    /// state stay as they were.
    /// </summary>
    public virtual void Disable()
    {
        tabHeader.gameObject.SetActive(false);
    }


    public virtual void Enable()
    {
        tabHeader.gameObject.SetActive(true);
    }



    public virtual void Show()
    {
        this.gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both labels get the same key, so the text stays the same when the header switches between
    /// its selected and unselected variants.
    /// </summary>
    public void SetViewClanText()
    {
        Utility.SetLocalizeText(tabHeaderSelectedLabel, "clandialog.tabheader.viewclan");
        Utility.SetLocalizeText(tabHeaderUnSelectedLabel, "clandialog.tabheader.viewclan");
    }

    public void SetMyClanText()
    {
        Utility.SetLocalizeText(tabHeaderSelectedLabel, "Clan.My");
        Utility.SetLocalizeText(tabHeaderUnSelectedLabel, "Clan.My");
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; it does nothing here
    /// but can be overridden.
    /// </summary>
    public virtual void Reset() { }
}
