/*
 * Sets the tab's Title text from the localization key KeyLanguage when the tab awakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatTab : CTab
{
    [SerializeField]
    Text        Title;

    [SerializeField]
    string      KeyLanguage;

    void Awake()
    {
        Utility.SetLocalizeText(Title, KeyLanguage);
    }

}
