/*
 * Renders localised text and emojis on a Unity UI canvas by building two sibling mesh renderers
 * under a hidden "Scaler" child of the given RectTransform. The Scaler, FontRenderer and
 * EmojiRenderer objects are each resolved lazily, and are looked up again or recreated whenever
 * they are missing or no longer sit under _dynamicFontTransform. UpdateMeshDataForText and
 * UpdateMeshDataForEmoji turn quad vertex data into a mesh through AddDataToCanvasRenderer, or
 * hide and clear their object when they are given no vertices. Scale is applied to the Scaler so
 * that text and emojis grow together, and OnDestroy releases the meshes and removes the generated
 * hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Quaravel.Localisation
{
    /// <summary>
    /// Serializable so that the three GameObject references and the target transform persist when
    /// the holder is serialized; the renderers and meshes are not serialized and are rebuilt lazily
    /// afterwards.
    /// </summary>
    [System.Serializable]
    internal class CanvasDynamicFontRenderer : IDynamicFontRenderer
    {
        /// <summary>
        /// Only stores the target; no child objects are created until a property such as FontObject
        /// or Scale is first touched.
        /// </summary>
        public CanvasDynamicFontRenderer(RectTransform pDynamicFontTransform)
        {
            _dynamicFontTransform = pDynamicFontTransform;
        }

        /// <summary>
        /// Cached CanvasRenderer components that stay null until FontCanvasRenderer or
        /// EmojiCanvasRenderer first runs. Code that only clears checks these fields directly, so
        /// clearing never creates them.
        /// </summary>
        private CanvasRenderer _fontRenderer = null;
        private CanvasRenderer _emojiRenderer = null;

        [SerializeField]
        private GameObject _emojiObject = null;
        private GameObject EmojiObject
        {
            get
            {
                // A stored reference is dropped when it has been destroyed (Unity's null check) or
                // when it lies outside _dynamicFontTransform. It is then looked up under the
                // Scaler by name before a new child is made.
                if (_emojiObject == null || !_emojiObject.transform.IsChildOf(_dynamicFontTransform))
                {
                    _emojiObject = PositioningObject.FindChildByName("EmojiRenderer");

                    if (_emojiObject == null)
                    {
                        // The new child is stretched to fill the Scaler exactly, with anchors from
                        // 0 to 1 and zero offsets, so its rect always matches the Scaler's. It is
                        // also hidden from the hierarchy window.
                        _emojiObject = PositioningObject.AddChild("EmojiRenderer");
                        RectTransform rectTransform = _emojiObject.AddComponent<RectTransform>();
                        rectTransform.anchorMin = Vector2.zero;
                        rectTransform.anchorMax = Vector2.one;
                        rectTransform.offsetMin = Vector2.zero;
                        rectTransform.offsetMax = Vector2.zero;
                        rectTransform.hideFlags = HideFlags.HideInHierarchy;
                    }
                }
                return _emojiObject;
            }
        }

        [SerializeField]
        private GameObject _fontObject = null;
        private GameObject FontObject
        {
            get
            {
                // Same resolve-or-create rule as EmojiObject, using the name FontRenderer.
                if (_fontObject == null || !_fontObject.transform.IsChildOf(_dynamicFontTransform))
                {
                    _fontObject = PositioningObject.FindChildByName("FontRenderer");

                    if (_fontObject == null)
                    {
                        _fontObject = PositioningObject.AddChild("FontRenderer");
                        RectTransform rectTransform = _fontObject.AddComponent<RectTransform>();
                        rectTransform.anchorMin = Vector2.zero;
                        rectTransform.anchorMax = Vector2.one;
                        rectTransform.offsetMin = Vector2.zero;
                        rectTransform.offsetMax = Vector2.zero;
                        rectTransform.hideFlags = HideFlags.HideInHierarchy;
                    }
                }
                return _fontObject;
            }
        }

        [SerializeField]
        private GameObject _positioningObject = null;
        private GameObject PositioningObject 
        {
            get
            {
                // The Scaler is the root of the generated hierarchy and sits directly under
                // _dynamicFontTransform. Resolving either renderer child therefore resolves or
                // creates the Scaler first.
                if (_positioningObject == null || !_positioningObject.transform.IsChildOf(_dynamicFontTransform))
                {
                    _positioningObject = _dynamicFontTransform.gameObject.FindChildByName("Scaler");

                    if (_positioningObject == null)
                    {
                        // Stretched over the full target rect like its children; Scale later
                        // changes only its localScale.
                        _positioningObject = _dynamicFontTransform.gameObject.AddChild("Scaler");
                        RectTransform rectTransform = _positioningObject.AddComponent<RectTransform>();
                        rectTransform.anchorMin = Vector2.zero;
                        rectTransform.anchorMax = Vector2.one;
                        rectTransform.offsetMin = Vector2.zero;
                        rectTransform.offsetMax = Vector2.zero;
                        rectTransform.hideFlags = HideFlags.HideInHierarchy;
                    }
                }
                return _positioningObject;
            }
        }


        [SerializeField]
        private RectTransform _dynamicFontTransform = null;

        private Mesh _fontMesh = null;
        private Mesh _emojiMesh = null;

        /// <summary>
        /// Reused four-element buffer that is passed to VertexHelper.AddUIVertexQuad for each quad.
        /// It is allocated on first use and dropped by ClearMeshData.
        /// </summary>
        private UIVertex[] _vertexQuadArray;

        private Vector3 _scale = Vector3.one;

        /// <summary>
        /// Scratch list shared by the font path and the emoji path. AddDataToCanvasRenderer fills
        /// it and empties it again before returning.
        /// </summary>
        List<UIVertex> _vertexList = new List<UIVertex>();

        private CanvasRenderer FontCanvasRenderer
        {
            get
            {
                // Fetches the existing CanvasRenderer on FontObject or adds one. Reading this
                // property therefore also creates the FontRenderer and Scaler objects if they are
                // missing.
                if (_fontRenderer == null)
                {
                    _fontRenderer = FontObject.GetComponent<CanvasRenderer>();
                    _fontRenderer = _fontRenderer == null ? FontObject.AddComponent<CanvasRenderer>() : _fontRenderer;
                }
                return _fontRenderer;
            }
        }

        private CanvasRenderer EmojiCanvasRenderer
        {
            get
            {
                if (_emojiRenderer == null)
                {
                    _emojiRenderer = EmojiObject.GetComponent<CanvasRenderer>();
                    _emojiRenderer = _emojiRenderer == null ? EmojiObject.AddComponent<CanvasRenderer>() : _emojiRenderer;
                }
                return _emojiRenderer;
            }
        }

        public Transform DynamicFontTransform
        {
            get
            {
                return _dynamicFontTransform;
            }
            set
            {
                // A Transform that is not a RectTransform is stored as null.
                _dynamicFontTransform = value as RectTransform;
            }

        }

        public bool IsActive
        {
            get
            {
                // True when either child is active. Reading this property creates the child
                // objects if they do not exist yet.
                return FontObject.activeSelf || EmojiObject.activeSelf;
            }
            set
            {
                FontObject.SetActive(value);
                EmojiObject.SetActive(value);

                // On deactivation the renderers are cleared too, but only if they already exist,
                // so hiding never adds components.
                if (!value)
                {
                    if (_fontRenderer != null)
                    {
                        _fontRenderer.Clear();
                    }
                    if (_emojiRenderer != null)
                    {
                        _emojiRenderer.Clear();
                    }
                }
            }
        }

        public bool ContainsValidData
        {
            get
            {
                // Reports false only when a renderer exists, its object is active and its mesh is
                // null, for example once ClearMeshData has released the meshes while the objects
                // stayed active. Every other state counts as valid, including a renderer that was
                // never used.
                return
                    (_fontRenderer != null && FontObject.activeSelf && _fontMesh == null) ||
                    (_emojiRenderer != null && EmojiObject.activeSelf && _emojiMesh == null)
                    ? false : true;
            }
        }

        //Used to enlargen the font to best fit the resolution of the UI.
        public Vector3 Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
                // Scaling the Scaler rescales FontRenderer and EmojiRenderer as well, because both
                // are its children.
                PositioningObject.transform.localScale = _scale;
            }
        }

        public void UpdateMeshDataForText(List<Vector3> pVertices, List<int> pIndices, List<Vector2> pTexCoords, List<Color> pVertexColors)
        {
            // An empty vertex list hides the object and clears its renderer rather than drawing an
            // empty mesh. Non-empty data re-enables the object first.
            if (pVertices.Count > 0)
            {
                if (!FontObject.activeSelf)
                {
                    FontObject.SetActive(true);
                }

                if (_fontMesh == null)
                {
                    // The mesh is created once and reused on every update. HideAndDontSave keeps
                    // it out of the hierarchy and out of saved scenes, which is why ClearMeshData
                    // destroys it explicitly.
                    _fontMesh = new Mesh();
                    _fontMesh.hideFlags = HideFlags.HideAndDontSave;
                }

                AddDataToCanvasRenderer(FontCanvasRenderer, pVertices, pIndices, pTexCoords, pVertexColors, _fontMesh);
            }
            else if (FontObject.activeSelf)
            {
                FontObject.SetActive(false);
                if (_fontRenderer != null)
                {
                    _fontRenderer.Clear();
                }
            }
        }

        public void UpdateMeshDataForEmoji(List<Vector3> pVertices, List<int> pIndices, List<Vector2> pTexCoords, List<Color> pVertexColors)
        {
            // Same flow as UpdateMeshDataForText, using the emoji object, renderer and mesh.
            if (pVertices.Count > 0)
            {
                if (!EmojiObject.activeSelf)
                {
                    EmojiObject.SetActive(true);
                }

                if (_emojiMesh == null)
                {
                    _emojiMesh = new Mesh();
                    _emojiMesh.hideFlags = HideFlags.HideAndDontSave;
                }

                AddDataToCanvasRenderer(EmojiCanvasRenderer, pVertices, pIndices, pTexCoords, pVertexColors, _emojiMesh);
            }
            else if (EmojiObject.activeSelf)
            {
                EmojiObject.SetActive(false);
                if (_emojiRenderer != null)
                {
                    _emojiRenderer.Clear();
                }
            }
        }

        public void SetEmojiMaterial(Material pEmojiMaterial)
        {
            // Reading EmojiCanvasRenderer creates the emoji object and renderer if they are
            // missing, so the material can be set before any mesh data arrives.
            EmojiCanvasRenderer.SetMaterial(pEmojiMaterial, null);
        }

        public void SetFontMaterial(Material pFontMaterial)
        {
            FontCanvasRenderer.SetMaterial(pFontMaterial, null);
        }

        /// <summary>
        /// Clears both renderers and destroys both meshes, then nulls the fields so that the next
        /// update builds fresh meshes.
        /// </summary>
        private void ClearMeshData()
        {
            if (_fontRenderer != null)
            {
                _fontRenderer.Clear();
            }
            if (_emojiRenderer != null)
            {
                _emojiRenderer.Clear();
            }
            if (_emojiMesh != null)
            {
                _emojiMesh.Clear();
                Object.Destroy(_emojiMesh);
            }
            if (_fontMesh != null)
            {
                _fontMesh.Clear();
                Object.Destroy(_fontMesh);
            }
            _vertexQuadArray = null;
            _emojiMesh = null;
            _fontMesh = null;
        }

        public void OnDestroy()
        {
            ClearMeshData();
            // Destroying the Scaler also removes FontRenderer and EmojiRenderer beneath it.
            // DestroyImmediate is used outside play mode because Object.Destroy is not allowed in
            // edit mode.
            if (_positioningObject != null)
            {
                if (!Application.isPlaying)
                {
                    Object.DestroyImmediate(_positioningObject);
                }
                else
                {
                    Object.Destroy(_positioningObject);
                }
            }
        }

        /// <summary>
        /// Converts indexed triangle data into a quad mesh with no shared vertices and hands it to
        /// the given renderer. Indices must come in groups of six per quad, with entries 0, 1, 2
        /// and 5 of each group naming the four distinct corners; for a group {8, 9, 10, 8, 10, 11}
        /// the corners are vertices 8, 9, 10 and 11. pTexCoords must be indexable in the same way
        /// as pVertices.
        /// </summary>
        private void AddDataToCanvasRenderer(CanvasRenderer pCanvasRenderer, List<Vector3> pVertices, List<int> pIndices, List<Vector2> pTexCoords, List<Color> pVertexColors, Mesh pMesh)
        {
            if (_vertexList == null)
            {
                _vertexList = new List<UIVertex>();
            }

            //Create new vertices with data from arrays.
            for (int i = 0; i < pIndices.Count; i += 6)
            {
                UIVertex v0 = new UIVertex();
                v0.position = pVertices[pIndices[i]];
                v0.uv0 = pTexCoords[pIndices[i]];

                UIVertex v1 = new UIVertex();
                v1.position = pVertices[pIndices[i + 1]];
                v1.uv0 = pTexCoords[pIndices[i + 1]];

                UIVertex v2 = new UIVertex();
                v2.position = pVertices[pIndices[i + 2]];
                v2.uv0 = pTexCoords[pIndices[i + 2]];

                UIVertex v3 = new UIVertex();
                v3.position = pVertices[pIndices[i + 5]];
                v3.uv0 = pTexCoords[pIndices[i + 5]];

                // Per-vertex colours are used only when there is exactly one per vertex; a null or
                // mismatched list makes every corner white.
                if (pVertexColors != null && pVertexColors.Count == pVertices.Count)
                {
                    v0.color = pVertexColors[pIndices[i]];
                    v1.color = pVertexColors[pIndices[i + 1]];
                    v2.color = pVertexColors[pIndices[i + 2]];
                    v3.color = pVertexColors[pIndices[i + 5]];
                }
                else
                {
                    v0.color = Color.white;
                    v1.color = Color.white;
                    v2.color = Color.white;
                    v3.color = Color.white;
                }

                //Used to create the mesh.
                _vertexList.Add(v0);
                _vertexList.Add(v1);
                _vertexList.Add(v2);
                _vertexList.Add(v3);
            }

            // The renderer and the mesh are emptied before refilling, so no geometry from the
            // previous update remains.
            pCanvasRenderer.Clear();

            if (pMesh != null)
            {
                pMesh.Clear();
            }


            // VertexHelper gives each quad its own four vertices and two triangles. FillMesh
            // writes them into pMesh, and the using block disposes the helper afterwards.
            using (var helper = new VertexHelper())
            {
                if (_vertexQuadArray == null)
                {
                    _vertexQuadArray = new UIVertex[4];
                }
                //Create mesh with no shared vertices.
                for (int i = 0; i < _vertexList.Count; i += 4)
                {
                    _vertexQuadArray[0] = _vertexList[i];
                    _vertexQuadArray[1] = _vertexList[i + 1];
                    _vertexQuadArray[2] = _vertexList[i + 2];
                    _vertexQuadArray[3] = _vertexList[i + 3];
                    helper.AddUIVertexQuad(_vertexQuadArray);
                }

                helper.FillMesh(pMesh);
                pCanvasRenderer.SetMesh(pMesh);
            }

            // Emptied so that the next call, for either renderer, starts with no vertices.
            _vertexList.Clear();
        }
    }
}
