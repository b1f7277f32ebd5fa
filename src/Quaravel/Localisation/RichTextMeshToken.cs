// Written from its callers (DynamicFontMeshData, DynamicFont): a rich-text tag such as <b>, </i> or
// <color=#ff0000ff>, missing from the game's copy of the localisation SDK.
using UnityEngine;

namespace Quaravel.Localisation
{
    internal class RichTextMeshToken : ITextMeshToken
    {
        private string _tag;
        private string _tagAttributeValue;
        private bool _isEndTag;

        /// <summary>
        /// pTag is the tag name ("b", "i", "color"); pAttributeValue is the text after '=' or null.
        /// </summary>
        internal RichTextMeshToken(string pTag, string pAttributeValue, bool pIsEndTag)
        {
            _tag = pTag;
            _tagAttributeValue = pAttributeValue;
            _isEndTag = pIsEndTag;
        }

        internal override TextTokenType Type
        {
            get
            {
                return TextTokenType.RichText;
            }
        }

        /// <summary>
        /// The tag name.
        /// </summary>
        internal override string TextValue
        {
            get
            {
                return _tag;
            }
        }

        internal override Vector2 TexCoords
        {
            get
            {
                return Vector2.zero;
            }
        }

        internal bool IsEndTag
        {
            get
            {
                return _isEndTag;
            }
        }

        internal string TagAttributeValue
        {
            get
            {
                return _tagAttributeValue;
            }
        }
    }
}
