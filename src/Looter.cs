/*
 * Melee unit that deals one damage hit per attack but shows the melee effect twice: at once, and
 * again when a timer built in Awake and advanced in Update fires.
 */
using CynoTorLibrary.BaseScript;
using System;
using UnityEngine;

public class Looter : Warrior
{
	public int CountOfFramesBetweenHits = 4;

	private BaseTimer _timer;

	private IWarObject _target;

	public Looter()
	{
	}

	private void Awake()
	{
		this._timer = new BaseTimer(new Action(this.Tick));
	}

	protected override void Update()
	{
		base.Update();
		if (this._timer != null && this._timer.IsEnabled)
		{
			this._timer.Update(Time.deltaTime);
		}
	}

	public override void OnSpawned()
	{
		Sounds.Unit_LooterSpawnSound();
	}

	protected override void PlayAttackSound()
	{
		Sounds.Unit_LooterAttackSound();
	}

	protected override void PlayDeathSound()
	{
		Sounds.Unit_LooterDeathSound();
	}

	protected override void DoAttack(IWarObject target)
	{
		this._target = target;
		this.PlayAttackSound();
		this.MeshAnimatorComponent.LookAt(target.warPosition, true);
		Warrior.DoDamage(this._target, this._target.warPosition, this.createDamageData());
		EffectPool.ShowAttackEffect(EEffectType.Mele, this._target, this);
		// The delay is frame time times CountOfFramesBetweenHits, so 0.05 s per frame with the
		// default 4 gives 0.2 s.
		this._timer.Start(this.MeshAnimatorComponent.GetFrameTime * (float)this.CountOfFramesBetweenHits, false);
	}

	public void Tick()
	{
		// Only the visual repeats, on the target stored by DoAttack; no extra damage is dealt.
		EffectPool.ShowAttackEffect(EEffectType.Mele, this._target, this);
	}
}
