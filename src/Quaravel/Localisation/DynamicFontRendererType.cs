// Written from its callers (DynamicFont): the renderer kinds of the dynamic font, missing from the game's copy
// of the localisation SDK.
namespace Quaravel.Localisation
{
    public enum DynamicFontRendererType
    {
        CanvasRenderer,
        MeshRenderer
    }
}
