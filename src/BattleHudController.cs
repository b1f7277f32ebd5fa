using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle HUD: the counters and bars of the gold and elixir taken so far and still available, the
/// trophies at stake, and the end battle button.
/// </summary>
public class BattleHudController : MonoBehaviour
{
	public static BattleHudController Instance;

	/// <summary>
	/// Raised when the player presses the end battle button.
	/// </summary>
	public static event Action endBattleButtonPressedEvent;

	/// <summary>
	/// Trophies a full win gives before the star scaling, and trophies a loss costs.
	/// </summary>
	public float basicNumberOfWinningTrophies;
	public int basicNumberOfLoosingTrophies;

	public UITextAnimator currentGoldAnimator;
	public UITextAnimator availableGoldAnimator;
	public UITextAnimator currentElixirAnimator;
	public UITextAnimator availableElixirAnimator;

	public UISilderAnimator currentGoldSliderAnimator;
	public UISilderAnimator currentElixirSliderAnimator;

	[SerializeField]
	private Text winningTrophiesText;

	[SerializeField]
	private Text loosingTrophiesText;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Start()
	{
		Utility.SetValueText(winningTrophiesText, basicNumberOfWinningTrophies);
		Utility.SetValueText(loosingTrophiesText, basicNumberOfLoosingTrophies);
	}

	/// <summary>
	/// The end battle button calls this.
	/// </summary>
	public void OnEndBattleButtonPressed()
	{
		if (endBattleButtonPressedEvent != null)
		{
			endBattleButtonPressedEvent();
		}
	}
}
