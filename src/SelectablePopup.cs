/*
 * Stores the chosen location id and copies its name into three labels; the instance that awoke
 * last is reachable through Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectablePopup : MonoBehaviour
{
    public int selectable;
    public Text locationName;
    public Text locationNameInTab;
    public Text locationNameEditTab;
    public static SelectablePopup Instance;
    void Awake()
    {
        Instance = this;
    }

    public void Select(int id, string text)
    {
        selectable = id;
        Utility.SetValueText(locationNameInTab, text);
        Utility.SetValueText(locationName, text);
        Utility.SetValueText(locationNameEditTab, text);
    }
}
