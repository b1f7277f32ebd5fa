/*
 * Connects the Google in-app billing plugin to IIAPInterface: Init starts the plugin with the
 * public key, ListnersOn and ListnersOff attach and detach four plugin events,
 * CreateListOfProducts queries inventory for the configured ids, and BuyProduct starts a purchase.
 * A successful inventory reply is stored and processed once the scene is built: owned purchases
 * are replayed through the callback and the product list is rebuilt from the SKU details. Purchase
 * results go to the same callback with signed data and receipt; an inventory failure asks the
 * manager to reload, and purchase failures are only logged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IAPOSAndroid : IIAPInterface
{
    private IAPManager _iapManager;

    public List<GooglePurchase> Purchases;
    private List<GoogleSkuInfo> _skus;

    private List<IAPProduct> _products;
    /// <summary>
    /// Never returns null; callers see an empty list until inventory arrives.
    /// </summary>
    public List<IAPProduct> Products
    {
        get
        {
            if (_products == null)
            {
                _products = new List<IAPProduct>();
            }
            return _products;
        }
    }

    private Action<bool, object[]> _callback;
    public Action<bool, object[]> PurchaseCallback
    {
        get { return _callback; }
    }

    #region IIAPInterface implementation

    /// <summary>
    /// The handlers use both the manager and the callback, so these must be set before any plugin
    /// event arrives.
    /// </summary>
    public void Init(IAPManager manager, Action<bool, object[]> callback)
    {
        _iapManager = manager;
        _callback = callback;
        GoogleIAB.init(IAPBaseSettings.AndrodPublicKey);
    }

    /// <summary>
    /// Handlers are added with +=, so calling this twice without ListnersOff delivers each event
    /// twice.
    /// </summary>
    public void ListnersOn()
    {
        GoogleIABManager.queryInventorySucceededEvent += HandlequeryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += HandlequeryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += HandlepurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += HandlepurchaseFailedEvent;
    }

    public void ListnersOff()
    {
        GoogleIABManager.queryInventorySucceededEvent -= HandlequeryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= HandlequeryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= HandlepurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= HandlepurchaseFailedEvent;
    }

    public void CreateListOfProducts()
    {
        GoogleIAB.queryInventory(IAPBaseSettings.ProductsId.ToArray());
    }

    public void BuyProduct(string identifier)
    {
        GoogleIAB.purchaseProduct(identifier);
    }

    #endregion

    #region ActionForEvents

    private void HandlequeryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Purchases = purchases;
        _skus = skus;

        // If the scene is not built yet, processing is deferred to SceneBuilder.onSceneBuilt.
        if(SceneBuilder.IsBuildFinished)
        {
            OnReadyHandlequeryInventorySucceeded();
        }
        else
        {
            SceneBuilder.onSceneBuilt += OnReadyHandlequeryInventorySucceeded;
        }
    }

    void OnReadyHandlequeryInventorySucceeded()
    {
        // Unsubscribes first so a deferred run happens once; removing a handler that was never
        // added does nothing, so the direct call path is unaffected.
        SceneBuilder.onSceneBuilt -= OnReadyHandlequeryInventorySucceeded;

        // Replaced rather than appended, so repeated inventory replies do not duplicate products.
        _products = new List<IAPProduct>();
        if (Purchases != null)
        {
            // ClearProductRecieved and ClearProductSpent run before the replay, and only when
            // purchases were returned; each purchase reports true only in the Purchased state.
            TransactionDDNAEvent.ClearProductRecieved();
            TransactionDDNAEvent.ClearProductSpent();
            foreach (var item in Purchases)
            {
                PurchaseCallback(item.purchaseState == GooglePurchase.GooglePurchaseState.Purchased, new object[] { item.signed_data, item.receipt });
            }
        }
        foreach (var item in _skus)
        {
            Log.Simple(item.ToString());
            _products.Add(new IAPProduct(item));
        }
    }

    private void HandlequeryInventoryFailedEvent(string error)
    {
        Log.Simple("IAPManager::HandlequeryInventoryFailedEvent: " + error);
        // Inventory failure is handed to the manager to reload the product list.
        _iapManager.ReloadProductList();
    }

    private void HandlepurchaseSucceededEvent(GooglePurchase purchase)
    {
        // Same arguments as the inventory replay; the bool is false for any state but Purchased.
        PurchaseCallback(purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased, new object[] { purchase.signed_data, purchase.receipt });
    }

    private void HandlepurchaseFailedEvent(string error, int response)
    {
        Log.Simple("IAPManager::HandlepurchaseFailedEvent: " + error + " response:" + response);
    }
    #endregion
}
