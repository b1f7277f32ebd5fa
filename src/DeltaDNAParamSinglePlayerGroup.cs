/// <summary>
/// Supplies single-player battle parameters: create copies the battle results into fields, then
/// init registers the level, the destroyed count and two flags, all fixed at creation rather than
/// read from live state.
/// </summary>
public class DeltaDNAParamSinglePlayerGroup : DeltaDNAParamBaseGroup
{
	#region Private Fields
	private int spLevel;
	private int spDestroyed;
	private int spStrholdDestroyed;
	private int spCompleted;
	private int spGoldGain;
	private int spEssGain;
	#endregion
	/// <summary>
	/// Parameters are stored unchanged; no range checks are made.
	/// </summary>
	public static DeltaDNAParamSinglePlayerGroup create(  int spLevel, int spDestroyed, int spStrholdDestroyed, int spCompleted, int  spGoldGain, int spEssGain)
	{
		DeltaDNAParamSinglePlayerGroup group = new DeltaDNAParamSinglePlayerGroup();
		group.spLevel = spLevel;
		group.spDestroyed = spDestroyed;
		group.spStrholdDestroyed = spStrholdDestroyed;
		group.spCompleted = spCompleted;
		group.spGoldGain = spGoldGain;
		group.spEssGain	= spEssGain;
		group.init();

		return group; 
	}
	#region Protected Methods

	protected void init()
	{
		registerParam("spLvl", 			      getSPLevel);
		registerParam("spDestroyed",		  getSPDestroyed);
		registerParam("spStrholdDestroyed", getSPStrholdDestroyed);
		registerParam("spCompleted",		    getSPCompleted);
	}

	#endregion

	private const int MAX_PROGRESS_SP = 100;

	

	public int getSPLevel
	{
		get { return spLevel; }
	}

	public int getSPDestroyed
	{
		get { return spDestroyed; }
	}

	/// <summary>
	/// Stored as an int; only the value 1 becomes true, so 0 or any other number is sent as false.
	/// getSPCompleted follows the same rule.
	/// </summary>
	public bool getSPStrholdDestroyed
	{
		get { return spStrholdDestroyed == 1; }
	}

	
	public bool getSPCompleted
	{
		get { return spCompleted == 1; }
	}

	
	public int getSPGoldGain
	{
		get { return spGoldGain; }
	}

	public int getSPEssGain
	{
		get { return spEssGain; }
	}

}
