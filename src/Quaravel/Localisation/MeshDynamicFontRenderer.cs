// Written from its callers (DynamicFont) and from CanvasDynamicFontRenderer beside it: the mesh renderer of the
// dynamic font, missing from the game's copy of the localisation SDK. It keeps a "FontRenderer" and an
// "EmojiRenderer" child, each with a MeshFilter and a MeshRenderer.
using UnityEngine;
using System.Collections.Generic;

namespace Quaravel.Localisation
{
    /// <summary>
    /// Serialized fields keep the child references across reloads, while the meshes are not
    /// serialized and are rebuilt by the next update.
    /// </summary>
    [System.Serializable]
    internal class MeshDynamicFontRenderer : IDynamicFontRenderer
    {
        public MeshDynamicFontRenderer(Transform pDynamicFontTransform)
        {
            _dynamicFontTransform = pDynamicFontTransform;
        }

        [SerializeField]
        private Transform _dynamicFontTransform = null;

        [SerializeField]
        private GameObject _fontObject = null;

        [SerializeField]
        private GameObject _emojiObject = null;

        /// <summary>
        /// The meshes belong to this renderer: UpdateMesh creates them and OnDestroy destroys them,
        /// and HideAndDontSave keeps them out of the hierarchy and out of saved scenes.
        /// </summary>
        private Mesh _fontMesh = null;
        private Mesh _emojiMesh = null;

        private Vector3 _scale = Vector3.one;

        private GameObject FontObject
        {
            get
            {
                // Unity's overloaded == treats a destroyed child as null, so a child destroyed
                // elsewhere is looked up again by name or re-created here.
                if (_fontObject == null)
                {
                    _fontObject = GetOrAddRendererChild("FontRenderer");
                }
                return _fontObject;
            }
        }

        private GameObject EmojiObject
        {
            get
            {
                if (_emojiObject == null)
                {
                    _emojiObject = GetOrAddRendererChild("EmojiRenderer");
                }
                return _emojiObject;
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
                _dynamicFontTransform = value;
            }
        }

        public bool IsActive
        {
            get
            {
                // The two children can differ because UpdateMesh hides each one on its own when
                // its vertex list is empty. Reading this property also creates any child that does
                // not exist yet.
                return FontObject.activeSelf || EmojiObject.activeSelf;
            }
            set
            {
                // Setting true shows both children even when one has no geometry; the next update
                // with an empty list hides that one again.
                FontObject.SetActive(value);
                EmojiObject.SetActive(value);
            }
        }

        public Vector3 Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
                FontObject.transform.localScale = _scale;
                EmojiObject.transform.localScale = _scale;
            }
        }

        /// <summary>
        /// An empty vertex list hides the text child instead of keeping an empty mesh.
        /// </summary>
        public void UpdateMeshDataForText(List<Vector3> pVertices, List<int> pIndices, List<Vector2> pTexCoords, List<Color> pVertexColors)
        {
            // The ref lets UpdateMesh create the mesh once and store it in _fontMesh, so later
            // updates reuse it.
            UpdateMesh(FontObject, ref _fontMesh, pVertices, pIndices, pTexCoords, pVertexColors);
        }

        public void UpdateMeshDataForEmoji(List<Vector3> pVertices, List<int> pIndices, List<Vector2> pTexCoords, List<Color> pVertexColors)
        {
            UpdateMesh(EmojiObject, ref _emojiMesh, pVertices, pIndices, pTexCoords, pVertexColors);
        }

        public void SetFontMaterial(Material pFontMaterial)
        {
            // sharedMaterial assigns the given material without making a per-renderer instance, so
            // changes to that material show wherever it is used.
            FontObject.GetComponent<MeshRenderer>().sharedMaterial = pFontMaterial;
        }

        public void SetEmojiMaterial(Material pEmojiMaterial)
        {
            EmojiObject.GetComponent<MeshRenderer>().sharedMaterial = pEmojiMaterial;
        }

        /// <summary>
        /// Object.Destroy is deferred to the end of the frame, so the children stay in the
        /// hierarchy until then.
        /// </summary>
        public void OnDestroy()
        {
            if (_fontMesh != null)
            {
                Object.Destroy(_fontMesh);
            }
            if (_emojiMesh != null)
            {
                Object.Destroy(_emojiMesh);
            }
            _fontMesh = null;
            _emojiMesh = null;

            if (_fontObject != null)
            {
                Object.Destroy(_fontObject);
            }
            if (_emojiObject != null)
            {
                Object.Destroy(_emojiObject);
            }
            _fontObject = null;
            _emojiObject = null;
        }

        private GameObject GetOrAddRendererChild(string pName)
        {
            // An existing child with this name is reused rather than duplicated, and whichever of
            // MeshFilter and MeshRenderer it lacks is added.
            GameObject child = _dynamicFontTransform.gameObject.FindChildByName(pName);
            if (child == null)
            {
                child = _dynamicFontTransform.gameObject.AddChild(pName);
                // Only a child created here is hidden in the hierarchy; an existing child keeps
                // its own flags.
                child.hideFlags = HideFlags.HideInHierarchy;
            }
            if (child.GetComponent<MeshFilter>() == null)
            {
                child.AddComponent<MeshFilter>();
            }
            if (child.GetComponent<MeshRenderer>() == null)
            {
                child.AddComponent<MeshRenderer>();
            }
            return child;
        }

        private static void UpdateMesh(GameObject pObject, ref Mesh pMesh, List<Vector3> pVertices, List<int> pIndices, List<Vector2> pTexCoords, List<Color> pVertexColors)
        {
            // Returning early leaves the previous geometry in the mesh while the child is hidden.
            if (pVertices.Count == 0)
            {
                if (pObject.activeSelf)
                {
                    pObject.SetActive(false);
                }
                return;
            }

            if (!pObject.activeSelf)
            {
                pObject.SetActive(true);
            }

            if (pMesh == null)
            {
                pMesh = new Mesh();
                pMesh.hideFlags = HideFlags.HideAndDontSave;
            }

            // Clear drops the old triangles first, so the new vertex count may be smaller than the
            // indices of the previous text would need.
            pMesh.Clear();
            pMesh.vertices = pVertices.ToArray();
            pMesh.uv = pTexCoords.ToArray();
            // Colours are used only when there is one per vertex; otherwise every vertex is white.
            Color[] colors = new Color[pVertices.Count];
            for (int i = 0; i < colors.Length; i++)
            {
                // For example, 8 vertices with only 4 colours become 8 white vertices, and a null
                // colour list does the same.
                colors[i] = pVertexColors != null && pVertexColors.Count == pVertices.Count ? pVertexColors[i] : Color.white;
            }
            pMesh.colors = colors;
            // Triangles are set after the vertices because Unity checks each index against the
            // current vertex count.
            pMesh.triangles = pIndices.ToArray();

            pObject.GetComponent<MeshFilter>().mesh = pMesh;
        }
    }
}
