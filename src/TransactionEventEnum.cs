/// <summary>
/// Funnel steps of an in-app purchase for TransactionDDNAEvent.create(int). Step 0 opens the shop
/// (HeadUpDisplay, WindowsManager); choosing a treasure-shop card is step 1, before the server steps
/// TransactionDDNAEvent.SERVER_RECEIVING (2), SERVER_RECEIVED (3) and CONSUMING (4). Constants, because
/// the callers pass the value as an int.
/// </summary>
public static class TransactionEventEnum
{
	public const int TreasureShop = 1;
}
