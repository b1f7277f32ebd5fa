namespace Bundles
{
    /// <summary>
    /// Called with an object loaded from an asset bundle.
    /// </summary>
    public delegate void OnObjectLoadDelegate(UnityEngine.Object asset);
}
