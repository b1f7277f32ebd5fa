namespace Bundles
{
    /// <summary>
    /// A request for an asset bundle, or for one asset in it. The request string is either a bundle
    /// name (BundlesManager.checkCachedBundles passes the keys of the bundle list) or a resource path
    /// "bundle://bundleName/assetName" (ResourcesManager). The bundle's entry in the current bundle
    /// list tells where and which version to download; a bundle the list does not name gets an entry of
    /// version 0 and size 0 under the same name.
    /// Two requests for the same bundle are equal, so BundlesManager queues and downloads a bundle once
    /// however many assets of it are requested.
    /// </summary>
    public class AssetBundleRequest
    {
        const string BUNDLE_PATH_PREFIX = "bundle://";

        public string request;
        public string bundleName;
        public string assetName;
        public BundleInfo bundleInfo;
        public bool cacheAsset;

        public AssetBundleRequest(string request, bool cacheAsset)
        {
            this.request = request ?? string.Empty;
            this.cacheAsset = cacheAsset;

            string path = this.request;
            int prefix = path.IndexOf(BUNDLE_PATH_PREFIX, System.StringComparison.Ordinal);
            if (prefix >= 0)
                path = path.Substring(prefix + BUNDLE_PATH_PREFIX.Length);

            int slash = path.IndexOf('/');
            bundleName = slash < 0 ? path : path.Substring(0, slash);
            assetName = slash < 0 ? string.Empty : path.Substring(slash + 1);

            BundleInfo info;
            if (!BundlesList.currentBundlesCollection.TryGetValue(bundleName, out info) || info == null)
                info = new BundleInfo(bundleName, 0, 0);
            bundleInfo = info;
        }

        public override bool Equals(object obj)
        {
            AssetBundleRequest other = obj as AssetBundleRequest;
            return other != null && other.bundleName == bundleName;
        }

        public override int GetHashCode()
        {
            return bundleName.GetHashCode();
        }
    }
}
