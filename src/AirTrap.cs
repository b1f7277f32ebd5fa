/*
 * A trap whose moving part bobs while armed, rises during its appear phase and explodes in place
 * after activation. Activate captures the baseline, shows the visuals, starts appearing and
 * launches the Explosion coroutine. FixedUpdate lifts the part in proportion to the appear
 * progress. Damage is applied half a second after activation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AirTrap : Trap 
{
	private Transform textureTransform;

	private Vector3 startTextureLocalPosition;

	private float timeOffset;

	/// <summary>
	/// Local height the moving part gains over the full appear time.
	/// </summary>
	private const float TRAP_FLY_HEIGHT = 2;

	[SerializeField]
	private Transform _movingPartTransform;

	[SerializeField]
	private Transform _explosionPositionTransform;

	private void Start()
	{
		timeOffset = Random.RandomRange (0f,3.14f);

		base.Start();

		startTextureLocalPosition = _movingPartTransform.localPosition;
	}

	public override void FinishUpgrade()
	{
		base.FinishUpgrade();

		startTextureLocalPosition = _movingPartTransform.localPosition;
	}
	
	private void Update()
	{
		if (isArmed)
		{
			float sineOffset = (Mathf.Sin(Time.time + timeOffset) + 1) / 4;

			_movingPartTransform.localPosition = startTextureLocalPosition +
				new Vector3(0f, sineOffset, 0f);
		}

		base.Update();
	}

	public void FixedUpdate()
	{
		base.FixedUpdate();
		
		if (_isAppearing)
		{
			// Fraction of the appear time that has passed; for example, 0.25 of 0.5 seconds gives
			// 0.5, which lifts the part 1 unit above the baseline.
			float appearPercentage = _currentAppearTime / _appearTime;
			float distanceOffset = TRAP_FLY_HEIGHT * (appearPercentage);
			
			_movingPartTransform.localPosition = startTextureLocalPosition
				+ new Vector3(0f, distanceOffset, 0f);
		}
	}
	

	protected override void Activate()
	{
		base.Activate();

		// Captured at activation, so the rise starts from wherever the bob left the part.
		startTextureLocalPosition = _movingPartTransform.localPosition;
		
		_buildingVisuals.SetTexture(level - 1);
		PlayAnimation();

		shadowGO.SetActive(true);

		StartAppearing();

		StartCoroutine(Explosion());
	}

	IEnumerator Explosion()
	{
		// Damage follows a fixed 0.5 second delay and does not wait for the appear progress.
		yield return new WaitForSeconds(0.5f);
		
		ApplyDamage();

		SetArmedState(false);

		CameraShaker.Instance.StartShake();
		buildingVisuals.DisableAllTextures();
		shadowGO.SetActive(false);

		Explode();
	}
}
