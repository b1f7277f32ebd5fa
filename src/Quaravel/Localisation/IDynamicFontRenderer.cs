// Written from its callers (DynamicFont, CanvasDynamicFontRenderer): the renderer interface of the dynamic font,
// missing from the game's copy of the localisation SDK.
using UnityEngine;
using System.Collections.Generic;

namespace Quaravel.Localisation
{
    /// <summary>
    /// Draws the text and emoji meshes that DynamicFont builds.
    /// </summary>
    public interface IDynamicFontRenderer
    {
        Transform DynamicFontTransform { get; set; }

        bool IsActive { get; set; }

        Vector3 Scale { get; set; }

        void UpdateMeshDataForText(List<Vector3> pVertices, List<int> pIndices, List<Vector2> pTexCoords, List<Color> pVertexColors);

        /// <summary>pVertexColors may be null.</summary>
        void UpdateMeshDataForEmoji(List<Vector3> pVertices, List<int> pIndices, List<Vector2> pTexCoords, List<Color> pVertexColors);

        void SetFontMaterial(Material pFontMaterial);

        void SetEmojiMaterial(Material pEmojiMaterial);

        void OnDestroy();
    }
}
