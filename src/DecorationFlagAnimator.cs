/*
 * Adds an animated flag to a decoration. When the decoration reports a loaded texture, the handler
 * copies the renderer's main texture, clears a fixed rectangle of the copy to transparent and
 * assigns the copy back. It then creates a plane beside the decoration's mesh, textured with the
 * supplied animation texture and the flag shader, and placed by the serialized rotation, scale and
 * position.
 */
using UnityEngine;

public class DecorationFlagAnimator : MonoBehaviour
{
    private const int FULL_TEX_WIDTH = 122;
    private const int FULL_TEX_HEIGHT = 192;
    private const int FLAG_TEX_X = 22;
    private const int FLAG_TEX_Y = 0;
    private const int FLAG_TEX_WIDTH = 100;
    private const int FLAG_TEX_HEIGHT = 105;

    [SerializeField]
    private Decoration _decoration;

    [SerializeField]
    private Shader _flagShader;

    [SerializeField] 
    private Vector3 _flagPosition;
    [SerializeField]
    private Vector3 _flagScale;
    [SerializeField]
    private Vector3 _flagRotation;

    private GameObject _flagObject;

    private void Awake()
    {
        // Without an assigned decoration the handler is never attached and no flag is created.
        if (_decoration != null)
        {
            _decoration.ResourceLoadedEvent += OnTextureLoaded;
        }
    }

    private void OnTextureLoaded(MeshRenderer renderer, Texture animTex)
    {
        // The main texture must be a readable Texture2D, since GetPixels on a non-readable texture
        // throws.
        Texture2D flagTex = renderer.material.GetTexture("_MainTex") as Texture2D;
        if (flagTex == null)
        {
            return;
        }

        Color[] pixels = flagTex.GetPixels();
        // The pixel edits below go into this copy, not into flagTex itself.
        Texture2D result = new Texture2D(flagTex.width, flagTex.height);
        result.SetPixels(pixels);
        result.Apply();

        RenderTexture rtextureTmp = new RenderTexture(
            result.width, result.height, 16, // with depth buffer
            RenderTextureFormat.ARGB32);
        rtextureTmp.Create();

        Graphics.Blit(result, rtextureTmp);

        RenderTexture.active = rtextureTmp;

        Color clearColor = new Color(0, 0, 0, 0);

        // Clears x from 22 to 121 and y from 87 (105 minus 18) to 191; these bounds come from the
        // constants, not from the texture's own size.
        for (int x = FLAG_TEX_X; x < FULL_TEX_WIDTH; x++)
        {
            for (int y = FLAG_TEX_HEIGHT - 18; y < FULL_TEX_HEIGHT; y++)
            {
                Color color = ((x & y) != 0 ? Color.white : Color.grey);
                result.SetPixel(x, y, clearColor);
            }
        }

        result.Apply();

        RenderTexture.active = null;
        rtextureTmp.Release();
        Object.Destroy(rtextureTmp);

        renderer.material.mainTexture = result;

        // A later load replaces the plane of the one before.
        if (_flagObject != null)
            Object.Destroy(_flagObject);
        // The plane shares the parent of the decoration's renderer; rotation is set in world
        // space, while scale and position are local.
        GameObject flagObject = _flagObject = GameObject.CreatePrimitive(PrimitiveType.Plane);
        Material newMaterial = new Material(ScriptableSingleton<UnitsSettings>.Instance.DefaultMaterial);
        newMaterial.mainTexture = animTex;
        newMaterial.shader = _flagShader;

        flagObject.GetComponent<Renderer>().material = newMaterial;
        
        flagObject.transform.parent = renderer.gameObject.transform.parent;

        flagObject.transform.eulerAngles = _flagRotation;
        flagObject.transform.localScale = _flagScale;
        flagObject.transform.localPosition = _flagPosition;
    }

    /// <summary>
    /// Detaches OnTextureLoaded from the decoration's event.
    /// </summary>
    private void Destroy()
    {
        if (_decoration != null)
        {
            _decoration.ResourceLoadedEvent -= OnTextureLoaded;
        }
    }
}
