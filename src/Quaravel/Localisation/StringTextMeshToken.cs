// Written from its callers (DynamicFontMeshData, DynamicFont): a run of plain text, missing from the game's copy
// of the localisation SDK.
using UnityEngine;

namespace Quaravel.Localisation
{
    internal class StringTextMeshToken : ITextMeshToken
    {
        private string _textValue;

        internal StringTextMeshToken(string pTextValue)
        {
            _textValue = pTextValue;
        }

        internal override TextTokenType Type
        {
            get
            {
                return TextTokenType.Regular;
            }
        }

        internal override string TextValue
        {
            get
            {
                return _textValue;
            }
        }

        internal override Vector2 TexCoords
        {
            get
            {
                return Vector2.zero;
            }
        }
    }
}
