/*
 * Supplies tutorial parameters: the step label passed to create, plus the first and final faction
 * choices read from UserData statistics, which report "None" in place of an empty value.
 */
using UnityEngine;

public class DeltaDNAParamTutorialGroup : DeltaDNAParamBaseGroup
{
	#region Private Fields
	private string step;
	#endregion
	public static DeltaDNAParamTutorialGroup create(string step)
	{
		DeltaDNAParamTutorialGroup group = new DeltaDNAParamTutorialGroup();
		
		// step is stored before init because init reads it through getStep.
		group.step = step;
		group.init();
		
		return group;
	}
	#region Protected Methods
	protected void init()
	{
		registerParam("tutStep", getStep);
		registerParam("tutFirstFactionChoice", getFirstFactionChoice);
		registerParam("tutFinalFactionChoice", getFinalFactionChoice);
	}
	#endregion

	public string getStep
	{
		get { return step; }
	}

	public string getFirstFactionChoice
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.statistics.tutorialFristFactionChoice; }
	}

	
	public string getFinalFactionChoice
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.statistics.tutorialFinalFactionChoice; }
	}
}
