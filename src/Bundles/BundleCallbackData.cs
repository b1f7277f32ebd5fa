namespace Bundles
{
    /// <summary>
    /// A callback waiting for a bundle: with an empty asset_name it gets the bundle's main asset,
    /// otherwise the named asset of the bundle (BundlesManager.on_asset_bundle_recieved).
    /// </summary>
    public class BundleCallbackData
    {
        public string asset_name;
        public OnObjectLoadDelegate callback;

        public BundleCallbackData(OnObjectLoadDelegate callback, string assetName)
        {
            this.callback = callback;
            this.asset_name = assetName;
        }
    }
}
