using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Bundles
{
    public class BundlesManager:SingletonMonoBehaviour<BundlesManager>
    {
        private static bool _isLoaded = false;
        protected Dictionary<string, UnityEngine.Object> objects = new Dictionary<string, UnityEngine.Object>();
        protected Dictionary<string, List<BundleCallbackData>> callbacks = new Dictionary<string, List<BundleCallbackData>>();
        protected Dictionary<AssetBundleRequest, WWW> _loadingStreams = new Dictionary<AssetBundleRequest, WWW>();
        protected List<AssetBundleRequest> _assetsRequests = new List<AssetBundleRequest>();
        protected List<string> _avaliableServers = new List<string>();
        protected string _serverUrl = string.Empty;
        
        uint _bundlesToLoadSize;
        private uint _loadedBundlesSize = 1;
        bool _isHD;
        private bool _isHDResolved = false;
        private string _platform = string.Empty;

        public OnObjectLoadFailDelegate on_bundle_load_failed;

        public string Platform { get { return _platform; } }

        public BundlesManager()
        {
            _platform = "android";

            #if UNITY_IPHONE
                _platform = "ios";
            #elif UNITY_ANDROID
                _platform = "android";
            #endif
        }

        public string currentResolution
        {
            get
            {
                if (!_isHDResolved)
                {
                    _isHD = Screen.width >= 1280;
                    _isHDResolved = true;
                }
                return _isHD ? BundlesList.BUNDLE_RESOULUTION_HD : BundlesList.BUNDLE_RESOULUTION_SD;
            }
        }

        public void AddBundleServer(string url)
        {
            _avaliableServers.Add(url);
        }
        /// <summary>
        /// Одним из возможных решений задачи отказоустойчивости может стать надлежащий способ выбора сервера-получателя запроса:
        /// static server select(req, servers):
        /// return servers[req.id % len(servers)]
        /// </summary>
        private string StaticServerUrl
        {
            get
            {
                if(string.IsNullOrEmpty(_serverUrl))
                {
                    long x = SystemInfo.deviceUniqueIdentifier.GetHashCode();

                    if (_avaliableServers.Count == 0)
                    { 
                        throw new Exception("BundlesManager must have at least one server url. Please add it by using function AddBundleServer");
                    }

                    int n = (int)Math.Abs(x % _avaliableServers.Count);
                    this._serverUrl = _avaliableServers[n];
                    Debug.Log("[Bundle] + Selected server " + this._serverUrl);
                }
                
                return this._serverUrl;
            }

        }

        public string BundleServerUrl
        {
            get
            {
                string url = StaticServerUrl + this.Platform + "/";
                return url;
            }
        }

        public string ApplicationSavePath
        {
            get { return Application.persistentDataPath; }
        }

        private bool contains(AssetBundleRequest assetRequest)
        {
            return objects.ContainsKey(assetRequest.request);
        }

        public UnityEngine.Object getObject(AssetBundleRequest assetRequest)
        {
            return objects[assetRequest.request];
        }

        public void request(AssetBundleRequest assetRequest, OnObjectLoadDelegate callback, OnObjectLoadFailDelegate failCallback)
        {
            if (contains(assetRequest))
                throw new Exception("Double loading of same bundle");

            if (!callbacks.ContainsKey(assetRequest.bundleName))
            {
                callbacks[assetRequest.bundleName] = new List<BundleCallbackData>();
                if (_assetsRequests.IndexOf(assetRequest) == -1)
                {
                    _assetsRequests.Add(assetRequest);
                }
            }

            if (callback != null)
                callbacks[assetRequest.bundleName].Add(new BundleCallbackData(callback, assetRequest.assetName));

        }

        public virtual void Start()
        {
			foreach (var stream  in _loadingStreams.Values)
			{
			    if (stream == null)
				    continue;
				
				if (stream.isDone && stream.assetBundle != null)
					stream.assetBundle.Unload(false);
				
				stream.Dispose();
			}
			
			_loadingStreams.Clear();


            for (int i = 0; i < ConstConfig.BUNDLE_DOWNLOAD_THREADS; ++i)
            {
                StartCoroutine(DownloadingThread());
            }
        }
        IEnumerator DownloadingThread()
        {
            while (!Caching.ready)
            {
                yield return null;
            }

            while (true)
            {
                if (_assetsRequests.Count == 0)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                
                AssetBundleRequest assetRequest = _assetsRequests[0];
                _assetsRequests.RemoveAt(0);

                if (is_already_loading(assetRequest))
                    continue;

                WWW loadingStream = WWW.LoadFromCacheOrDownload(assetRequest.bundleInfo.GetUrl(), assetRequest.bundleInfo.Version);

                //Save thread. Using container
                _loadingStreams.Add(assetRequest, loadingStream);

                while (!loadingStream.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                ProcessAssetRequestCompleted(assetRequest, loadingStream);


                //UnLoad Stream
                _loadingStreams.Remove(assetRequest);
				loadingStream.Dispose();

                //Kill Callback
                if (callbacks.ContainsKey(assetRequest.bundleName) && !_assetsRequests.Contains(assetRequest))
                {
                    callbacks.Remove(assetRequest.bundleName);
                }


                if (_loadedBundlesSize >= _bundlesToLoadSize)
                {
                    _isLoaded = true;
                }
            }
        }

        protected bool is_already_loading(AssetBundleRequest request)
        {
            return _loadingStreams.ContainsKey(request);
        }

        protected virtual void ProcessAssetRequestCompleted(AssetBundleRequest assetRequest, WWW www)
        {
            if (www.error != null && www.error.Length > 0)
            {                
				string error = www.error;

				Debug.LogWarning("Bundle load fail " + www.url + " " + error);

                if (SingletonMonoBehaviour<GameManagers>.Instance.isPreloader)
                    SingletonMonoBehaviour<Preloader>.Instance.UnreachableServer();

                if (on_bundle_load_failed != null)
                    on_bundle_load_failed(www.error);


                //Add again to queue
                _assetsRequests.Add(assetRequest);
            }
            else
            {
                assetRequest.bundleInfo.SaveBinaryBundle(assetRequest, www);
                on_asset_bundle_recieved(assetRequest, www);

                BundleInfo nfo = assetRequest.bundleInfo;
                if (_isLoaded == false)
                    _loadedBundlesSize += nfo.Size;

                if (www.assetBundle != null)
					www.assetBundle.Unload(false);
               
            }
        }

        protected virtual void on_asset_bundle_recieved(AssetBundleRequest asset_request, WWW www)
        {
            if (callbacks.ContainsKey(asset_request.bundleName))
            {
                try
                {
                    for (int i = 0; i < callbacks[asset_request.bundleName].Count; ++i)
                    {
                        BundleCallbackData nfo = callbacks[asset_request.bundleName][i];

                        if (string.IsNullOrEmpty(nfo.asset_name))
                        {
                            nfo.callback(www.assetBundle.mainAsset);
                            if (asset_request.cacheAsset)
                                objects[asset_request.request] = www.assetBundle.mainAsset;
                        }
                        else
                        {
                            //ASSET LOAD
                            UnityEngine.Object main_asset = www.assetBundle.LoadAsset(nfo.asset_name);

                            nfo.callback(main_asset);
                            if (asset_request.cacheAsset)
                                objects[asset_request.bundleName + ":" + nfo.asset_name] = main_asset;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("[Bundle] " + www.url + " " + ex);
                }
                callbacks.Remove(asset_request.bundleName);
            }
        }

        public float progress
        {
            get
            {
                return _isLoaded || this.BundlesToLoadSize == 0 ? 1.0f : (float)LoadedBundlesSize / (float)BundlesToLoadSize;
            }
        }

        public uint BundlesToLoadSize
        {
            get { return _bundlesToLoadSize; }
        }

        public uint LoadedBundlesSize
        {
            get
            {
                uint loadingStreamsAdjustment = 0;
                foreach(var loadData in _loadingStreams)
                {
                    WWW www = loadData.Value;
                    AssetBundleRequest assetRequest = loadData.Key;

                    if (www.error != null && www.error.Length > 0)
                        continue;

                    loadingStreamsAdjustment += (uint)Mathf.FloorToInt(assetRequest.bundleInfo.Size * www.progress);
                    
                }

                return _loadedBundlesSize + loadingStreamsAdjustment;
            }
        }
        
        public void LoadBundles()
        {
            _bundlesToLoadSize = 0;
            _loadedBundlesSize = 0;

            StartCoroutine(checkCachedBundles());
        }

        IEnumerator checkCachedBundles()
        {
            while (!Caching.ready)
            {
                yield return null;
            }

            foreach (KeyValuePair<string, BundleInfo> pair in BundlesList.currentBundlesCollection)
            {
                AssetBundleRequest assetRequest = new AssetBundleRequest(pair.Key, true);
                if (!assetRequest.bundleInfo.IsCached())
                {
                    request(assetRequest, null, null);
                    _bundlesToLoadSize += assetRequest.bundleInfo.Size;
                }
            }

            if (_bundlesToLoadSize == 0)
            {
                _isLoaded = true;
            }
        }

        public bool IsLoaded
        {
            get { return _isLoaded; }
        }

    }
}
