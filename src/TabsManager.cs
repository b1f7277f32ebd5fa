/*
 * Activates one tab at a time, by index or by object; an index or object not found in tabs leaves
 * every tab inactive. Enabling the object resets the view to dafaultTabIndex.
 */
using UnityEngine;

public class TabsManager : MonoBehaviour
{
    public GameObject[] tabs;
    public int dafaultTabIndex;

     void OnEnable()
    {
        ShowTab(dafaultTabIndex);
    }

    public void ShowTab(int index)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            if (i == index) tabs[i].SetActive(true);
            else tabs[i].SetActive(false);
        }
    }

    public void ShowTab(GameObject tab)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            if (tabs[i] == tab)
                tabs[i].SetActive(true);
            else tabs[i].SetActive(false);
        }
    }

}
