using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mirrors one scrollbar's value onto another.
/// </summary>
public class WarScrollController : MonoBehaviour
{
	public Scrollbar scrollbarFrom;
	public Scrollbar scrollbarTo;

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	public void ChangePosition()
	{
		scrollbarTo.value = scrollbarFrom.value;
	}
}
