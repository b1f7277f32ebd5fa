/*
 * Emoji token holding the emoji's text and its x and y coordinates from the JSON; Type is always
 * Emoji. DynamicFontMeshData creates one per table entry and reuses that instance for every
 * occurrence.
 */
using UnityEngine;

namespace Quaravel.Localisation
{
    internal class EmojiTextMeshToken : ITextMeshToken
    {
        private Vector2 _texCoords;
        private string _textValue;

        internal EmojiTextMeshToken(string pTextValue, Vector2 pTexCoords)
        {
            _textValue = pTextValue;
            _texCoords = pTexCoords;
        }

        internal override TextTokenType Type
        {
            get
            {
                return TextTokenType.Emoji;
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
                return _texCoords;
            }
        }
    }
}
