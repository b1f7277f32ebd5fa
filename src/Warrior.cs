/*
 * Defines a combat unit that, in battle, gets a WarriorAI component and attacks on a timed cycle.
 * Attack starts the action animation and schedules a hit halfway through the attack interval.
 * DoAttack then builds a DamageData, and DoDamage applies it either to one target or to every
 * warrior and building inside a sphere. GotHit reduces incoming damage while a shield is active,
 * clamps health and destroys the unit at zero. Outside battle, a warrior attached to a Camp
 * wanders to random points in the camp's footprint, driven by Idle and ReachedDestination. Ability
 * buffs are counted, so stacked effects are restored only when the last one is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Warrior : Unit, IVisualComponent, IWarObject {

    [SerializeField]
    private List<Vector3> _spawnEffectPointsOnTexture;
    public  AttackTargetType  attackTargetType;
    public  PriorityTarget    priorityTarget;
    [HideInInspector]
    public  AI.AbstractAI unitAI;
    /// <summary>
    /// Time.time at which the next attack cycle may begin. It starts at zero, so the first Attack
    /// call starts a cycle at once.
    /// </summary>
    protected float attackTimer;

    public List<WarriorStep> warriorSteps;

    /// <summary>
    /// These static events fire for every Warrior instance, so subscribers receive hits and deaths
    /// from all units.
    /// </summary>
    public  static event Action<Warrior>         unitDeadEvent;
    public  static event Action<Warrior, float>  gotHitEvent;
    public          event Action                 reachDestinationEvent;

    public ProjectileBase projectilePrefabPirate;
    public ProjectileBase projectilePrefabNinja;
    protected ProjectileBase projectilePrefab;

    public EUnitAttachment targetAttachment = EUnitAttachment.Enemy;

    /// <summary>
    /// Wander state: idleCenterPos is the camp's position and idleOffset is a random offset inside
    /// the camp's size. idleTimer counts up to endIdleTime before the next move.
    /// </summary>
    private Vector3 idleOffset   = Vector3.zero;
    private Vector3 idleCenterPos;
    private float   idleTimer    = 0.0f;

    /// <summary>
    /// x is the minimum and y the maximum wait in seconds between wander moves, drawn with
    /// Random.Range.
    /// </summary>
    public Vector2  rangeTimInIdle = new Vector2(1f, 5f);

    private float   endIdleTime  = 0.5f;

    /// <summary>
    /// Splash radius. A value above zero makes DoDamage hit everything in a sphere instead of only
    /// the target.
    /// </summary>
    public float damageRange; 

    [SerializeField]
    private BuildingHealthBar healthBar;

    [SerializeField]
    private Vector3 healthBarPosition;

    public AttackType attackType {
        get; private set;
    }

    /// <summary>
    /// float.MaxValue means no hit is pending. Attack sets it to the hit moment and clears it after
    /// the hit lands.
    /// </summary>
    protected  float hitTimer = float.MaxValue;

    protected virtual void Start() {
        // Snapshots the starting health as the cap that GotHit and Heal clamp against.
        UnitData.TotalHealth = UnitData.Health;
        warriorSteps = new List<WarriorStep>();

        // For example, an AttackRange of 1 gives MELEE and 1.5 gives RANGED.
        attackType = UnitData.AttackRange > 1 ? AttackType.RANGED : AttackType.MELEE;

        // Only battle scenes get an AI. Otherwise unitAI stays null, and MoveToPoint checks for
        // that.
        InitAI();

        InitActiveTypes();

        projectilePrefab = UserData.isNinjaFaction ? projectilePrefabNinja : projectilePrefabPirate;

        // Subscribed here and removed in OnDestroy.
        ResearcesManager.Instance.finishUnitResearch += OnFinishUnitResearch;
    }

    protected virtual void InitAI() {
        if(GameManagers.Instance.isBattle) {
            unitAI = gameObject.AddComponent<AI.WarriorAI>();
            unitAI.Init(this);
        }
    }

    /// <summary>
    /// Maps priorityTarget to the building type set that is copied into each DamageData. Any other
    /// value uses the default set.
    /// </summary>
    private void InitActiveTypes() {

        switch(priorityTarget) {
            case PriorityTarget.Defence:
                activeTypes = ConstConfig.AI_DEFENCE_TYPES;
                break;
            case PriorityTarget.Resource:
                activeTypes = ConstConfig.AI_RESOURCE_TYPES;
                break;
            case PriorityTarget.Wall:
                activeTypes = ConstConfig.AI_WALL_TYPES;
                break;
            default:
                activeTypes = ConstConfig.AI_DEFAULT_TYPES;
                break;
        }
    }

    public SceneBuilder.BuildingTypeID[] activeTypes {
        get; set;
    }


    #region IVisualComponent implementation
    Transform IVisualComponent.TextureParentTransform {
        get {
            if(AnimationSheetControlTransform == null) {
                return null;
            }
            return (AnimationSheetControlTransform);
        }
    }

    /// <summary>
    /// True while at least one SetShield call is unmatched by RemoveShield.
    /// </summary>
    private bool isShieldActive { get { return _shieldCounter > 0; } }

    Vector3 IVisualComponent.GroundCenter {
        get {
            if(GroundControlTransform == null) {
                return Vector3.zero;
            }
            return GroundControlTransform.position;
        }
    }

    Vector3 IVisualComponent.MainTextureCenter {
        get {
            if(AnimationSheetControlTransform == null) {
                return Vector3.zero;
            }
            return AnimationSheetControlTransform.position;
        }
    }

    /// <summary>
    /// Fixed world offsets in front of and behind the sprite. Both return Vector3.zero when there
    /// is no sprite transform.
    /// </summary>
    Vector3 IVisualComponent.BeforeMainTextureCenter {
        get {
            if(AnimationSheetControlTransform == null) {
                return Vector3.zero;
            }
            return AnimationSheetControlTransform.position + new Vector3(-1, 2f,-1);
        }
    }

    Vector3 IVisualComponent.AfterMainTextureCenter {
        get {
            if(AnimationSheetControlTransform == null) {
                return Vector3.zero;
            }
            return AnimationSheetControlTransform.position + new Vector3( 1, -2f, 1);
        }
    }

    public virtual Vector3 AttackPoint {
        get {
            return VisualParts.MainTextureCenter;
        }
    }

    List<Vector3> IVisualComponent.SpawnEffectPointsOnTexture {
        get {
            if(_spawnEffectPointsOnTexture == null) {
                _spawnEffectPointsOnTexture = new List<Vector3>();
            }
            return _spawnEffectPointsOnTexture;
        }
    }
    #endregion

    /// <summary>
    /// The war-end handler is added only in battle. It removes itself when it fires, and OnDestroy
    /// removes it again; removing a handler that is not subscribed does nothing.
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();

        if(IsBattle) {
            WarRegister.onWarWasEndedEvent += WarRegister_onWarWasEndedEvent;
        }
    }

    private void OnDestroy() {
        if(BuildingWasAttach) {
            AttachedBuilding.repositionEvent -= Camp_RepositionEvent;
        }
        if(IsBattle) {
            WarRegister.onWarWasEndedEvent -= WarRegister_onWarWasEndedEvent;
        }
        // Guards against the manager's Instance being null when this object is destroyed.
        if(ResearcesManager.Instance != null) {
            ResearcesManager.Instance.finishUnitResearch -= OnFinishUnitResearch;
        }
    }

    /// <summary>
    /// On war end, a warrior whose ground object is still active drops to idle and has its path
    /// finding disabled.
    /// </summary>
    private void WarRegister_onWarWasEndedEvent() {
        WarRegister.onWarWasEndedEvent -= WarRegister_onWarWasEndedEvent;
        if(GroundControlTransform != null && GroundControlTransform.gameObject.activeSelf) {
            SetState(EUnitAnimationType.Idle, true);
            PathFinderControl.Disable();
        }
    }

    public bool isAlive {
        // Unity's overloaded == makes a destroyed warrior compare equal to null, so it reads as
        // dead even with health left.
        get { return (UnitData.Health > 0 && this != null); }
    }

    public Vector3  warPosition {
        get { return GroundControlTransform.position; }
    }

    public IVisualComponent VisualParts {
        get {
            return (this);
        }
    }

    public void Dest() {
        if(reachDestinationEvent != null)
            reachDestinationEvent();
    }

    /// <summary>
    /// Does nothing unless attached. Once the accumulated time passes endIdleTime, it picks a fresh
    /// offset within the camp's size bounds, walks there and draws a new wait. For example, with
    /// rangeTimInIdle (1, 5) the next wait is 1 to 5 seconds. The very first wait is 0.5 seconds.
    /// </summary>
    public override void Idle() {
        if(AttachedBuilding == null)
            return;

        idleTimer += Time.deltaTime;

        if(idleTimer > endIdleTime) {
            Camp camp = AttachedBuilding as Camp;
            idleOffset       = Helper.RandomVector3(camp.minPhysicalSize, camp.maxPhysicalSize);
            MoveToPoint(idleCenterPos + idleOffset, 0,false);
            idleTimer     = 0;
            endIdleTime   = Random.Range(rangeTimInIdle.x, rangeTimInIdle.y);
        }
    }

    /// <summary>
    /// When the camp moves, it re-centres the wander area and walks to the new centre plus the
    /// current offset.
    /// </summary>
    private void Camp_RepositionEvent(Vector2 pos, Vector2 lastPos) {
        idleCenterPos = new Vector3(AttachedBuilding.myTransform.position.x, AttachedBuilding.myTransform.position.y, AttachedBuilding.myTransform.position.z);
        MoveToPoint(AttachedBuilding.myTransform.position + idleOffset, 0, false);
    }

    /// <summary>
    /// Only Camp buildings start the wander behaviour. OnDestroy removes the reposition
    /// subscription when BuildingWasAttach is set.
    /// </summary>
    public override void AttachToBuild(Building building) {
        base.AttachToBuild(building);
        if(building as Camp) {
            Camp targetBuild = building as Camp;
            idleOffset       = Helper.RandomVector3(targetBuild.minPhysicalSize, targetBuild.maxPhysicalSize);
            idleCenterPos    = new Vector3(building.myTransform.position.x, building.myTransform.position.y, building.myTransform.position.z);
            MoveToPoint(idleCenterPos + idleOffset, 0, false);
            targetBuild.repositionEvent += Camp_RepositionEvent;
        }
    }     

    /// <summary>
    /// In battle, arrival is passed on to reachDestinationEvent listeners. Otherwise the wander
    /// timer restarts with a new random wait before the next move.
    /// </summary>
    protected override void ReachedDestination() {
        if(IsBattle) {
            if(reachDestinationEvent != null)
                reachDestinationEvent();
        } else {
            idleTimer   = 0;
                    endIdleTime = Random.Range(rangeTimInIdle.x, rangeTimInIdle.y);
            SetState(EUnitAnimationType.Idle, true);
        }
    }

    /// <summary>
    /// A shield cuts damage by a percentage chosen by current health. For example, damage 50 at
    /// health 300 with shieldOver200 20 gives 50 - 10 = 40. Exactly one branch applies because
    /// health is unchanged between the two checks. Percentages above 100 would go negative and are
    /// floored at 0. Listeners see the reduced amount before health changes, and the death event
    /// fires before the unit is destroyed.
    /// </summary>
    public void GotHit(DamageData damageData) {
        float damage = damageData.damage;
        if(isShieldActive) {
            if(damage > 0f) {
                if(UnitData.Health > 200f) {
                    damage = (damage) - ((damage) * (shieldOver200 / 100f));
                }
                if(UnitData.Health <= 200f) {
                    damage = (damage) - ((damage) * (shieldUnder200 / 100f));
                }
                if(damage < 0) {
                    damage = 0;
                }
            }
        }


        if(gotHitEvent != null) {
            gotHitEvent(this, damage);
        }

        // The clamp keeps health between 0 and TotalHealth, so negative damage can never push it
        // past the cap.
        UnitData.Health = Mathf.Clamp(UnitData.Health - damage, 0, UnitData.TotalHealth);
        if(healthBar != null) {
            healthBar.SetBarValues(UnitData.Health, UnitData.TotalHealth);
        }
        if(UnitData.Health <= 0) {
            if(unitDeadEvent != null) {
                unitDeadEvent(this);
            }
            PlayDeathSound();
            DestroyUnit();
        }
    }

    #region ability effects
    /// <summary>
    /// Counters of active buffs. Each Set/Increase call adds one and each matching restore call
    /// removes one.
    /// </summary>
    private int _shieldCounter;
    private int _attackSpeedCounter;
    private int _damageCounter;
    private int shieldUnder200;
    private int shieldOver200;

    public void Heal(float healthPoints) {
        UnitData.Health += healthPoints;
        if(UnitData.Health > UnitData.TotalHealth) {
            UnitData.Health = UnitData.TotalHealth;
        }
        if(healthBar != null) {
            healthBar.SetBarValues(UnitData.Health, UnitData.TotalHealth);
        }
    }

    /// <summary>
    /// The factor always applies to OriginalAttackSpeed, so buffs do not compound and the latest
    /// one wins. For example, original 1 with factor 1.5 gives 1.5, and a second call with 2 gives
    /// 2, not 3.
    /// </summary>
    public void IncreaseAttackSpeed(float factor) {
        UnitData.AttackSpeed = UnitData.OriginalAttackSpeed * factor;
        _attackSpeedCounter++;
    }

    public bool isFullHealth {
        get { return (UnitData.Health >= UnitData.TotalHealth); }
    }

    /// <summary>
    /// The speed is restored only when the last stacked buff is removed. The return value reports
    /// whether that happened.
    /// </summary>
    public bool AttackSpeedToNormal() {
        _attackSpeedCounter--;
        if(_attackSpeedCounter == 0) {
            UnitData.AttackSpeed = UnitData.OriginalAttackSpeed;
        }
        return (_attackSpeedCounter == 0);
    }

    /// <summary>
    /// A new shield overwrites both percentages. The counter tracks how many shields are still
    /// active.
    /// </summary>
    public void SetShield(int under200, int over200) {
        shieldUnder200 = under200;
        shieldOver200  = over200;
        _shieldCounter++;
    }

    /// <summary>
    /// Returns true when the last shield is removed. The percentages stay stored but are ignored
    /// once isShieldActive is false.
    /// </summary>
    public bool RemoveShield() {
        _shieldCounter--;
        return (_shieldCounter == 0);
    }

    /// <summary>
    /// Same pattern as attack speed: based on OriginalDamage, with the latest factor winning.
    /// </summary>
    public void IncreaseDamage(float factor) {
        UnitData.Damage = UnitData.OriginalDamage * factor;
        _damageCounter++;
    }

    public bool DamageToNormal() {
        _damageCounter--;
        if(_damageCounter == 0) {
            UnitData.Damage = UnitData.OriginalDamage;
        }
        return (_damageCounter == 0);
    }
    #endregion

    /// <summary>
    /// Cancels a hit that was scheduled but has not landed yet.
    /// </summary>
    public void ResetAttack() {
        hitTimer = float.MaxValue;
    }

    /// <summary>
    /// Targets the side opposite this unit. Any attachment other than Friendly targets Friendly.
    /// Melee or ranged follows the attackType set in Start.
    /// </summary>
    protected virtual DamageData createDamageData() {
        DamageData damageData = new DamageData();
        damageData.damage = UnitData.Damage;
        damageData.extraDamage = UnitData.ExtraDamage;
        damageData.damageAoe = damageRange;
        damageData.activeTypes = activeTypes;
        damageData.attacker = this;
        if(UnitAttachment == EUnitAttachment.Friendly) {
            damageData.targetAttachment = EUnitAttachment.Enemy;
        }else {
            damageData.targetAttachment = EUnitAttachment.Friendly;
        }

        if(attackType == AttackType.MELEE) {
            damageData.type = DamageData.DAMAGE_TYPE.MELEE;
        }else {
            damageData.type = DamageData.DAMAGE_TYPE.RANGED;
        }
        return damageData;
    }

    protected virtual void DoAttack(IWarObject target) {
        PlayAttackSound();
        MeshAnimatorComponent.LookAt(target.warPosition, true);
        DoDamage(target, target.warPosition, createDamageData());
    }

    /// <summary>
    /// If the target is gone or dead, the splash still lands at the last known position. Without
    /// splash, only a living target is hit.
    /// </summary>
    public static void DoDamage(IWarObject target, Vector3 lastTargetPosition, DamageData damageData) {
        var tmpTargetPosition = (target == null || !target.isAlive) ? lastTargetPosition : target.warPosition;
        if(damageData.damageAoe > 0) {
            // Bitmask selecting physics layers 10, 11 and 12 for the overlap query.
            var layerMask = ((1 << 10) | (1 << 11) | (1 << 12));
            var hits = Physics.OverlapSphere(tmpTargetPosition, damageData.damageAoe, layerMask);
            for(int i = 0; i < hits.Length; i++) {
                if(hits[i] != null) {
                    // One collider may yield both a warrior and a building, and Attack evaluates
                    // each of them.
                    Warrior warrior   = hits[i].GetComponentInChildren<Warrior>();
                    Building building = hits[i].GetComponent<Building>();
                    if(target is Warrior) {
                        Attack(damageData, warrior, ((Warrior)target), building);
                    } else {
                        Attack(damageData, warrior, null, building);
                    }
                }
            }
        } else if (target != null && target.isAlive) {
            (target).GotHit(damageData);
        }
    }

    /// <summary>
    /// A splashed warrior is hit only if it is alive, on the targeted side and shares the primary
    /// warrior target's walk type. When the primary target is not a warrior, no warriors are
    /// splashed. Buildings are hit only by damage aimed at Enemy, and only when there is no warrior
    /// target or that target walks OnGround.
    /// </summary>
    private static void Attack(DamageData damageData, Warrior warrior, Warrior trgt, Building building) {
        if(warrior != null && warrior.isAlive && warrior.UnitAttachment == damageData.targetAttachment &&
                        trgt != null && 
                        warrior.PathFinderControl.walkType == trgt.PathFinderControl.walkType) {
            warrior.GotHit(damageData);
        }
        if(building != null && building.isAlive && damageData.targetAttachment == EUnitAttachment.Enemy) {
            if((trgt != null && trgt.PathFinderControl.walkType == PathFinderController.WalkType.OnGround) || trgt == null) {
                building.GotHit(damageData);
            }
        }
    }

    public virtual void OnSpawned() {
    }

    protected virtual void PlayAttackSound() {
    }

    protected virtual void PlayDeathSound() {
    }

    /// <summary>
    /// For example, at AttackSpeed 2 a cycle lasts 0.5 s and the hit lands 0.25 s in. The hit is
    /// checked only inside this method, so it lands on the first call at or after that moment.
    /// </summary>
    public virtual void Attack(IWarObject target) {
        if(attackTimer <= Time.time) {
            SetState(EUnitAnimationType.Action, true);
            MeshAnimatorComponent.StartHit();
            hitTimer    = Time.time + (1 / UnitData.AttackSpeed)/2;
            attackTimer = Time.time + (1 / UnitData.AttackSpeed);
        }
        if(hitTimer <= Time.time) {
            DoAttack(target);
            hitTimer = float.MaxValue;
        }
    }

    /// <summary>
    /// Moves to exact coordinates ignore stopOffset and use a stopping distance of 0. Only those
    /// moves are reported to the AI.
    /// </summary>
    public override void MoveToPoint(Vector3 point, float stopOffset, bool isMovingToCoords = false) {
        
        if(isMovingToCoords) {
            base.MoveToPoint(point, 0f);
            PathFinderControl.stoppingDistance = 0;
        } else {
            base.MoveToPoint(point, stopOffset);
            PathFinderControl.stoppingDistance = stopOffset;
        }

        if(isMovingToCoords && unitAI != null) {
            unitAI.StartMovingToTarget(point);
        }
    }
}
