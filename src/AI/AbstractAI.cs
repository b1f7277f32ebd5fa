/*
 * Base for per-object AI components. FixedUpdate counts a timer down so UpdateAI runs about every
 * 0.1 seconds, while Tick runs on every fixed step and once in Start. The end-of-war event
 * disables the component, and OnDisable then unsubscribes it.
 */
using UnityEngine;

namespace AI
{
	public abstract class AbstractAI : MonoBehaviour
	{
		abstract public void Init(MonoBehaviour obj);
		
		protected abstract void UpdateAI();
		
		float updateTimer;
		protected bool _isMovingToPoint;
		
		void Start()
		{
			Tick();
		}
		
		void FixedUpdate()
		{
			updateTimer -= Time.deltaTime;
			if( updateTimer <= 0 )
			{
				updateTimer += 0.1f;
				UpdateAI();
			}
			Tick();
		}
		
		protected virtual void Tick()
		{
		}
		
		protected void OnEnable()
		{
			WarRegister.onWarWasEndedEvent += WarWasEnded;
		}
		
		protected void OnDisable()
		{
			WarRegister.onWarWasEndedEvent -= WarWasEnded;
		}
		
		void WarWasEnded()
		{
			enabled = false;
		}
		
		public virtual void StartMovingToTarget(Vector3 point)
		{
			_isMovingToPoint = true;
		}
	}
}
