/*
 * Moves a pooled effect from startPosition to its target over flyTime seconds. An Init overload
 * sets the points, speed and flyTime, and FixedUpdate advances progressTime and passes the
 * curve-mapped progress to Fly. Once progress reaches 1, OnTargetReach applies damage through
 * Warrior.DoDamage, frees the object and spawns the hit effect. Subclasses override Fly,
 * OnTargetReach, UpdateTargetPosition and GetRotationOffset, and can clear _canFly to hold the
 * projectile until they set it again.
 */
using System;
using UnityEngine;

public class ProjectileBase : EffectBase
{
    public float speed;
    /// <summary>
    /// Maps time progress (0 to 1) to path progress; the default linear curve leaves it unchanged.
    /// </summary>
    public AnimationCurve speedCurve = AnimationCurve.Linear(0, 0, 1, 1);

    [SerializeField]
    private bool _useSpeedFromPrefab;

    [SerializeField]
    protected EffectBase shootEffect;

    [SerializeField]
    protected EffectBase hitEffect;

    protected IWarObject target;
    protected Vector3 lastTargetPosition;
    protected Vector3 startPosition;
    /// <summary>
    /// Horizontal offset added to the landing point for building targets.
    /// </summary>
    protected Vector3 randomTargetMargin;

    protected DamageData damageData;
    protected float flyTime;
    private float progressTime;
    /// <summary>
    /// Fixed X and Y rotation used by SetAngle and the shoot effect; only Z varies.
    /// </summary>
    private float DEFAULT_ROTATION_X = 42f;
    private float DEFAULT_ROTATION_Y = 45f;
    
    public float rotationOffset;

    protected bool _shootEffectAdded;
    /// <summary>
    /// While false, FixedUpdate neither moves the projectile nor checks arrival.
    /// </summary>
    protected bool _canFly = true;

    /// <summary>
    /// Point-to-point setup. lastTargetPosition is replaced only if target holds a live object with
    /// VisualParts. flyTime is the straight distance over speed, so 10 units at speed 5 gives 2
    /// seconds.
    /// </summary>
    public virtual void Init(Vector3 startPosition, Vector3 targetPod)
    {
        this.startPosition = startPosition;
        this.lastTargetPosition = targetPod;

        UpdateTargetPosition();

        if (!_useSpeedFromPrefab)
        {
            speed = ConstConfig.PROJECTILE_SPEED;
        }

        flyTime = Vector3.Magnitude(lastTargetPosition - startPosition) / speed;

        SetAngle(Helper.GetAttackAngleScreen(lastTargetPosition, startPosition));

        progressTime = 0;
    }

    /// <summary>
    /// Target setup. The aim point is read again on each FixedUpdate while the target lives.
    /// </summary>
    public virtual void Init(IWarObject target, DamageData damageData, Vector3 startPosition, bool useDefaultAngle = false, bool useDefaultAngleForInitEffect = false)
    {

        this.target = target;
        this.damageData = damageData;
        this.startPosition = startPosition;

        UpdateTargetPosition();
        
        if (target is Building)
        {
            float zeroRadiusBuilding = (target as Building).size * 0.25f * ConstConfig.BUILDING_BOUNDS_SCALE;

            // For a building of size 4, the offset lies within 1 unit of the centre on the XZ
            // plane, since y is zeroed.
            randomTargetMargin = UnityEngine.Random.insideUnitSphere * ((target as Building).size * 0.25f);
            randomTargetMargin.y = 0;
        }
        else
        {
            randomTargetMargin = Vector3.zero;
        }
        
        if (!_useSpeedFromPrefab)
        {
            speed = ConstConfig.PROJECTILE_SPEED;
        }

        flyTime = Vector3.Magnitude(lastTargetPosition - startPosition) / speed;

        // Without useDefaultAngle the rotation is left as it was.
        if (useDefaultAngle)
        {
            SetAngle(Helper.GetAttackAngleScreen(lastTargetPosition, startPosition));
        }

        if (shootEffect != null)
        {
            if (useDefaultAngleForInitEffect)
            {
                float newAngle = Helper.GetAttackAngleScreen(lastTargetPosition, startPosition);

                newAngle += GetRotationOffset();
                
                shootEffect.transform.rotation = Quaternion.Euler(new Vector3(DEFAULT_ROTATION_X, DEFAULT_ROTATION_Y, newAngle));
            }

            // Reset so that FixedUpdate spawns the shoot effect once for this launch.
            _shootEffectAdded = false;
        }



        progressTime = 0;
    }

    /// <summary>
    /// Adds the subclass offset to the screen angle, applies it as the Z rotation and returns the
    /// final angle.
    /// </summary>
    public float SetAngle(float angle)
    {
        angle += GetRotationOffset();

        transform.rotation = Quaternion.Euler(new Vector3(DEFAULT_ROTATION_X, DEFAULT_ROTATION_Y, angle));

        return angle;
    }

    public void SetFlightTimeByDistance(float distance)
    {
        flyTime =  distance / speed;
    }

    public void SetStartPoint(Vector3 startPoint)
    {
        startPosition = startPoint;

        // Repositions the projectile at progress 0 immediately.
        Fly(0f);
    }

    /// <summary>
    /// When the target is null or dead, the last point read is kept, so the projectile still lands
    /// there.
    /// </summary>
    protected virtual void UpdateTargetPosition()
    {
        if (target != null && target.isAlive && target.VisualParts != null)
        {
            lastTargetPosition = target.VisualParts.AttackPoint;
        }
    }

    public void FixedUpdate()
    {
        if (shootEffect != null && !_shootEffectAdded)
        {
            EffectBase spawnedEffect = EffectPool.SpawnEffect(shootEffect);
            spawnedEffect.InitData(startPosition);
            _shootEffectAdded = true;
        }

        if (_canFly)
        {
            UpdateTargetPosition();

            progressTime += Time.fixedDeltaTime;
            // With fixedDeltaTime 0.02 and flyTime 2, progress reaches 1 after 100 steps.
            float progress = progressTime / flyTime;
            if (progress >= 1)
            {
                OnTargetReach();
            }
            else
            {
                float speedProgress = speedCurve.Evaluate(progress);
                Fly(speedProgress);
            }
        }
    }

    protected virtual void Fly(float flyProgress)
    {
        if (CameraManager.Instance != null)
        {
            cachedTransform.position = Vector3.Lerp(startPosition, lastTargetPosition + randomTargetMargin, flyProgress);

            int sort = ConstConfig.MAX_SORTING_VALUE_UNITS - (int)(cachedTransform.position.x + cachedTransform.position.z);
        }
    }

    protected virtual void OnTargetReach()
    {
        // Deactivating the object also stops Unity from calling FixedUpdate on it.
        cachedGameObject.SetActive(false);
        
        Warrior.DoDamage(target, lastTargetPosition, damageData);
        
        Free();
        ShowHitEffect();
    }

    protected virtual void ShowHitEffect()
    {
        if (hitEffect)
        {
            EffectBase spawnedEffect = EffectPool.SpawnEffect(hitEffect);
            // The hit effect is initialised with the target object rather than a point.
            spawnedEffect.InitData(target);
        }
    }

    protected virtual float GetRotationOffset()
    {
        return 0;
    }
}
