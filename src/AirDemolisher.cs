/*
 * A hovering trap that bobs in place while armed and, once activated, flies toward its target
 * warrior and explodes on contact. Activate re-captures the bob baseline, shows the visuals and
 * starts the Explosion coroutine. Each frame the coroutine moves the root transform across the
 * ground and the moving part up or down, speeding up until it reaches moveSpeed. If the target is
 * gone before contact, the trap goes back to ARMED at its new spot. TriggerTarget raises moveSpeed
 * first, so the trap is never slower than its target.
 */
using UnityEngine;
using System.Collections;

public class AirDemolisher : Trap 
{
	[SerializeField]
	private float maxUnitPosY;

	[SerializeField]
	private float moveSpeed = 1f;

	[SerializeField]
	private Transform _movingPartTransform;

	[SerializeField]
	private Transform _explosionPositionTransform;

	private Transform textureTransform;

	private Vector3 startTextureLocalPosition;

	private float timeOffset;

	private void Start()
	{
		// Random phase between 0 and 3.14 so that traps placed together bob out of step.
		timeOffset = Random.RandomRange (0f,3.14f);

		base.Start();
		
		// Baseline that the bob offset is added to; FinishUpgrade and Activate capture it again,
		// so bobbing and flight start from the part's position at that moment.
		startTextureLocalPosition = _movingPartTransform.localPosition;
	}

	public override void FinishUpgrade()
	{
		base.FinishUpgrade();

		startTextureLocalPosition = _movingPartTransform.localPosition;
	}

	private void Update()
	{
		if (state == TrapState.ARMED)
		{
			// Sin lies in [-1, 1], so the offset lies in [0, 0.5]; for example, sin = 1 gives (1 +
			// 1) / 4 = 0.5.
			float sineOffset = (Mathf.Sin(Time.time + timeOffset) + 1) / 4;
			
			_movingPartTransform.localPosition = startTextureLocalPosition +
				new Vector3(0f, sineOffset, 0f);
		}
		
		base.Update();
	}

	protected override void Activate()
	{
		base.Activate();

		startTextureLocalPosition = _movingPartTransform.localPosition;

		_buildingVisuals.SetTexture(level - 1);
		PlayAnimation();

		shadowGO.SetActive(true);

		StartAppearing();

		StartCoroutine(Explosion());
	}

	IEnumerator Explosion()
	{
		yield return new WaitForSeconds(0.5f);

		float currSpeed = 0;

		while(targetWarrior != null)
		{
			// Aims from the moving part's current height to a point maxUnitPosY above the target's
			// ground position.
			Vector3 direction = (targetWarrior.GroundControlTransform.position 
				+ new Vector3(0f, maxUnitPosY, 0f))
				- (myTransform.position + new Vector3(0f, _movingPartTransform.localPosition.y, 0f));

			float distSqr = direction.sqrMagnitude;
			// Speed grows by one unit per second until it is capped at moveSpeed, so a moveSpeed
			// of 3 is reached after 3 seconds.
			currSpeed += Time.deltaTime;
			currSpeed = Mathf.Min(currSpeed, moveSpeed);
			Vector3 offset = Vector3.Normalize(direction) * Time.deltaTime * currSpeed;

			// While more distance remains than this frame's step, the step is split: X and Z move
			// the root and Y moves only the moving part. Otherwise the root snaps onto the target
			// and the loop ends.
			if (distSqr > offset.sqrMagnitude)
			{
				myTransform.position += new Vector3(offset.x, 0f, offset.z);
				_movingPartTransform.localPosition += new Vector3(0f, offset.y, 0f);
			}
			else
			{
				myTransform.position = targetWarrior.GroundControlTransform.position;
				break;
			}
			yield return null;
		}

		// Target lost during flight (null or a destroyed Unity object): rearm and recompute
		// centerPosition from the new position, offset by half the size.
		if(!targetWarrior)
		{
			state = TrapState.ARMED;
			centerPosition = new Vector3(myTransform.position.x + size / 2f, 0f, myTransform.position.z + size / 2f);
			yield break;
		}
		
		ApplyDamage();

		SetArmedState(false);

		CameraShaker.Instance.StartShake();
		buildingVisuals.DisableAllTextures();
		shadowGO.SetActive(false);

		Explode();
	}

	public override void TriggerTarget (Warrior target)
	{
		// Only ever raises the speed; for example, a target speed of 4 against a moveSpeed of 1
		// gives 6.
		if (moveSpeed < target.UnitData.MovementSpeed)
		{
			moveSpeed = target.UnitData.MovementSpeed * 1.5f;
		}

		base.TriggerTarget (target);
	}

	protected override Vector3 GetExplosionPosition()
	{
		return _explosionPositionTransform.position;
	}
}
