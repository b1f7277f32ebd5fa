/*
 * Builds DeltaDNA "transaction" events from static state shared by all instances. StartFunnel sets
 * the reason that funnel events report. RegisterProductRecieved and RegisterProductSpent store the
 * received and spent payloads that later events attach. One create overload records a funnel step
 * with the stored spent payload; the other records a gem spend with a gems payload built for that
 * event. Both add user params, a transaction group and the player's quaravelId as palID.
 */
using System;

using System.Collections;

public class TransactionDDNAEvent : DeltaDNABaseEvent {
    /// <summary>
    /// Stays null until StartFunnel is called, and is then shared by every later funnel event.
    /// </summary>
    protected static string currentFunnelReason = null;

    // Funnel steps of an in-app purchase after the product is chosen (TransactionEventEnum).
    public const int SERVER_RECEIVING = 2;
    public const int SERVER_RECEIVED = 3;
    public const int CONSUMING = 4;


    protected static ArrayList productRecieved = new ArrayList();
    protected static Hashtable productSpent = new Hashtable();


	
	public TransactionDDNAEvent() { }

    public static void StartFunnel( string funnelReason ) {
        currentFunnelReason = funnelReason;
    }

	/// <summary>
	/// Create 
	/// </summary>
	public static TransactionDDNAEvent create( int funnelStep ) {
		TransactionDDNAEvent temp = new TransactionDDNAEvent();
        temp.init( funnelStep );
        return temp;

	}
	
	/// <summary>
	/// Create event for string param
	/// </summary>
	public static TransactionDDNAEvent create( string gemsUserReason, int transGemsUsedAmount ) {
		TransactionDDNAEvent temp = new TransactionDDNAEvent();
        temp.init( gemsUserReason, transGemsUsedAmount );
        return temp;
	}

    public static void RegisterProductRecieved( string productName, string productType, int value ) {
        // Clearing first keeps at most one received entry, so each call replaces the previous
        // product.
        productRecieved.Clear();

        Hashtable item = new Hashtable();
        item["itemAmount"] = value;
        item["itemName"] = productName;
        item["itemType"] = productType;

        Hashtable hItem = new Hashtable();
        hItem.Add("item", item);
        productRecieved.Add(hItem);
    }

	public static void RegisterProductSpent(string productType, string value){
		productSpent.Clear();
		
		Hashtable item = new Hashtable();
		item["itemAmount"] = (int)(System.Convert.ToDouble(value) * 100f);
        item["itemName"] = "realCurrency";
		item["itemType"] = productType;
		
		Hashtable hItem = new Hashtable();
		hItem.Add("item", item);
		ArrayList temp = new ArrayList();
		temp.Add(hItem);
		
		item = new Hashtable();
		item.Add("items", temp);
		// Replaces the shared table with a new one shaped {items: [{item: {itemAmount, itemName,
		// itemType}}]}.
		productSpent = item;
	}

    public static void ClearProductRecieved() {
        // The "none" placeholder still leaves one entry, so productRecieved.Count stays above zero
        // and productsReceived is still sent.
        RegisterProductRecieved("none", "none", 0);
    }

    public static void ClearProductSpent() {
        // "0" converts to an itemAmount of 0.
        RegisterProductSpent("none", "0");
    }
	
	/// <summary>
	/// Init the instance for string param
	/// </summary>
    protected void init( string gemsUserReason, int transGemsUsedAmount ) {
		eventName = "transaction";
        // productsReceived is added only after some product has been registered; the list starts
        // out empty.
        if (TransactionDDNAEvent.productRecieved.Count > 0) {
            registerParam("productsReceived", getProductsRecieved);
        }
        // The gems path builds its own spent payload from the gem amount instead of using the
        // shared productSpent.
        registerParam("productsSpent", CreateProductsSpent(transGemsUsedAmount));
		registerGroup( DeltaDNAParamUserGroup.create() );
        registerGroup(DeltaDNAParamTransactionGroup.createGems(gemsUserReason, transGemsUsedAmount));

        registerParam("palID", UserData.Instance.quaravelId);
    }

    protected void init(int funnelStep) {
        eventName = "transaction";
        if (TransactionDDNAEvent.productRecieved.Count > 0) {
            registerParam("productsReceived", getProductsRecieved);
        }
        // Sends the shared productSpent as last registered; it is an empty table if
        // RegisterProductSpent has never been called.
        registerParam("productsSpent", productSpent);
        registerGroup(DeltaDNAParamUserGroup.create());
        registerGroup(DeltaDNAParamTransactionGroup.createFunnel(currentFunnelReason, funnelStep));

        registerParam("palID", UserData.Instance.quaravelId);
    }

    public Hashtable CreateProductsSpent(int gemsPaid) {
        Hashtable item = new Hashtable();
        item["itemAmount"] = gemsPaid;
        item["itemName"] = "currency";
        item["itemType"] = "gems";

        Hashtable hItem = new Hashtable();
        hItem.Add("item", item);
        ArrayList temp = new ArrayList();
        temp.Add(hItem);

        item = new Hashtable();
        item.Add("items", temp);
        return item;
    }

	/// <summary>
	/// Create the param object for transaction recieved products
	/// </summary>
    protected Hashtable getProductsRecieved {
		get {
            Hashtable temp = new Hashtable();
            // Wraps the shared received list as {items: [...]}, the same shape as the spent
            // payload.
            temp.Add("items", TransactionDDNAEvent.productRecieved);
            return temp;
		}
	} 
}
