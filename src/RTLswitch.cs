/*
 * Registers this object with LanguageController as shown only for left-to-right text or only for
 * right-to-left text. When both flags are set, or neither is, nothing is registered.
 */
using UnityEngine;

public class RTLswitch : MonoBehaviour {
    
    public bool ActiveOnRTL;
    public bool ActiveOnLTR = true;

    void Awake()
    {
        if (ActiveOnLTR && ActiveOnRTL)
        {
            return;
        }
        if (ActiveOnLTR)
        {
            LanguageController.Instance.attachActiveOnLTR(gameObject);
        }

        if (ActiveOnRTL)
        {
            LanguageController.Instance.attachActiveOnRTL(gameObject);
        }
    }
    void OnDestroy()
    {
    }
}
