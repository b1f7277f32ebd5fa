using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Bundles;

namespace Bundles
{
    /// <summary>
    /// One cache entry holds the loaded object (null while loading or after a failure), the number
    /// of holders, and the Time.time of the last request or store.
    /// </summary>
    internal class CachedResource
    {
        public float lastAccessTime;
        public UnityEngine.Object resource;
        public int refCount;
    }

    public class ResourcesManager : SingletonMonoBehaviour<ResourcesManager>
    {
        float _unloadTimer;
        Dictionary<string, CachedResource> _resourceCache = new Dictionary<string, CachedResource>();

        void Update()
        {
            // _unloadTimer starts at 0, so the first Update sweeps at once, and later sweeps come
            // RESOURCE_MANGER_UNLOAD_INTERVAL seconds apart.
            if (_unloadTimer <= Time.time)
            {

                _unloadTimer = Time.time + ConstConfig.RESOURCE_MANGER_UNLOAD_INTERVAL;
                UnloadUnusedResources();
            }
        }
        void UnloadUnusedResources()
        {
            List<string> resToRemove = new List<string>();
            foreach(KeyValuePair<string, CachedResource> pair in _resourceCache)
            {
                if (pair.Value.refCount <= 0)
                {
                    // For example, an entry last touched at 10 s with a 5 s unload time is
                    // unloaded on the first sweep after 15 s, provided its count is zero or below.
                    if (pair.Value.lastAccessTime + ConstConfig.RESOURCE_MANGER_CACHE_UNLOAD_TIME < Time.time)
                    {
                        Resources.UnloadAsset(pair.Value.resource);
                        resToRemove.Add(pair.Key);

                        // The batch cap ends the scan early, and the remaining idle entries wait
                        // for a later sweep.
                        if (resToRemove.Count >= ConstConfig.RESOURCE_MANGER_MAX_UNLOADS_PER_BATCH)
                            break; // can unload only up to 3 per batch
                    }
                }
            }
            // Keys are removed after the loop because changing a Dictionary while enumerating it
            // throws.
            foreach (string pair in resToRemove)
            {
                _resourceCache.Remove(pair);
            }

        }
        public CachedResourceRequest<T> RequestResource<T>(string resourcePath, OnResourceRequestFinish<T> onFinish = null, int requestId = 0) where T : UnityEngine.Object	
        {
            var request = new CachedResourceRequest<T>(resourcePath, onFinish, requestId);
            if (_resourceCache.ContainsKey(resourcePath))
            {
                CachedResource cachedResource = _resourceCache[resourcePath];
                cachedResource.refCount++;
                cachedResource.lastAccessTime = Time.time;
            }
            else
            {

                CachedResource cachedResource = new CachedResource();
                cachedResource.lastAccessTime = Time.time;
                // The entry exists with a null object before loading begins, so the count is
                // already in place and AddToCache later fills this same entry without resetting
                // it.
                cachedResource.refCount = 1;
                cachedResource.resource = null;
                _resourceCache[resourcePath] = cachedResource;
               
            }

            // A cached object completes the request synchronously, calling onFinish before this
            // method returns.
            if (_resourceCache[resourcePath].resource != null)
            {
                request.ResourceLoaded(_resourceCache[resourcePath].resource);
                return request;
            }

			/// Иначе запрашиваем ресурс у билдл системы
            if (resourcePath.Contains("bundle://"))
            {
                AssetBundleRequest antRequest = new AssetBundleRequest(resourcePath, false);
                // Bundle loads complete later, from BundlesManager's download coroutines, so the
                // request returned here is still pending.
                BundlesManager.Instance.request(antRequest, request.ResourceLoaded, request.ResourceLoadFail);
            }
            else
            {
                UnityEngine.Object resource = Resources.Load<T>(resourcePath);
                if(resource)
                    request.ResourceLoaded(resource);
                else
                    request.ResourceLoadFail("Could not load resource at path " + resourcePath);
            }

            return request;
        }


        public void FreeResource<T>(CachedResourceRequest<T> request) where T : UnityEngine.Object
        {
            FreeResource(request.requestString);
        }
        public void FreeResource(string resourcePath)
        {
            if (_resourceCache.ContainsKey(resourcePath))
            {
                // Paths not in the cache are ignored. The count can drop below zero, and the sweep
                // treats that as unused too.
                _resourceCache[resourcePath].refCount--;
            }
        }
        public void AddToCache(string resourcePath, UnityEngine.Object resource) 
        {
            if (_resourceCache.ContainsKey(resourcePath))
            {
				
                CachedResource cachedResource =  _resourceCache[resourcePath];
                cachedResource.lastAccessTime = Time.time;
                cachedResource.resource = resource;
            }
            else
                {
                CachedResource cachedResource = new CachedResource();
                cachedResource.lastAccessTime = Time.time;
                cachedResource.refCount = 1;
                cachedResource.resource = resource;
                _resourceCache[resourcePath] = cachedResource;
                }
    
        
        }

        public void ResetCache(bool forceUnload)
        {
            // Clearing drops every entry whatever its count. Only with forceUnload are
            // unreferenced assets also unloaded and a garbage collection forced.
            _resourceCache.Clear();
            if (forceUnload)
            {
                // unload unused images.
                Resources.UnloadUnusedAssets();

                // trigger the garbage collector
                GC.Collect();
            }
        }
    }
}
