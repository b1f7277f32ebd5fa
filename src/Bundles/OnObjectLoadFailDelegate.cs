namespace Bundles
{
    /// <summary>
    /// Called with the error text when a bundle or resource fails to load.
    /// </summary>
    public delegate void OnObjectLoadFailDelegate(string error);
}
