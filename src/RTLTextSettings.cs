/*
 * Per-text options read by RTLMirror.TextAligment to skip or invert alignment changes.
 */
using UnityEngine;

class RTLTextSettings : MonoBehaviour
{
    public bool ignoreRTLAlligmentChange;
    public bool ignoreLTRAlligmentChange;
    public bool mirrorAlligment;
}
