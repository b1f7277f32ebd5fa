/*
 * Unity singleton that owns one purchase backend, created lazily as the Android implementation,
 * and ties it to the object's life cycle. Awake initializes it with a purchase callback, enable
 * and disable turn its listeners on and off, and purchases reported as successful are passed to
 * the server command wrapper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IAPManager : SingletonMonoBehaviour<IAPManager>
{
    private IIAPInterface _manager;
    public IIAPInterface Manager
    {
        get
        {
            // The backend is created on first access, so Awake, the enable and disable hooks, and
            // Products all share this one instance.
            if (_manager == null)
            {
                _manager = new IAPOSAndroid();
            }
            return _manager; 
        }
    }
    public List<IAPProduct> Products  {
        get {
            return Manager.Products;
        }
    }

    // Use this for initialization
    void Awake()
    {
        Manager.Init(this, Purchase);
    }

    void Purchase(bool result, object[] data)
    {
        if (result)
            NetworkCommandWrapper.Instance.SendSucceedPurchasesServer(data);
    }

    void Start()
    {
    }

    void OnEnable()
    {
        Manager.ListnersOn();
    }

    void OnDisable()
    {
        Manager.ListnersOff();
    }

    void OnDestroy()
    {
        Manager.ListnersOff();
    }

    public void ReloadProductList()
    {
        // Waits five seconds before rebuilding the product list; each call starts its own separate
        // coroutine.
        StartCoroutine(WaitReloadProductList(5.0f));
    }

    private IEnumerator WaitReloadProductList(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
    
        Manager.CreateListOfProducts();
    }
}
