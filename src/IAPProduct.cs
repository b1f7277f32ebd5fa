/*
 * Holds one store product's id, title, price, description and currency code as strings, built from
 * a Google SKU record or from explicit values; only the constructors set the properties.
 */
using UnityEngine;

public class IAPProduct
{
    public IAPProduct(GoogleSkuInfo prod)
    {
        productId = prod.productId;
        title = prod.title;
        price = prod.price;
        description = prod.description;
        currencyCode = prod.priceCurrencyCode;
    }

    /// <summary>
    /// Argument order is id, name, description, price, currency; mname becomes title.
    /// </summary>
    public IAPProduct(string mproductId, string mname, string mdescription, string mprice, string mcurrencyCode)
    {
        productId = mproductId;
        title = mname;
        description = mdescription;
        price = mprice;
        currencyCode = mcurrencyCode;
    }

    public string productId { get; private set; }
    public string title { get; private set; }
    public string price { get; private set; }
    public string description { get; private set; }
    public string currencyCode { get; private set; }

    public override string ToString()
    {
        return string.Format("[IAPProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]", productId, title, price, description, currencyCode);
    }
}
