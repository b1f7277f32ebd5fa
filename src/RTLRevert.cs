/*
 * Supplies a per-object factor that RTLMirror multiplies into the mirrored X scale, picking the
 * body value for the linked mirror's current direction. Reading RTLValue also gathers child Texts
 * again, realigns them through the mirror and sets their X scale to the text value for that
 * direction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RTLRevert : MonoBehaviour
{
    [SerializeField]
    private RTLMirror _rtlMirror;
    [SerializeField]
    private Text[] _texts;
    [SerializeField]
    private float _rTLValueTextNormal = 1f;
    [SerializeField]
    private float _rTLValueTextRevert = 1f;
    [SerializeField]
    private float _rTLValueBodyNormal = 1f;
    [SerializeField]
    private float _rTLValueBodyRevert = 1f;

    public float RTLValue
    {
        get
        {
            // Without a mirror it logs a stack trace and returns 1, so the mirrored scale is left
            // as is.
            if (_rtlMirror == null)
            {
                Log.Error("Revert on gameObject " + gameObject.name + " don't have mirror !!!\n" + Environment.StackTrace);
                return 1f;
            }

            _texts = GetComponentsInChildren<Text>(true);

            foreach (Text text in _texts)
            {
                _rtlMirror.TextAligment(text, _rtlMirror.IsRTLNow);
                text.rectTransform.LocalScaleX(_rtlMirror.IsRTLNow ? _rTLValueTextRevert : _rTLValueTextNormal);
            }

            return _rtlMirror.IsRTLNow ? _rTLValueBodyRevert : _rTLValueBodyNormal;
        }
    }
}
