/// <summary>
/// Supplies multiplayer attack parameters. create copies the attack results into fields and calls
/// init, which registers the destroyed, stronghold, defender and revenge values together with three
/// values read from UserData statistics. Two of those statistics are reset to 0 as they are read,
/// so each group created consumes them once.
/// </summary>
public class DeltaDNAParamMultiPlayerGroup : DeltaDNAParamBaseGroup
{
	#region Private Fields
	private int mpDestroyed;
	private int mpStrholdDestroyed;
	private int mpDefID;
	private int mpRevenge;
	private int mpGoldGain;
	private int mpEssGain;
	#endregion
	public static DeltaDNAParamMultiPlayerGroup create(int mpDestroyed, int mpStrholdDestroyed, int mpDefID, int mpRevenge, int mpGoldGain, int mpEssGain)
	{
		DeltaDNAParamMultiPlayerGroup group = new DeltaDNAParamMultiPlayerGroup();
		group.mpDestroyed = mpDestroyed;
		group.mpStrholdDestroyed = mpStrholdDestroyed;
		group.mpDefID = mpDefID;
		group.mpRevenge = mpRevenge;
		group.mpGoldGain = mpGoldGain;
		group.mpEssGain	= mpEssGain;
		group.init();

		return group;

	}
	#region Protected Methods

	protected void init()
	{
		registerParam("mpDestroyed",		 getDestroyed);
		registerParam("mpStrholdDestroyed", getStrholdDestroyed);
		registerParam("mpDefID", 		     getDefID);
		registerParam("mpRevenge", 		   getRevenge);
		registerParam("mpNextMatch",       getNextMatchCount);
		registerParam("mpAtkTotal",        getAttacksTotalCount);
		registerParam("mpDefStrholdLvl",   getDefStrholdLvl);
	}
	#endregion
	private const int MAX_PROGRESS_MP = 100;

	/// <summary>
	/// Read-and-reset: returns the accumulated defStrholdLvl and zeroes it, so a second group
	/// created right after this one reports 0.
	/// </summary>
	public int getDefStrholdLvl
	{
		get
		{
			var res = SingletonMonoBehaviour<UserData>.Instance.statistics.defStrholdLvl;
			SingletonMonoBehaviour<UserData>.Instance.statistics.defStrholdLvl = 0;
			return res;
		}
	}

	public int getAttacksTotalCount
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.statistics.attacksTotalCount; }
	}

	/// <summary>
	/// Same read-and-reset as getDefStrholdLvl: if nextMatchCount was 3, this group sends 3 and the
	/// statistic becomes 0.
	/// </summary>
	public int getNextMatchCount
	{
		get 
		{ 
			var res = SingletonMonoBehaviour<UserData>.Instance.statistics.nextMatchCount; 
			SingletonMonoBehaviour<UserData>.Instance.statistics.nextMatchCount = 0;
			return res;
		}
	}

	public int getDestroyed
	{
		get { return mpDestroyed; }
	}

	/// <summary>
	/// Only 1 counts as true; 0, 2 or any other value gives false. getRevenge uses the same rule.
	/// </summary>
	public bool getStrholdDestroyed
	{
		get { return mpStrholdDestroyed == 1; }
	}

	public string getDefID
	{
		get { return mpDefID.ToString(); }
	}

	
	public bool getRevenge
	{
		get { return mpRevenge == 1; }
	}

	
	public int getGoldGain
	{
		get { return mpGoldGain; }
	}

	public int getEssGain
	{
		get { return mpEssGain; }
	}


}
