using System;
using System.Collections.Generic;

/// <summary>
/// Platform in-app purchase back end behind IAPManager.Manager.
/// </summary>
public interface IIAPInterface
{
	List<IAPProduct> Products { get; }

	void Init(IAPManager manager, Action<bool, object[]> callback);
	void ListnersOn();
	void ListnersOff();
	void CreateListOfProducts();
	void BuyProduct(string productId);
}
