/*
 * Abstract base for text tokens: each reports its kind, text and texture coordinates.
 */
using UnityEngine;

namespace Quaravel.Localisation
{
    internal abstract class ITextMeshToken
    {
        internal abstract TextTokenType Type { get; }
        internal abstract string TextValue { get; }
        internal abstract Vector2 TexCoords { get; }
    }
}
