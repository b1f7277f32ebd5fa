/*
 * Mirrors a UI subtree for right-to-left languages by setting the X scale of the root, of each
 * collected Text and of each RTLRevert to -BaseScale for RTL and to BaseScale otherwise. Texts
 * also get their alignment changed and, while LanguageController reports RTL, their digits passed
 * through GetArabicIndicNumerals. Awake applies the current language before Start runs Collect, so
 * that first pass works on the arrays set in the inspector. RTLRevert multiplies in its own
 * factor, and RTLTextSettings can skip or invert the alignment change for a single text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RTLMirror : MonoBehaviour
{
    public bool IsRTLNow;
    /// <summary>
    /// Read only in Start; while false, Start runs Collect.
    /// </summary>
    public bool IsNowCollected;
    [SerializeField]
    private GameObject _rootObject;
    [SerializeField]
    private Text[] _texts;
    [SerializeField]
    private RTLRevert[] _reverts;
    [SerializeField]
    private bool _noRecollect;

    [SerializeField]
    private bool _revertBody = true;
    [SerializeField]
    private bool _leftRigthLabel = true;
    public float BaseScale = 1;
    /// <summary>
    /// Texts already swapped in full-check mode; a repeated RTL call on the same text is skipped so
    /// it is not swapped back. Entries are never removed.
    /// </summary>
    private readonly HashSet<Text> _swappedTexts = new HashSet<Text>();

    void Awake()
    {
        if (SingletonMonoBehaviour<LanguageController>.Instance != null)
        {
            RTLState(LanguageController.IsRTL);
        }
    }

    void Start()
    {
        if (!IsNowCollected)
        {
            Collect();
        }
    }

    public void Collect()
    {
        // With _noRecollect the inspector-assigned arrays are kept unchanged.
        if (_noRecollect) { return; }
        if (_rootObject != null)
        {
            // GetComponentsInChildren(true) includes inactive children and the root object itself.
            _reverts = _rootObject.GetComponentsInChildren<RTLRevert>(true);
            _texts = _rootObject.GetComponentsInChildren<Text>(true);
        }
    }

    public virtual void RTLState(bool isRTL = false)
    {
        IsRTLNow = isRTL;
        // With BaseScale 1 this gives -1 for RTL and 1 for LTR.
        float scale = isRTL ? -BaseScale : BaseScale;

        if (_rootObject != null && _revertBody)
        {
            _rootObject.transform.LocalScaleX(scale);
        }
        if (_texts != null)
        {
            foreach (Text text in _texts)
            {
                TextAligment(text, isRTL);
                text.rectTransform.LocalScaleX(scale);
            }
        }
        if (_reverts != null)
        {
            foreach (RTLRevert revert in _reverts)
            {
                // A revert whose RTLValue is -1 ends at 1 under RTL, undoing the mirror for its
                // subtree; reading RTLValue also realigns that revert's texts.
                revert.gameObject.transform.LocalScaleX(scale * revert.RTLValue);
            }
        }
    }

    void TextAligmentLR(Text component, bool isrtl)
    {
        // Left/right mode ignores the current side: an RTL call forces Right, an LTR call forces
        // Left, and the fallback branch turns UpperLeft or UpperRight into the matching upper
        // anchor.
        if (component.alignment == TextAnchor.MiddleLeft || component.alignment == TextAnchor.MiddleRight)
        {
            component.alignment = isrtl ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
            return;
        }

        if (component.alignment == TextAnchor.LowerLeft || component.alignment == TextAnchor.LowerRight)
        {
            component.alignment = isrtl ? TextAnchor.LowerRight : TextAnchor.LowerLeft;
            return;
        }

        component.alignment = isrtl ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
    }

    public void TextAligment(Text component, bool isrtl)
    {
        // Digit conversion follows the global language, not isrtl, and runs before the opt-out
        // checks, so even opted-out texts are converted.
        if (SingletonMonoBehaviour<LanguageController>.Instance != null && LanguageController.IsRTL)
        {
            component.text = LanguageController.GetArabicIndicNumerals(component.text);
        }

        RTLTextSettings rtlsettings = component.GetComponent<RTLTextSettings>();
        if (rtlsettings != null)
        {
            if ((!isrtl && rtlsettings.ignoreLTRAlligmentChange) ||
                (isrtl && rtlsettings.ignoreRTLAlligmentChange))
            {
                return;
            }
        }

        // Inverting the side makes an RTL call align the text as for LTR, and an LTR call as for
        // RTL.
        if(rtlsettings != null && rtlsettings.mirrorAlligment)
        {
            isrtl = !isrtl;
        }

        // Centered anchors need no change in either direction.
        if (component.alignment == TextAnchor.MiddleCenter ||
            component.alignment == TextAnchor.LowerCenter ||
            component.alignment == TextAnchor.UpperCenter)
        {
            return;
        }

        if (_leftRigthLabel)
        {
            TextAligmentLR(component, isrtl);
        }
        else
        {
            TextAligmentFullCheck(component, isrtl);
        }
    }

    void TextAligmentFullCheck(Text component, bool isrtl)
    {
        if (SingletonMonoBehaviour<LanguageController>.Instance != null && LanguageController.IsRTL)
        {
            component.text = LanguageController.GetArabicIndicNumerals(component.text);
        }

        // Full-check mode swaps left and right relative to the current anchor and only for RTL, so
        // LTR calls leave alignment as it is.
        if (isrtl && !_swappedTexts.Add(component))
            return;

        if (component.alignment == TextAnchor.MiddleLeft ||
            component.alignment == TextAnchor.MiddleRight)
        {
            if (isrtl)
                component.alignment = component.alignment == TextAnchor.MiddleLeft ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
            return;
        }

        if (component.alignment == TextAnchor.LowerLeft ||
            component.alignment == TextAnchor.LowerRight)
        {
            if (isrtl)
                component.alignment = component.alignment == TextAnchor.LowerLeft ? TextAnchor.LowerRight : TextAnchor.LowerLeft;
            return;
        }
        // Only upper anchors reach here, because TextAligment returns early for centered ones.
        if (isrtl)
            component.alignment = component.alignment == TextAnchor.UpperLeft ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
    }
}
