/*
 * A range circle under a building, scaled to its range, with an optional inner blind-spot ring.
 * Enabling or disabling the object drives the animator's isShown flag.
 */
using UnityEngine;

public class BuildingRangeCircle : BuildingPartBase 
{
	[SerializeField]
	private Transform textureTransform;

	[SerializeField]
	private Transform blindSpotTransform;

	[SerializeField]
	private Animator circleAnimator;

	[SerializeField]
	private MeshRenderer mainCircleRenderer;

	[SerializeField]
	private MeshRenderer innerCircleRenderer;

	public override void InitData(Transform parent, Vector3 pos)
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
	}

	public void SetSize(float buildingSize, float size, float blindSpotSize)
	{
		// Offset by building size; for example, a size of 4 gives y = 1 and z = 2.
		transform.localPosition = new Vector3(0f, buildingSize / 4, buildingSize / 2);
		textureTransform.localScale = new Vector3(size, size, 1f);

		if (blindSpotSize > 0 && blindSpotTransform)
		{
			// Blind-spot scale is taken relative to the range; a range of 10 with a blind spot of
			// 2 gives 0.2.
			float blindScale = blindSpotSize / size;

			blindSpotTransform.localScale = new Vector3(blindScale, blindScale, 1f);
		}

		// Render queue 3001 is one step past Unity's Transparent queue (3000), so the circle draws
		// after ordinary transparent objects.
		mainCircleRenderer.material.renderQueue = 3001;
		
		if(innerCircleRenderer != null)
		{
			innerCircleRenderer.material.renderQueue = 3001;
		}
	}

	#region UNITY
	
	private void OnEnable()
	{
		circleAnimator.SetBool ("isShown", true);
	}
	
	private void OnDisable()
	{
		circleAnimator.SetBool ("isShown", false);
	}

	#endregion
}
