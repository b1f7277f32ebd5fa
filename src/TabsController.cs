using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the chat screen's tabs; the screen asks it which tab is active.
/// </summary>
public class TabsController : MonoBehaviour
{
	[SerializeField]
	private List<CTab> _tabs;

	/// <summary>
	/// The serialized tabs, or the CTab components under this object when none are assigned.
	/// </summary>
	public IEnumerable<CTab> Tabs
	{
		get
		{
			if (_tabs == null || _tabs.Count == 0)
			{
				_tabs = new List<CTab>(GetComponentsInChildren<CTab>(true));
			}
			return _tabs;
		}
	}
}
