// Written from its callers (ITextMeshToken, DynamicFont): the kinds of text token, missing from the game's copy
// of the localisation SDK.
namespace Quaravel.Localisation
{
    internal enum TextTokenType
    {
        Regular,
        RichText,
        Emoji
    }
}
