/*
 * Holds the emoji atlas texture and a table that maps Unicode code points to emoji tokens, read
 * from JSON at construction, and uses that table to split a string into an ordered list of tokens.
 * CalculateTextMeshTokens can first reorder the text with a bidirectional algorithm. It then walks
 * the text character by character, grouping ordinary characters into string tokens and emitting
 * emoji tokens and rich-text tokens for <b>, <i> and <color> tags in place. ContainsEmojis
 * performs the same code-point lookup without building tokens. Atlas dimensions and the size of
 * one emoji in texture space are fixed constants that apply only while a texture is present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaravel.Localisation.MiniJSON;
using System.Text;

namespace Quaravel.Localisation
{
    //This class knows what the emoji texture is data.
    internal class DynamicFontMeshData
    {
        private Texture2D _emojiTexture = null;
        /// <summary>
        /// Keyed by full code point with surrogate pairs already combined, so an emoji outside the
        /// Basic Multilingual Plane is found with a single lookup.
        /// </summary>
        private Dictionary<int, EmojiTextMeshToken> _emojiData = new Dictionary<int, EmojiTextMeshToken>();
        private Vector2 _emojiTextureSize = Vector2.zero;

        /// <summary>
        /// Source of a fixed-function shader that uses alpha blending and turns off lighting,
        /// culling, depth testing and depth writing. It draws in the Transparent queue and
        /// multiplies the texture by _Color.
        /// </summary>
        internal static readonly string EmojiShaderData =
" Shader \"GUI/EmojiInternal\"{" +
"\n" +
"Properties {" +
"\n" +
//Fonttexture with a white texture will give us the correct colours for the emojis.
"_MainTex (\"Font Texture\", 2D) = \"white\" {}" +
"\n" +
"_Color (\"Text Color\", Color) = (1,1,1,1)}" +
"\n" +
"SubShader {" +
"\n" +
"Lighting Off" +
"\n" +
"cull off" +
"\n" +
"ztest always" +
"\n" +
"Zwrite off" +
"\n" +
"Fog { Mode Off }" +
"\n" +
"Tags {\"Queue\" = \"Transparent\" }" +
"\n" +
"Pass {" +
"\n" +
"Blend SrcAlpha OneMinusSrcAlpha" +
"\n" +
"SetTexture [_MainTex] {" +
"\n" +
"constantColor [_Color]" +
"\n" +
"Combine texture * constant, texture * constant" +
"\n" +
"}}}}";

        /// <summary>
        /// Each emoji occupies a 64×64 pixel cell in a 1920×1920 atlas, which gives 30 cells per
        /// row and per column.
        /// </summary>
        private static readonly int _emojiPixelWidth = 64;
        private static readonly int _emojiPixelHeight = 64;
        private static readonly int _atlasPixelWidth = 1920;
        private static readonly int _atlasPixelHeight = 1920;

        internal DynamicFontMeshData(string pEmojiJSONData, Texture2D pEmojiTexture)
        {
            _emojiTexture = pEmojiTexture;

            // Parsing runs before the texture check, so the code-point table is filled even when
            // the texture is missing.
            ParseEmojiData(pEmojiJSONData);

            if (_emojiTexture == null)
            {
                Debug.LogError("Cannot load emoji texture! It is null. Emojis will not be printed correctly");
            }
            else
            {
                // Size of one emoji cell in normalised texture coordinates: 64 / 1920 ≈ 0.0333 on
                // each axis. It is computed only when a texture is present, since EmojiAtlasWidth
                // returns 0 without one; in that case EmojiTextureSize stays zero.
                _emojiTextureSize.x = (float)_emojiPixelWidth / (float)EmojiAtlasWidth;
                _emojiTextureSize.y = (float)_emojiPixelHeight / (float)EmojiAtlasHeight;
            }
        }

        internal int EmojiAtlasWidth
        {
            get
            {
                // Returns 0 when there is no texture; otherwise returns the fixed atlas width
                // rather than the texture's actual width.
                return _emojiTexture == null ? 0 : _atlasPixelWidth;
            }
        }

        internal int EmojiAtlasHeight
        {
            get
            {
                return _emojiTexture == null ? 0 : _atlasPixelHeight;
            }
        }

        internal Vector2 EmojiTextureSize 
        { 
            get 
            {
                return _emojiTextureSize;
            } 
        }

        internal Texture2D EmojiAtlas
        {
            get
            {
                return _emojiTexture; 
            }
        }

        /// <summary>
        /// Removes every U+0001 character and leaves all other characters untouched.
        /// </summary>
        private string StripControlCharacters(string pStringToStrip)
        {
            //Strip out control characters before doing anything.
            return pStringToStrip.Replace("\u0001", string.Empty);
        }

        internal IList<ITextMeshToken> CalculateTextMeshTokens(string pText, bool pUseRichText, bool pRunBidiAlgorithm)
        {
            // With rich text on, "Hi <b>X</b>" yields the string token "Hi ", a rich token for b,
            // the string token "X", and an end rich token for b.
            List<ITextMeshToken> tokens = new List<ITextMeshToken>();

            string textToTokenise = pText;

            //Run text string through bidi algorithm.
            //Remember to add a temporary RTL character to stop the algorithm in the case that the start of the string starts wtih a different directionality to the
            //rest of the string.
            //E.g "Przejazd samochodowy. ğŸš— ğŸ’¨ ğŸ" would cause "ğŸ Start of a drive ğŸš— ğŸ’¨" to be displayed if no temp char was added.
            if (!string.IsNullOrEmpty(textToTokenise))
            {
                // Stripping runs before the bidi pass, so U+0001 never takes part in the
                // reordering.
                textToTokenise = StripControlCharacters(textToTokenise);
                if (pRunBidiAlgorithm)
                {
                    //Invoke the bidi algorithm, remove the temporary bit we've added at the start/end of the text.
                    textToTokenise = NBidi.NBidi.LogicalToVisual("\t" + textToTokenise);
                    // After reordering, the added tab can end up at either end, so it is removed
                    // from whichever end holds it; at most one character is removed.
                    if (textToTokenise.StartsWith("\t"))
                    {
                        textToTokenise = textToTokenise.Substring(1);
                    }
                    else if (textToTokenise.EndsWith("\t")) 
                    {
                        textToTokenise = textToTokenise.Substring(0, textToTokenise.Length - 1);
                    }
                }
            }

            //String builder to build our string out of characters before storing them as string text mesh tokens.
            StringBuilder sb = new StringBuilder();
            //Characters allows us to iterate over the string in order.
            if (!string.IsNullOrEmpty(textToTokenise))
            {
                int length = textToTokenise.Length;
                for (int i = 0; i < textToTokenise.Length; i++)
                {
                    char ch = textToTokenise[i];
                    // A high surrogate is combined with the next char into one code point, and
                    // both are consumed. A high surrogate that is the last char ends the loop and
                    // is dropped. One followed by a non-low surrogate is dropped together with
                    // that char.
                    if (char.IsHighSurrogate(ch))
                    {
                        if (i + 1 >= length)
                        {
                            break;
                        }
                        char ch2 = textToTokenise[i + 1];
                        i++;
                        if (char.IsLowSurrogate(ch2))
                        {
                            int code = char.ConvertToUtf32(ch, ch2);
                            // A matched emoji first flushes any pending text, so the tokens keep
                            // the order of the text. An unmatched pair is kept as text through
                            // ConvertFromUtf32.
                            if (_emojiData.ContainsKey(code))
                            {
                                if (sb.Length > 0) 
                                {
                                    tokens.Add(new StringTextMeshToken(sb.ToString()));
                                    sb = new StringBuilder();
                                }
                                tokens.Add(_emojiData[code]);
                            }
                            else
                            {
                                sb.Append(char.ConvertFromUtf32(code));
                            }
                        }
                    }
                    else if (char.IsLowSurrogate(ch))
                    {
                        //These are the last 16 bits of unicode char, that will be processed at the same time as the high surrogates so ignore them.
                        continue;
                    }
                    else
                    {
                        // Digits and '#' always stay text even if the table lists them. Any other
                        // single char found in the table becomes an emoji token.
                        if (!char.IsDigit(ch) && ch != '#' && _emojiData.ContainsKey((int)ch))
                        {
                            if (sb.Length > 0)
                            {
                                tokens.Add(new StringTextMeshToken(sb.ToString()));
                                sb = new StringBuilder();
                            }
                            tokens.Add(_emojiData[(int)ch]);
                        }
                        else if (pUseRichText && ch == '<')
                        {
                            //If we found an open tag item.
                            string textToTest = textToTokenise.Substring(i);
                            // A tag runs from this '<' to the first '>' after it. If no '>'
                            // follows anywhere, the '<' is plain text.
                            if (textToTest.Contains(">"))
                            {
                                int index = textToTest.IndexOf('>');
                                string tag = textToTest.Substring(0, index + 1);
                                // For example, "</b>" has '/' at index 1 and is an end tag, while
                                // "<>" has length 2 and is not.
                                bool endTag = tag.Length > 2 && tag[1] == '/';
                                //Is this an <color> or <b> or <i> tag?
                                string finalTag = GetTagNameFromString(tag, endTag);
                                //The tag has just been extracted from the string, we can now add the relevant rich text token to our array.
                                if (!string.IsNullOrEmpty(finalTag))
                                {
                                    if (sb.Length > 0)
                                    {
                                        tokens.Add(new StringTextMeshToken(sb.ToString()));
                                        sb = new StringBuilder();
                                    }
                                    if (finalTag == "i" || finalTag == "b") 
                                    {
                                        RichTextMeshToken newToken = new RichTextMeshToken(finalTag, null, endTag);
                                        tokens.Add(newToken);
                                        // Moves i to the tag's '>' so that the loop's own i++
                                        // resumes just after the tag; for "<b>", i advances by 2.
                                        i += tag.Length - 1;
                                    }
                                    else if (finalTag == "color")
                                    {
                                        string colourString = null;
                                        if (!endTag)
                                        {
                                            // For "<color=#ff0000>" the brackets are removed,
                                            // leaving "color=#ff0000", and the part after the
                                            // first '=' (up to any second '=') becomes the colour
                                            // "#ff0000". An end tag carries a null colour.
                                            string colourValue = tag.Replace("<", string.Empty);
                                            colourValue = colourValue.Replace(">", string.Empty);
                                            string[] split = colourValue.Split('=');
                                            if (split.Length > 1)
                                            {
                                                colourString = split[1];
                                            }
                                        }
                                        RichTextMeshToken newToken = new RichTextMeshToken(finalTag, colourString, endTag);
                                        tokens.Add(newToken);
                                        i += tag.Length - 1;
                                    }
                                }
                                else
                                {
                                    // An unrecognised tag contributes only its '<' here. Its
                                    // remaining characters are scanned as ordinary text on the
                                    // following iterations, so the whole tag appears literally.
                                    sb.Append(ch);
                                }
                            }
                            else
                            {
                                sb.Append(ch);
                            }
                        }
                        else
                        {
                            sb.Append(ch);
                        }
                    }
                }
            }
            // Text after the last emoji or tag becomes the final string token; null or empty input
            // yields an empty list.
            if (sb.Length > 0)
            {
                tokens.Add(new StringTextMeshToken(sb.ToString()));
            }
            return tokens;
        }

        private string GetTagNameFromString(string pTextWithTag, bool pIsEndTag)
        {
            // Only the exact strings "<i>", "<b>", "</i>", "</b>" and "</color>" match, while an
            // opening colour tag only needs to contain "<color=". Any other tag gives null.
            if (string.IsNullOrEmpty(pTextWithTag))
            {
                return null;
            }
            if (pIsEndTag)
            {
                if (pTextWithTag.Equals("</i>"))
                {
                    return "i";
                }
                else if (pTextWithTag.Equals("</b>"))
                {
                    return "b";
                }
                else if (pTextWithTag.Equals("</color>"))
                {
                    return "color";
                }
            }
            else
            {
                if (pTextWithTag.Equals("<i>"))
                {
                    return "i";
                }
                else if (pTextWithTag.Equals("<b>"))
                {
                    return "b";
                }
                else if (pTextWithTag.Contains("<color="))
                {
                    return "color";
                }
            }
            return null;
        }

        internal bool ContainsEmojis(string pText)
        {
            // Uses the same surrogate handling as CalculateTextMeshTokens but stops at the first
            // table hit. Unlike the tokeniser, it does not exclude digits and '#', so a listed
            // digit counts here.
            if (string.IsNullOrEmpty(pText))
            {
                return false;
            }
            for (var charIndex = 0; charIndex < pText.Length; ++charIndex)
            {
                char ch = pText[charIndex];
                if (char.IsHighSurrogate(ch))
                {
                    if (charIndex + 1 >= pText.Length)
                    {
                        break;
                    }
                    char ch2 = pText[charIndex + 1];
                    charIndex++;
                    if (char.IsLowSurrogate(ch2))
                    {
                        int code = char.ConvertToUtf32(ch, ch2);
                        if (_emojiData.ContainsKey(code))
                        {
                            return true;
                        }
                    }
                }
                else if (_emojiData.ContainsKey((int)ch))
                {
                    return true;
                }
            }
            return false;
        }

        //Emoji data is stored with in an APplist and includes the following elements:
        //case UnicodeValue
        //case EmojiString
        //case x
        //case y
        private void ParseEmojiData(string pJSONData)
        {
            if (string.IsNullOrEmpty(pJSONData))
            {
                Debug.LogError("Cannot load emoji data! Emojis will not be printed correctly!");
            }

            // Clearing first makes the table reflect only this JSON.
            _emojiData.Clear();
            var root = Json.Deserialize(pJSONData);
            var dict = root as Dictionary<string, object>;

            // Expects a JSON object whose "Emojis" array holds strings, each of which is itself
            // JSON and is deserialised again into an entry. Any other root shape leaves the table
            // empty.
            if (dict != null && dict.ContainsKey("Emojis"))
            {
                var emojiArray = dict["Emojis"] as List<object>;
                for (int i = 0; i < emojiArray.Count; i++)
                {
                    Dictionary<string, object> emojiEntry = Json.Deserialize(emojiArray[i] as string) as Dictionary<string, object>;

                    // An entry without UnicodeValue keeps this placeholder code point, and missing
                    // x and y default to 0.
                    int codePoint = -1000;
                    Vector2 textureOffsetCoords = Vector2.zero;

                    if (emojiEntry.ContainsKey("UnicodeValue"))
                    {
                        codePoint = Convert.ToInt32(emojiEntry["UnicodeValue"].ToString());
                    }
                    if (emojiEntry.ContainsKey("x"))
                    {
                        textureOffsetCoords.x = Convert.ToSingle(emojiEntry["x"].ToString());
                    }
                    if (emojiEntry.ContainsKey("y"))
                    {
                        textureOffsetCoords.y = Convert.ToSingle(emojiEntry["y"].ToString());
                    }

                    EmojiTextMeshToken emojiData = new EmojiTextMeshToken(char.ConvertFromUtf32(codePoint), textureOffsetCoords);
                    // Dictionary.Add throws on a repeated code point, so each UnicodeValue must
                    // appear only once.
                    _emojiData.Add(codePoint, emojiData);
                }
            }
        }
    }
}
