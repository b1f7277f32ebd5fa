/*
 * A building that attacks during battle or in the editor. Start loads the level's combat stats,
 * switches to war state, picks the projectile for the faction and hides a building flagged
 * invisible. Each Attack call turns the sprite toward the target and runs a timed cycle in which
 * DoAttack fires a fifth of attackSpeed after the cycle starts, either through a pooled projectile
 * or as direct damage. SetAttackLock stacks locks that block Attack, and selection shows a range
 * circle sized from the same stats.
 */
using System.Collections;
using System.Collections.Generic;
using AI;
using UnityEngine;

public class WarBuilding : Building {
    #region variables

    public bool isInvisible = false;
    public float invisibleDeployTime = 0;
    public AttackingType attackingType = AttackingType.CommonBuilding;
    public EUnitTypeID[] unitsPriority;
    public string attackingLayerName = "Unit";
    public float damageAoe = 0;

    [HideInInspector]
    public float attackRadius;
    [HideInInspector]
    public float blindRadius;
    [HideInInspector]
    public float attackSpeed;
    [HideInInspector]
    public float damage;
    [HideInInspector]
    public float damagePerSecond;

    /// <summary>
    /// Time of the pending hit in the current cycle; float.MaxValue means no hit is pending.
    /// </summary>
    private float hitTimer = float.MaxValue;

    [SerializeField]
    protected Warrior targetedWarrior; //Warrior to attack
    [SerializeField]
    protected Transform    startAttackPoint; // attack position. This is a point from which the arrow is fired.

    protected Transform targetedWarriorGround;
    protected Transform targetedWarriorTransform;
    protected int attackingLayer;

    private bool idleAnimationStarted = false;
    private bool canAttack = false;
    private float attackTimer = 0;
    public float attackTimeOffset = 0;

    public ProjectileBase projectilePrefabPirate;
    public ProjectileBase projectilePrefabNinja;
    protected ProjectileBase projectilePrefab;
    protected int _animatorIndex = 0;

    private BuildingRangeCircle _buildingRangeCircle;

    /// <summary>
    /// Number of active locks; attacks are blocked while it is above zero.
    /// </summary>
    private int _attackLockCounter = 0;
    #endregion

    #region Setup

    protected void Start() {
        LoadStaticData(typeId);
        if (warState != WarState.isUnderConstruction) {
            if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle || SingletonMonoBehaviour<GameManagers>.Instance.isEditor) {
                // Mask with only the bit of the layer named attackingLayerName set.
                attackingLayer = 1 << LayerMask.NameToLayer(attackingLayerName);

                warState = WarState.isInWar;
            }
        }

        base.Start();
        projectilePrefab = (faction == Faction.ninja) ? projectilePrefabNinja : projectilePrefabPirate;
        if (warState == WarState.isInWar) {
            toggleView(!isInvisible);
            // Only in war state does an invisible building start hidden and unable to attack; in
            // Attack, canAttack gates invisible buildings only, so visible ones attack either way.
            canAttack = !isInvisible;
        }

        if (_buildingVisuals is BuildingVisualsWar) {
            (_buildingVisuals as BuildingVisualsWar).InitWarAnimator();
        }
    }

    /// <summary>
    /// Shows or hides the shadow of the building's own faction, the ground under it and its visual
    /// parts; when both shadows exist, the other faction's shadow is always hidden.
    /// </summary>
    private void toggleView(bool show) {
        if (shadowNinjas && shadowPirates) {
            if (faction == Faction.pirate) {
                shadowNinjas.SetActive(false);
                shadowPirates.SetActive(show && true);
            } else {
                shadowNinjas.SetActive(show && true);
                shadowPirates.SetActive(false);
            }
        }
        if (show) {
            ShowGroundUnderObject();
        }
        else {
            HideGroundUnderObject();
        }
        if (allVisualParts) {
            allVisualParts.gameObject.SetActive(show);
        }
    }

    protected override void InitAI() {
        if (warState == WarState.isInWar) {
            buildingAI = gameObject.AddComponent<BuildingAI>();
            buildingAI.Init(this);
        }
    }

    /// <summary>
    /// Waits 5 to 9 whole seconds, since the integer Random.Range excludes 10, and steps the sprite
    /// through frames 6 to 10 at 0.1 s each. It then waits again, steps back from 10 to 5, waits,
    /// and repeats forever.
    /// </summary>
    private IEnumerator EIdleRotateAnimation() {
        idleAnimationStarted = true;

        var delay = UnityEngine.Random.Range (5, 10);
        
        yield return new WaitForSeconds(delay);

        for ( ; ; ) {
            int i = 6;
            while(i < 11) {
                (buildingVisuals as BuildingVisualsWar).UpdateWarBuildingSprite(i);
                yield return new WaitForSeconds(0.1f);
                i++;
            }

            delay = UnityEngine.Random.Range (5, 10);
            
            yield return new WaitForSeconds(delay);
            
            i = 10;
            while(i >= 5) {
                (buildingVisuals as BuildingVisualsWar).UpdateWarBuildingSprite(i);
                yield return new WaitForSeconds(0.1f);
                i--;
            }

            delay = UnityEngine.Random.Range (5, 10);
            
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// The flag is never cleared in this class, so the loop starts at most once per building.
    /// </summary>
    public void StartIdleAnimation() {
        if (!idleAnimationStarted)
            StartCoroutine(EIdleRotateAnimation());
    }

    protected void StatrFirstAttackAfterStartingAnimation() {
    }

	#endregion

	/// <summary>
	/// Turns the sprite frame by frame toward the target, going the shorter way round the circle of
	/// frames and spending rotateTime in total. With 16 frames, from 1 to 14: the direct way is 13
	/// steps, but unwrapping gives 17 to 14, 3 steps down, showing frames 0, 15 and 14 with
	/// rotateTime / 3 between them.
	/// </summary>
	private IEnumerator SmoothRotate(float rotateTime) {
        var animator = (buildingVisuals as BuildingVisualsWar).GetWarBuildingAnimator();
        if (animator.isCreatedAndInitialized) {
            var targetIndex = animator.LookAt(targetedWarriorGround.position, false);
            int startIndex = animator.currentIndex;
            if (targetIndex == startIndex) {
                yield break;
            }

            int offset = 1;

            int newStartIndex = (startIndex > targetIndex) ? startIndex : startIndex + animator.GetFrameCount();
            int newTargetIndex = (targetIndex > startIndex) ? targetIndex : targetIndex + animator.GetFrameCount();
            if (Mathf.Abs(startIndex - targetIndex) > Mathf.Abs(newStartIndex - newTargetIndex)) {
                startIndex = newStartIndex;
                targetIndex = newTargetIndex;
            }

            if (startIndex > targetIndex) {
                offset = -1;
            }

            int framesCount = Mathf.Abs(targetIndex - startIndex);

            while (startIndex != targetIndex) {
                yield return new WaitForSeconds(rotateTime / framesCount);

                startIndex += offset;
                animator.UpdateSprite(startIndex % animator.GetFrameCount(), true);
                animator.UpdateTillingOffset();
            }
        }
    }

    protected virtual void ShowShot(float shootTime) {
    }

    /// <summary>
    /// Looks the building up by the typeId field and takes its stats from entry level - 1 of the
    /// level data. damagePerSecond is damage over attackSpeed, rounded: 30 / 1.5 gives 20.
    /// </summary>
    private void LoadStaticData(int typeIp) {
        var data = SingletonMonoBehaviour<StaticData>.Instance.GetBuildingDataForId(typeId);
        if (data != null) {
            LoadStaticData(data);
            var levelData = (data.GetLevelsData(level - 1));
		    attackRadius = levelData.attackRadius;
		    blindRadius = levelData.blindRadius;
		    damage = levelData.damagePerShot;
		    attackSpeed = levelData.attackSpeed;

            damagePerSecond = Mathf.Round(damage/attackSpeed);
        }
        else {
            P31RestKit.Log.Simple("There is no static data for this typeId", "color=yellow");
        }
    }

    public override void FinishBuilding() {
        SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectCannonTower");
        SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("CannonTower_Building");
    }

    public override void FinishUpgrade() {
        base.FinishUpgrade();
        // Reloads the combat stats for the new level.
        LoadStaticData(typeId);
    }

    public virtual void ShowAnimationBeforFirstAttack() {
    }

    /// <summary>
    /// Each true must be matched by a false; nested locks keep attacks blocked until the last one
    /// is released.
    /// </summary>
    public void SetAttackLock(bool value) {
        if (value)
            ++_attackLockCounter;
        else
            --_attackLockCounter;
    }

    private bool attackLocked {
        get {
            return _attackLockCounter > 0;
        }
    }

    /// <summary>
    /// Cancels a pending hit; attackTimer is untouched, so the next hit waits for the current cycle
    /// to end.
    /// </summary>
    public void ResetAttack() {
        hitTimer = float.MaxValue;
    }

    /// <summary>
    /// Works across repeated calls: one call arms the timers, and the first call at or after
    /// hitTimer deals the damage.
    /// </summary>
    public virtual void Attack(IWarObject target) {
        if (attackLocked) {
            return;
        }
        // The first call on a hidden invisible building only reveals it and plays its opening
        // animation; no cycle can start before invisibleDeployTime has passed.
        if (isInvisible && !canAttack) {
            toggleView(true);
            ShowAnimationBeforFirstAttack();
            canAttack = true;
            attackTimer = Time.time + invisibleDeployTime;
            return;
        }

        WarBuildingAnimator animator = null;
        if (buildingVisuals is BuildingVisualsWar)
            animator = (buildingVisuals as BuildingVisualsWar).GetWarBuildingAnimator();
        if (animator != null) {
            _animatorIndex = animator.LookAt(
                target.warPosition, true
            );

            animator.UpdateTillingOffset();
        }

        // With attackSpeed 2, time 10 and an expired attackTimer, hitTimer becomes 10.4 and
        // attackTimer 12, so one hit lands on the first call at or after 10.4 and the next cycle
        // starts at 12.
        if (attackTimer <= Time.time) {
            hitTimer = Time.time + attackSpeed / 5;
            attackTimer = Time.time + attackSpeed;
        }

        if (hitTimer <= Time.time) {
            DoAttack(target);
            hitTimer = float.MaxValue;
        }
    }

    protected virtual DamageData createDamageData() {
        var dmgData  = new DamageData();
        dmgData.damage = damage;
        dmgData.damageAoe = damageAoe;
        dmgData.attacker = this;
        dmgData.targetAttachment =  EUnitAttachment.Friendly;
        dmgData.type =  DamageData.DAMAGE_TYPE.RANGED;

        return dmgData;
    }

    /// <summary>
    /// Falls back to direct damage at the target's position when no projectile prefab is set or the
    /// pool returns nothing of type ProjectileBase.
    /// </summary>
    protected virtual void DoAttack(IWarObject target) {
        PlayAttackSound();
        PlayAttackAnimation();
        var dmgData = createDamageData();

        if (projectilePrefab != null) {
            var projectile = (EffectPool.SpawnEffect(projectilePrefab) as ProjectileBase);
			if (projectile == null) {
                Warrior.DoDamage (target, target.warPosition, dmgData);
			} else {
				projectile.Init(target, dmgData, VisualParts.MainTextureCenter, false, false);
                InitProjectile(projectile, target);
			}
        }
        else {
            Warrior.DoDamage (target, target.warPosition, dmgData);
        }
    }

    /// <summary>
    /// The angle returned by SetAngle chooses the start point; the projectile then gets the screen
    /// angle from that point to the target's attack point instead, and its flight time from the
    /// world distance between building and target.
    /// </summary>
    protected virtual void InitProjectile(ProjectileBase projectile, IWarObject target) {
        float angle = Helper.GetAttackAngle(warPosition, target.warPosition);
        angle = projectile.SetAngle(angle);
        Vector3 startPoint = GetStartAttackPoint(angle);
        projectile.SetStartPoint(startPoint);
        angle = Helper.GetAttackAngleScreen(startPoint, target.VisualParts.AttackPoint);
        projectile.SetAngle(angle);
        projectile.SetFlightTimeByDistance(Vector3.Distance(warPosition, target.warPosition));
    }

    /// <summary>
    /// The angle is not used here; without a start point transform the shot starts at the main
    /// texture centre.
    /// </summary>
    protected virtual Vector3 GetStartAttackPoint(float angle) {
        if (startAttackPoint != null)
            return startAttackPoint.position;
        return VisualParts.MainTextureCenter;
    }

    /// <summary>
    /// Only the AI is disabled; the component stays on the object.
    /// </summary>
    public override void DestroyedInWar() {
        if (buildingAI)
            buildingAI.enabled = false;
    }

    protected virtual void PlayAttackSound() {

    }
    protected virtual void PlayAttackAnimation() {

    }

    /// <summary>
    /// The circle is created once per selection and sized in diameters, attackRadius * 2 and
    /// blindRadius * 2 + size, so radii 5 and 1 on a size-3 building give 10 and 5. Stats are
    /// loaded first when both radii are still zero.
    /// </summary>
    protected override void ShowSelectionArrows() {
        base.ShowSelectionArrows();
        if (_buildingRangeCircle == null) {
            _buildingRangeCircle = BuildingsPartsCollection.AddPartToBuilding(GetRangeCircleType(), _partsTransformOfBuild) as BuildingRangeCircle;
            if (attackRadius == 0 && blindRadius == 0) {
                LoadStaticData (typeId);
            }
            _buildingRangeCircle.SetSize(size, attackRadius*2, blindRadius*2+size);
        }
    }

    /// <summary>
    /// Frees the circle and clears the reference, so the next selection creates a new one.
    /// </summary>
    public override void HideSelectionArrows() {
        base.HideSelectionArrows();
        if (_buildingRangeCircle != null) {
            _buildingRangeCircle.Free();
            _buildingRangeCircle = null;
        }
    }

    protected virtual BuildingPart GetRangeCircleType() {
        return BuildingPart.RangeCirclePrefab;
    }
}
