/*
 * Carries one resource load through to completion and reports it to an optional callback.
 * ResourceLoaded and ResourceLoadFail are handed to loaders as callbacks, and a successful load is
 * also stored in ResourcesManager's cache under the request string.
 */
using System;
using UnityEngine;
using Bundles;

namespace Bundles
{
    public class CachedResourceRequest<T> where T : UnityEngine.Object
    {
        public T resource;


        string _request;
        bool _isDone;
        string _error;
        int _requestId;

        OnResourceRequestFinish<T> _onFinish;

        public CachedResourceRequest(string request, OnResourceRequestFinish<T> onFinish = null, int requestId = 0)
        {
            _request = request;
            _isDone = false;
            _error = string.Empty;
            _requestId = requestId;

            _onFinish = onFinish;
        }

        public string requestString { get { return _request; } }
        public int requestId { get { return _requestId; } }
        public bool isDone { get { return true; } }
        public string error { get { return _error; } }

        public void ResourceLoaded(UnityEngine.Object data)
        {
            // The as-cast yields null both for a null object and for one of the wrong type, and
            // either case goes to ResourceLoadFail instead of being cached.
            resource = data as T;
            if (resource == null)
            {
                ResourceLoadFail("Resource of given type could not be loaded");
                return;
            }
            _isDone = true;

            SingletonMonoBehaviour<ResourcesManager>.Instance.AddToCache(requestString, resource);

            if (_onFinish != null)
                _onFinish(this);
        }

        public void ResourceLoadFail(string error)
        {
            _error = error;
            _isDone = true;

            if (_onFinish != null)
                _onFinish(this);
        }

    }
}
