using System;
using System.IO;
using UnityEngine;

namespace Bundles
{
    /// <summary>
    /// One entry of the bundle list: a bundle's file name on the bundle server, its version and its
    /// size in bytes (the size only weights the loading progress). A downloaded bundle is saved under
    /// the application's save path with its version in the file name, so a new version in the list
    /// counts as not cached and is downloaded again.
    /// </summary>
    public class BundleInfo
    {
        const string CACHE_FOLDER = "bundles";

        readonly string _name;
        readonly int _version;
        readonly uint _size;

        public BundleInfo(string name, int version, uint size)
        {
            _name = name ?? string.Empty;
            _version = version;
            _size = size;
        }

        public int Version { get { return _version; } }

        public uint Size { get { return _size; } }

        /// <summary>
        /// The bundle server chosen for this device and platform (BundlesManager.BundleServerUrl)
        /// followed by the bundle's name.
        /// </summary>
        public string GetUrl()
        {
            return BundlesManager.Instance.BundleServerUrl + _name;
        }

        string CachedFilePath
        {
            get
            {
                return Path.Combine(Path.Combine(Application.persistentDataPath, CACHE_FOLDER), _name + "." + _version);
            }
        }

        public bool IsCached()
        {
            return File.Exists(CachedFilePath);
        }

        /// <summary>
        /// Writes the downloaded bytes of the bundle; a failure to write is only logged, and the
        /// bundle is then downloaded again on the next start.
        /// </summary>
        public void SaveBinaryBundle(AssetBundleRequest request, WWW www)
        {
            try
            {
                byte[] bytes = www.bytes;
                if (bytes == null)
                    return;

                string path = CachedFilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, bytes);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[Bundle] Could not save bundle " + request.bundleName + ": " + ex.Message);
            }
        }
    }
}
