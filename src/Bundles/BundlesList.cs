using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace Bundles
{
    /// <summary>
    /// The list of asset bundles the client needs, read from ServerConfig.bundlesConfigAddress.
    /// The file holds one array of bundles per resolution tag; the array for the current resolution
    /// (BundlesManager.currentResolution) becomes currentBundlesCollection:
    /// { "hd": [ { "name": "units_hd", "version": 3, "size": 524288 }, ... ], "sd": [ ... ] }
    /// A static class cannot run a coroutine, so the download is checked each time isDone is read
    /// (Preloader polls it every frame). A failed download or an unreadable list still ends with
    /// isDone and an empty collection, which makes bundle loading complete at once.
    /// </summary>
    public static class BundlesList
    {
        public const string BUNDLE_RESOULUTION_HD = "hd";
        public const string BUNDLE_RESOULUTION_SD = "sd";

        static IDictionary<string, BundleInfo> _currentBundlesCollection = new Dictionary<string, BundleInfo>();
        static WWW _listRequest;
        static bool _isDone;

        public static IDictionary<string, BundleInfo> currentBundlesCollection
        {
            get { return _currentBundlesCollection; }
        }

        public static bool isDone
        {
            get
            {
                CheckListRequest();
                return _isDone;
            }
        }

        public static void LoadListFromServer()
        {
            _isDone = false;
            _currentBundlesCollection = new Dictionary<string, BundleInfo>();
            _listRequest = new WWW(ServerConfig.bundlesConfigAddress);
        }

        static void CheckListRequest()
        {
            if (_listRequest == null || !_listRequest.isDone)
                return;

            WWW www = _listRequest;
            _listRequest = null;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("[Bundle] Bundle list could not be loaded from " + www.url + ": " + www.error);
            }
            else
            {
                try
                {
                    _currentBundlesCollection = ParseList(www.text);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("[Bundle] Bundle list could not be read: " + ex.Message);
                    _currentBundlesCollection = new Dictionary<string, BundleInfo>();
                }
            }

            www.Dispose();
            Debug.Log("[Bundle] Bundles in list: " + _currentBundlesCollection.Count);
            _isDone = true;
        }

        static IDictionary<string, BundleInfo> ParseList(string text)
        {
            Dictionary<string, BundleInfo> bundles = new Dictionary<string, BundleInfo>();
            if (string.IsNullOrEmpty(text))
                return bundles;

            JSONNode root = JSON.Parse(text);
            if (root == null)
                return bundles;

            JSONNode list = root[BundlesManager.Instance.currentResolution];
            for (int i = 0; i < list.Count; i++)
            {
                JSONNode entry = list[i];
                string name = entry["name"].Value;
                if (string.IsNullOrEmpty(name))
                    continue;

                bundles[name] = new BundleInfo(name, entry["version"].AsInt, (uint)Math.Max(0, entry["size"].AsInt));
            }
            return bundles;
        }
    }
}
