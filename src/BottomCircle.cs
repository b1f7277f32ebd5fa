/*
 * Sets the size of a circle sprite and of an optional inner blind-spot sprite, and keeps the
 * animator's isShown flag in step with whether the component is enabled.
 */
using UnityEngine;

public class BottomCircle : MonoBehaviour
{
    [SerializeField] private Transform textureTransform;
    [SerializeField] private Transform blindSpotTransform;
    [SerializeField] private Animator circleAnimator;

    public void SetSize(float size, float blindSpotSize)
    {
        textureTransform.localScale = new Vector3(size, size, 1.0f);
        if (blindSpotSize > 0.0f && blindSpotTransform)
        {
            // The blind-spot scale is a ratio to size: size 4 with a blind spot of 2 gives 0.5. A
            // zero or negative blind spot leaves its scale unchanged.
            float value = blindSpotSize/size;
            blindSpotTransform.localScale = new Vector3( value, value, 1.0f);
        }
    }

    private void OnEnable()
    {
        circleAnimator.SetBool( "isShown", true);
    }

    private void OnDisable()
    {
        circleAnimator.SetBool( "isShown", false);
    }
}
