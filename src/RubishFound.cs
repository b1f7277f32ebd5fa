using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating reward label spawned where an obstacle was cleared: the experience and gems found. It
/// removes itself after lifeTime seconds.
/// </summary>
public class RubishFound : MonoBehaviour
{
	[SerializeField]
	private Text expText;

	[SerializeField]
	private Text gemsText;

	/// <summary>
	/// Shown only when gems were found.
	/// </summary>
	[SerializeField]
	private GameObject gemsObject;

	[SerializeField]
	private float lifeTime = 2f;

	private void Start()
	{
		if (lifeTime > 0)
		{
			Destroy(gameObject, lifeTime);
		}
	}

	public void SetText(int exp, int gems)
	{
		Utility.SetValueText(expText, "+" + exp);
		Utility.SetValueText(gemsText, "+" + gems);
		if (gemsObject != null)
		{
			gemsObject.SetActive(gems > 0);
		}
	}
}
