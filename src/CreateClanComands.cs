/*
 * Forwards edits from the create-clan form to ClanWindow.Instance, which must already exist when
 * any handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateClanComands : MonoBehaviour 
{
	public Text name;
	public Text desc;
	public SelectablePanel panel;
	
	public void ChangeName()
	{
		ClanWindow.Instance.SetName(name.text);	
	}
	
	public void ChangeDesc()
	{
		ClanWindow.Instance.SetDesc(desc.text);
	}	
	
	public void ChangeType()
	{
        // The selected index is shifted by one, so index 0 gives join type value 1.
        ClanWindow.Instance.SetJoinType((ClanJoinType)(panel.CurrentSelectedValue + 1));
	}	
	
	public void ChangeTrophiesCount()
	{
		int trophies;
		// Unparsable content leaves trophies at 0, which sets a minimum of zero.
		int.TryParse(panel.CurrentSelectedContent, out trophies);
		ClanWindow.Instance.SetJoinMintrophies(trophies);
	}
}
