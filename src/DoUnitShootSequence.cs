/*
 * Runs a repeating shoot demo. Each frame it copies the child warrior's shoot position, advances a
 * timer, and keeps the warrior in its action state facing targetBodyTransform. The timer's
 * callback, Tick, spawns a projectile from this object toward the target, and the timer is
 * restarted while _isNeedToShoot is set. Start must find the warrior before Update or Tick can use
 * it.
 */
using System;
using CynoTorLibrary.BaseScript;
using UnityEngine;

public class DoUnitShootSequence : MonoBehaviour
{
    private Warrior _cachedWarrior;
	private BaseTimer _baseTimer;

	[SerializeField] private Transform targetBodyTransform;

	[SerializeField] private bool _isNeedToShoot;
	[SerializeField] private float _shootFrequencyInSeconds;

    public UnitShootPositionController DoShotPosition;

	protected void Awake()
	{
		// Tick is passed in as the timer's callback. The timer is created here, before Start, so
		// it already exists on the first Update.
		_baseTimer = new BaseTimer(Tick);
	}

	private void Start()
	{
		_cachedWarrior = GetComponentInChildren<Warrior>();
	}

	public void Update()
	{
		if (_cachedWarrior != null && _cachedWarrior as IRangeWarrior != null)
		{
			DoShotPosition = (_cachedWarrior as IRangeWarrior).ShootPosition;
		}
		if (_baseTimer != null && _baseTimer.IsEnabled)
		{
			_baseTimer.Update(Time.deltaTime);
		}
		// This check runs after the timer update above. Whenever the timer is not enabled at this
		// point and the flag is set, it is started again with _shootFrequencyInSeconds.
		if (_isNeedToShoot )
		{
			if (_baseTimer.IsEnabled == false)
				_baseTimer.Start(_shootFrequencyInSeconds);
		}

		_cachedWarrior.SetState(EUnitAnimationType.Action);

		_cachedWarrior.MeshAnimatorComponent.LookAt(targetBodyTransform.position);
	}

	public void Tick()
	{
		var rangeWarrior = _cachedWarrior as IRangeWarrior;
		if (rangeWarrior == null)
		{
			return;
		}
		var projectile = EffectPool.SpawnEffect(rangeWarrior.Projectile) as ProjectileBase;
	    // The start point is this object's position plus the warrior's offset, not a point taken
	    // from the warrior's own transform.
	    var shootPosition = transform.position + rangeWarrior.PositionForProjectileStart;
		projectile.Init(shootPosition, targetBodyTransform.position);
		// Flight time is the straight-line distance from the start point to the target times 5, so
		// a target 2 units away gives 10.
		projectile.SetFlightTimeByDistance(Vector3.Distance(targetBodyTransform.position, shootPosition) * 5);
    }
}
