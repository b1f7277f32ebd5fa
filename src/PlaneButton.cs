/*
 * Acts as a clickable button made of a textured mesh. Enabled or disabled state is shown by
 * swapping the material texture. Click raises onClick only when a handler exists, the button is
 * enabled and no visit is in progress. Hower shrinks the button for one frame and enlarges its
 * collider to match, and a coroutine then restores both at the end of the frame.
 */
using UnityEngine;
using System;
using System.Collections;

public class PlaneButton : MonoBehaviour
{
    public bool IsEnable { get; private set; }

    public event Action onClick;

    public Texture2D normalSprite;
    public Texture2D disableSprite;

    public Renderer iconRenderer;
    public BoxCollider collider;

    private MeshRenderer _renderer;
    private Transform myTransform;

    private Vector3 normalScale;
    private Vector3 hoverScale;

    private Vector3 normalColliderSize;
    private Vector3 hoverColliderSize;

    /// <summary>
    /// Tracks the red state separately from IsEnable, so repeated SetRedColor calls with the same
    /// value do nothing.
    /// </summary>
    private bool buttonsAreRed = false;

    private void Awake()
    {
        IsEnable = true;
        myTransform = transform;
        // The texture is only set on the first lookup. A renderer found earlier by SetRedColor
        // keeps its current texture.
        if (_renderer == null)
        {
            _renderer = GetComponent<MeshRenderer>();
            _renderer.material.mainTexture = normalSprite;
        }
        // The high sorting order draws the button above other renderers.
        _renderer.sortingOrder = 10000;

        normalScale = myTransform.localScale;
        hoverScale = normalScale * 0.85f;

        normalColliderSize = collider.size;
        // The collider grows by the inverse of the shrink, so its world size stays the same: 0.85
        // × (size / 0.85) = size.
        hoverColliderSize = normalColliderSize / 0.85f;
    }

    public void SetDisable()
    {
        if (IsEnable)
        {
            // Calls made before Awake run it here. Awake resets IsEnable to true, which the next
            // line then overrides.
            if (_renderer == null)
            {
                Awake();
            }
            IsEnable = false;
            _renderer.material.mainTexture = disableSprite;
        }
    }

    public void SetEnable()
    {
        if (!IsEnable)
        {
            if (_renderer == null)
            {
                Awake();
            }
            IsEnable = true;
            _renderer.material.mainTexture = normalSprite;
        }
    }

    public void SetRedColor(bool state)
    {
        if (buttonsAreRed == state) return;

        if (_renderer == null)
        {
            _renderer = GetComponent<MeshRenderer>();
        }

        // The red state uses the disabled texture and also blocks clicks through IsEnable.
        if (state)
        {
            _renderer.material.mainTexture = disableSprite;
            IsEnable = false;
        }
        else
        {
            _renderer.material.mainTexture = normalSprite;
            IsEnable = true;
        }

        buttonsAreRed = state;
    }

    public void Click()
    {
        if (onClick == null) return;
        if (!IsEnable) return;
        if (VisitManager.Instance.isVisiting) return;

        onClick();
    }

    public void Hower()
    {
        myTransform.localScale = hoverScale;
        collider.size = hoverColliderSize;

        // The hover look lasts one frame unless Hower is called again on the next frame.
        StartCoroutine(EWaitForEndFrame());
    }

    IEnumerator EWaitForEndFrame()
    {
        yield return new WaitForEndOfFrame();
        myTransform.localScale = normalScale;
        collider.size = normalColliderSize;
    }
}
