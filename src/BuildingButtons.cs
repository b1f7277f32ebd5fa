/*
 * OK and Cancel buttons that float over a building while it is being placed. OK hides them and
 * applies the pending build through SceneBuilder. Cancel hides them and resets the build, except
 * during the listed tutorial steps, when it only plays the sound. Awake hooks up both handlers and
 * shows the hint arrow when a tutorial is running.
 */
using UnityEngine;

public class BuildingButtons : BuildingPartBase 
{

	[SerializeField]
	private float DefaultOffsetByY;

	[SerializeField]
	private float DefaultOffsetByZ;

	public PlaneButton OK;
	public PlaneButton Cancel;
	public GameObject arrow;

	public override void InitData(Transform parent, Vector3 pos)
	{
		transform.parent = parent;
		// World position is pos raised by the Y offset and pushed by the Z offset; scale is reset
		// to one under the new parent.
		transform.position = pos + new Vector3(0, DefaultOffsetByY, DefaultOffsetByZ);
		transform.localScale = Vector3.one;
	}

	private void Awake()
	{
		OK.onClick += OK_click;
		Cancel.onClick += Cancel_click;

		// The null check lets the buttons work in scenes that have no TutorialManager.
		if (SingletonMonoBehaviour<TutorialManager>.Instance != null)
		{
			if (SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
			{
				arrow.SetActive(true);
			}
		}
	}

	private void Cancel_click()
	{
		Sounds.UiNegativeClick();

		// During these tutorial steps Cancel does nothing beyond the sound, and the buttons stay
		// visible so the player cannot leave the scripted build.
		if (SingletonMonoBehaviour<TutorialManager>.Instance != null &&
		    SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial() && 
		    (SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "GoldMine_Building" ||
		    SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "Carpner_BuildingComplete"||
		    SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "CannonTower_Building"||
		    SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "Essense_Building"||
		    SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "TraningCenter_Building"||
		    SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "Camp_Building"||
		    SingletonMonoBehaviour<TutorialManager>.Instance.curentCommandName == "StartBuild"))
		{
			return;
		}

		// The buttons are hidden before the build is reset.
		gameObject.SetActive(false);	
		SceneBuilder.BuildBuilding.Reset(false);	
	}

	private void OK_click()
	{
		Sounds.UiNeutralClick();

		// The buttons are hidden before the build is applied.
		gameObject.SetActive(false);
		SceneBuilder.BuildBuilding.ApplyBuild();
	}

	#region UNITY

	/// <summary>
	/// Removes the handlers that Awake added.
	/// </summary>
	private void Destroy()
	{
		OK.onClick -= OK_click;
		Cancel.onClick -= Cancel_click;
	}

	#endregion
}
