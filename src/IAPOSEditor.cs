/*
 * Implements IIAPInterface without a store: Init fills a fixed list of five test products priced
 * in dollars, while listener and purchase calls do nothing, so the stored PurchaseCallback is
 * never invoked here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class IAPOSEditor : IIAPInterface
{
    IAPManager _iapManager;

    private List<IAPProduct> _products;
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

    public void Init(IAPManager manager, Action<bool, object[]> callback)
    {
        _iapManager = manager;
        _callback = callback;
        // Products are ready as soon as Init returns; no asynchronous query is involved.
        CreateListOfProducts();
    }

    public void ListnersOn()
    {

    }

    public void ListnersOff()
    {

    }

    public void CreateListOfProducts()
    {
        // A new list on each call, so repeated calls replace the five entries instead of
        // duplicating them.
        _products = new List<IAPProduct>();
		_products.Add(new IAPProduct("com.quaravel.eternalenemies.test.500gems","buy 500gems","ClanGame  buy 500gems","4.99","$"));
		
		_products.Add(new IAPProduct("com.quaravel.eternalenemies.test.1200gems","buy 1200gems","ClanGame  buy 1200gems","6.99","$"));
		
		_products.Add(new IAPProduct("com.quaravel.eternalenemies.test.2500gems","buy 2500gems","ClanGame  buy 2500gems","12.99","$"));
		
		_products.Add(new IAPProduct("com.quaravel.eternalenemies.test.6500gems","buy 6500gems","ClanGame  buy 6500gems","19.99","$"));
		
		_products.Add(new IAPProduct("com.quaravel.eternalenemies.test.14000gems","buy 14000gems","ClanGame  buy 14000gems","99.99","$"));

    }

    public void BuyProduct(string identifier)
    {

    }
    #endregion
}
