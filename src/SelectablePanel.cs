/*
 * Steps through a list of options with wrap-around and shows the current one in Title, either as a
 * number or as a localized string.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelectablePanel : MonoBehaviour
{
    public bool IsNumbers;
    public List<string> Options;
    public Text Title;
    public int CurrentSelectedValue;

    public string CurrentSelectedContent
    {
        get
        {
            return Options[CurrentSelectedValue];
        }
    }

    /// <summary>
    /// Applies the serialized starting index once the object starts.
    /// </summary>
    void Start()
    {
        Setup(CurrentSelectedValue);
    }

    public void RefreshValue()
    {
        // Numeric options are shown as written, or as Arabic-Indic numerals for right-to-left
        // languages. Other options are used as localization keys.
        if (IsNumbers)
        {
            if (Title != null)
            {
                Title.text = LanguageController.IsRTL ? LanguageController.GetArabicIndicNumerals(CurrentSelectedContent) : CurrentSelectedContent.ToString();
            }
        }
        else
        {
            if (Title != null)
            {
                Utility.SetValueText(Title, SingletonMonoBehaviour<LanguageController>.Instance.GetString(CurrentSelectedContent));
            }
        }
    }

    public void Next()
    { 
        // Wraps at both ends: with 3 options, Next from 2 goes to 0 and Previous from 0 goes to 2.
        if(CurrentSelectedValue + 1 >= Options.Count)
        {
            CurrentSelectedValue = 0;
        }
        else
        {
            CurrentSelectedValue++;
        }
        RefreshValue();
    }

    public void Previous()
    {
        if (CurrentSelectedValue == 0)
        {
            CurrentSelectedValue = Options.Count-1 ;
        }
        else
        {
            CurrentSelectedValue--;
        }
        RefreshValue();
    }

    public void Setup(int value)
    {
        this.CurrentSelectedValue = value;
        RefreshValue();
    }

}
