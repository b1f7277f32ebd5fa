/// <summary>
/// A shop card on screen: the pooled card object and the shop entry it shows.
/// </summary>
public class SCachedItem
{
	public MPoolObject Pool;
	public CCategoryShopList ShopItem;
}
