namespace Bundles
{
    /// <summary>
    /// Called once a CachedResourceRequest has finished, loaded or failed (see its error).
    /// </summary>
    public delegate void OnResourceRequestFinish<T>(CachedResourceRequest<T> request) where T : UnityEngine.Object;
}
