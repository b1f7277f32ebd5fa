/*
 * Supplies purchase-transaction parameters in two shapes. createFunnel records a reason and a
 * funnel step for a purchase path, while createGems records what gems were spent on and how many.
 * Each factory fills only its own fields and calls the matching init. Both shapes share fixed
 * transactionName and transactionType values, and callers can pass the reason constants declared
 * below, though any string is accepted.
 */
using UnityEngine;

public class DeltaDNAParamTransactionGroup : DeltaDNAParamBaseGroup
{
	#region	Funnel transactions

	public const string REASON_ESSENCE_MISSING		= "ess_miss";
	public const string REASON_GOLD_MISSING			= "gold_miss";
	
	#endregion
	
	#region Gem predefined transactions

	public const string REASON_SPEED_UP_BUILDING   	= "speedup_building";
	public const string REASON_SPEED_UP_TRAINING   	= "speedup_training";
	public const string REASON_SPEED_UP_RESEARCH  	= "speedup_research";
	public const string REASON_SPEED_UP_SPELLS     	= "speedup_spells";

	public const string REASON_BOOST_ESSENCE 		= "boost_ess";
	public const string REASON_BOOST_GOLD     		= "boost_gold";
	public const string REASON_BOOST_TRAINING      	= "boost_barracks";
	public const string REASON_BOOST_SPELLS    		= "boost_spells";

	public const string REASON_QUARAVEL_UNLOCK_1    = "pal_unlock1";
	public const string REASON_QUARAVEL_UNLOCK_2    = "pal_unlock2";

	public const string REASON_QUARAVEL_SHOP_IAP    = "shop_IAP";
	public const string REASON_QUARAVEL_WORKER_PURCHASE = "worker_purch";
	
	public const string REASON_QUICK_GEMS_BUY	    = "quick_IAP";
	#endregion
	
	#region Private Fields

	private string reason;
	private int funnelStep;

	private string gemsUsedReason;
	private int gemsUsedAmount;
	#endregion
	/// <summary>
	/// funnelStep is sent as a string, so step 2 becomes "2"; the gem fields stay unset and are not
	/// registered.
	/// </summary>
	public static DeltaDNAParamTransactionGroup createFunnel(string transReason, int funnelStep)
	{
		DeltaDNAParamTransactionGroup group = new DeltaDNAParamTransactionGroup();

		group.reason = transReason;
		group.funnelStep = funnelStep;
		group.initFunnel();

		return group;
	}

	/// <summary>
	/// Here the funnel reason and step are never set; initGems registers a constant "0" funnel step
	/// instead.
	/// </summary>
	public static DeltaDNAParamTransactionGroup createGems(string transReason, int gemsUsed)
	{
		DeltaDNAParamTransactionGroup group = new DeltaDNAParamTransactionGroup();
		
		group.gemsUsedReason = transReason;
		group.gemsUsedAmount = gemsUsed;
		group.initGems();

		return group;
	}
	#region Protected Methods

	protected void initFunnel()
	{
		registerParam("transactionName",		"transaction");
		registerParam("transactionType",		"PURCHASE");
		registerParam("transReason",			getReason);
		registerParam("transFunnelStep",		getFunnelStep);
		registerParam("transFirstBuy",		    getFirstBuy);
	}

	protected void initGems()
	{
		registerParam("transactionName",		"transaction");
		registerParam("transactionType",		"PURCHASE");
		
		registerParam("transGemsUsed",		    getGemsUsed);
		registerParam("transGemsUsedAmount",	getGemsUsedAmount);

		registerParam("transFunnelStep",		"0");
	}

	#endregion

	public string getReason
	{
		get { return reason; }
	}

	public string getFunnelStep
	{
		get { return funnelStep.ToString(); }
	}

	/// <summary>
	/// True while UserData.madeATransaction is 0. It is read once at registration, so it reflects
	/// only purchases made before the group is built.
	/// </summary>
	public bool getFirstBuy
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.madeATransaction == 0;}
	}
	
	public string getGemsUsed
	{
		get { return gemsUsedReason; }
	}
	
	public int getGemsUsedAmount
	{
		get { return gemsUsedAmount; }
	}

}
