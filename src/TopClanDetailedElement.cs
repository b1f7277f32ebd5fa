/*
 * Holds one row's count text and icon image, passing a count value through Utility.SetValueText
 * and assigning a sprite directly.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TopClanDetailedElement : MonoBehaviour {
    public int Position;
    public Text Count;
    public Image Icon;
    public TopClanDetailedElement() {
    }
    public void SetCount(object val) {
        Utility.SetValueText(Count, val);
    }
    public void SetIcon(UnityEngine.Sprite val) {
        Icon.sprite = val;
    }
}
