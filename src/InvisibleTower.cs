/*
 * Invisible tower war building. Before its first attack it plays an appear animation with smoke,
 * then starts attacking and shows its skull. Each shot stretches a lightning bullet from the tower
 * to the target, with muzzle and ground sprite effects driven by three EffectAnimators that Update
 * advances. Projectiles get a horizontal scale equal to the distance, shortened for downward
 * screen angles.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class InvisibleTower : WarBuilding
{
    /// <summary>
    /// Used by InitProjectile: lengths start at no less than MIN_DISTANCE, the shortening grows up
    /// to MAX_DIFFERENCE, and its multiplier falls from MAX_FACTOR to 1.
    /// </summary>
    const float MIN_DISTANCE = 1.5f;
    const float MAX_DIFFERENCE = 3.19f;
    const float MAX_FACTOR = 2.77f;

    [SerializeField]
    Transform startShotPoint;

    [SerializeField]
    Transform startShotPointOnGround;
        
    [SerializeField]
    Transform bullet;

    [SerializeField]
    Transform fireEffectTransform;

    [SerializeField]
    Transform groundEffectTransform;

    [SerializeField]
    Vector3 bulletScale;

    [SerializeField]
    float bulletAngleOffset;

    [SerializeField]
    SpriteAnimationClip onFireEffectClip;

    [SerializeField]
    SpriteAnimationClip fireEffectClip;

    [SerializeField]
    SpriteAnimationClip groundEffectClip;

    Vector3 myForward;
    Vector3 myRight;

    [SerializeField]
    Transform _showSmokeParentNinja;

    [SerializeField]
    Transform _showSmokeParentPirates;

    private Transform _showSmokeParent;

    [SerializeField]
    EffectBase _showSmokePrefabNinja;

    [SerializeField]
    EffectBase _showSmokePrefabPirates;

    private EffectBase _showSmokePrefab;


    [SerializeField]
    Transform[] _startAttackPoints;

    private float flipTimer = 0;
    private float flipTimerLimit = 0.06f;

    private bool showUpAnimationIsPlayed;
    private Vector3 camForward;
    private Vector3 startShotPosition;
    private Vector3 targetPoint;
    private Vector3 targetGroundPoint;


    private int lastBulletIndex;
    

    public override bool IsWarBuilding()
    {
        return true;
    }

    private EffectAnimator lightningAnimator;
    private EffectAnimator groundEffectAnimator;
    private EffectAnimator fireEffectAnimator;
    private BuildingAnimator buildingAnimator;

    void Start()
    {
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);
        // The faction's smoke parent and prefab are chosen before base.Start; the skull is shown
        // after it.
        _showSmokeParent = faction == Faction.ninja ? _showSmokeParentNinja : _showSmokeParentPirates;
        _showSmokePrefab = faction == Faction.ninja ?  _showSmokePrefabNinja : _showSmokePrefabPirates;
        base.Start();
        (buildingVisuals as BuildingVisualsInvisibleTower).ShowSkullAnimation();

        myForward = new Vector3(1, 0, 1);
        myRight = new Vector3(1, 0, -1);
        camForward = Camera.main.transform.forward;

        // The animators are bound to their clips and objects, then stopped so nothing plays until
        // ShowShot. Each finish handler hides its object and stops its animator.
        lightningAnimator = new EffectAnimator();
        groundEffectAnimator = new EffectAnimator();
        fireEffectAnimator = new EffectAnimator();
        
        lightningAnimator.Initialize(fireEffectClip, bullet.gameObject);
        groundEffectAnimator.Initialize(groundEffectClip, groundEffectTransform.gameObject);
        fireEffectAnimator.Initialize(onFireEffectClip, fireEffectTransform.gameObject);

        lightningAnimator.onFinished += lightingAnimator_onFinished;
        groundEffectAnimator.onFinished += groundEffectAnimator_onFinished;
        fireEffectAnimator.onFinished += fireEffectAnimator_onFinished;

        lightningAnimator.Stop();
        groundEffectAnimator.Stop();
        fireEffectAnimator.Stop();

        // At position 2 of the clip used by the lightning animator, the ground effect moves to
        // targetPoint and plays, so ShowShot sets targetPoint before playing the lightning.
        fireEffectClip.AddEvent(2, delegate
        {
            groundEffectTransform.position = targetPoint; 
            groundEffectTransform.gameObject.SetActive(true);
            groundEffectAnimator.Play();
        });
    }

    void fireEffectAnimator_onFinished()
    {
        fireEffectTransform.gameObject.SetActive(false);
        fireEffectAnimator.Stop();
    }

    void groundEffectAnimator_onFinished()
    {
        groundEffectTransform.gameObject.SetActive(false);        
        groundEffectAnimator.Stop();
    }

    void lightingAnimator_onFinished()
    {
        bullet.gameObject.SetActive(false);
        lightningAnimator.Stop();
    }

    protected override void ShowShot(float shotTime)
    {   
        Sounds.Building_InvisibleTowerAttack();

        if (targetedWarrior)
        {
            startShotPosition = startShotPoint.localPosition;
            fireEffectTransform.position = startShotPosition - camForward;

            targetGroundPoint = targetedWarriorGround.position;
            // Depth is 90 minus the summed x and z, plus size for the tower; for example, a size-3
            // tower at x 10, z 20 gives 57. The target point is then pulled back along the camera
            // by that depth.
            int towerDepth = 90 - (int)(myTransform.position.x + myTransform.position.z + size);
            targetPoint = targetedWarriorGround.position - camForward * towerDepth;
            var d = Vector3.Distance(targetPoint, startShotPosition);

            int targetDepth = 90 - (int)(targetGroundPoint.x + targetGroundPoint.z);
            // A target at x 5, z 10 has depth 75, so both ends shift by (57 - 75) times camera
            // forward. Both ends move equally, so the length d measured earlier still holds.
            if (targetDepth > towerDepth)
            {
                Vector3 depthShift = (towerDepth - targetDepth) * camForward;
                targetPoint += depthShift;
                startShotPosition += depthShift;
            }

            bullet.gameObject.SetActive(true);
            bullet.localScale = new Vector3(bulletScale.x, bulletScale.y, d);
            bullet.position = startShotPosition;
            Vector3 shotDirection = targetPoint - startShotPosition;
            // The bullet is scaled along z to the distance, and its forward axis points from the
            // target back to the start, with camera forward as up.
            bullet.rotation = Quaternion.LookRotation(-shotDirection, camForward);

            fireEffectTransform.gameObject.SetActive(true);

            // Rates scale with frame count and shotTime; with 10 frames and shotTime 1, the
            // ground, fire and lightning clips run at 6, 5 and 3 frames per second.
            groundEffectAnimator.clip.framePerSecond = groundEffectAnimator.clip.playingFrameCount * shotTime * 0.6f;
            fireEffectAnimator.clip.framePerSecond = fireEffectAnimator.clip.playingFrameCount * shotTime * 0.5f;
            lightningAnimator.clip.framePerSecond = lightningAnimator.clip.playingFrameCount * shotTime * 0.3f;

            fireEffectAnimator.Play();
            lightningAnimator.Play();
        }
    }

    void Update()
    {
        base.Update();
        fireEffectAnimator.Update();
        groundEffectAnimator.Update();
        lightningAnimator.Update();
    }

    public override void ShowAnimationBeforFirstAttack()
    {
        ShowGroundUnderObject();

        // While the faction's appear animation plays, the skull texture is hidden. At the end of
        // that cycle, FinishFirstAnimation starts the first attack and shows the skull again.
        if (buildingVisuals != null)
        {
            BuildingVisualsInvisibleTower visuals = buildingVisuals as BuildingVisualsInvisibleTower;
            if (visuals.currentLevelTexture is BuildingLevelTextureWar)
            {
                BuildingLevelTextureWar warLevelTexture = visuals.currentLevelTexture as BuildingLevelTextureWar;
                if (warLevelTexture.rotationTexture != null)
                    warLevelTexture.rotationTexture.gameObject.SetActive(false);
            }

            BaseMeshAnimator showAnim = (buildingVisuals as BuildingVisualsInvisibleTower).showMeshAnimatorCommon;
            showAnim.gameObject.SetActive(true);
            showAnim.IndexAnim.OnEndCycle += FinishFirstAnimation;
            showAnim.IndexAnim.StartAnimator();
        }
        showUpAnimationIsPlayed = true;
        Sounds.Building_InvisibleTowerShow();

        // Smoke spawns only when the faction has a prefab, and it sits at the origin of its
        // parent.
        if (_showSmokePrefab)
        {
            EffectBase effect = EffectPool.SpawnEffect(_showSmokePrefab);
            effect.transform.parent = _showSmokeParent;
            effect.transform.localPosition = Vector3.zero;
        }
    }

    void FinishFirstAnimation()
    {
        showUpAnimationIsPlayed = false;
        StatrFirstAttackAfterStartingAnimation();
        (buildingVisuals as BuildingVisualsInvisibleTower).ShowSkullAnimation();
    }

    void OnDisable()
    {
        if (buildingAnimator != null)
        {
            buildingAnimator.onFinished -= FinishFirstAnimation;
        }
    }

    protected override void PlayAttackSound()
    {
        Sounds.Building_InvisibleTowerAttack();
    }

    protected override void InitProjectile(ProjectileBase projectile, IWarObject target)
    {
        float angle = Helper.GetAttackAngle(warPosition, target.warPosition);
        Vector3 startPoint = GetStartAttackPoint(angle);
        projectile.SetStartPoint(startPoint);

        // The start point uses the world attack angle, but the rotation uses a screen angle from
        // startAttackPoint to the target's main texture centre.
        float angleScreen = Helper.GetAttackAngleScreen(startAttackPoint.position, target.VisualParts.MainTextureCenter);
        projectile.SetAngle(angleScreen);

        float distance = Vector3.Distance(warPosition, target.warPosition);

        if (distance < MIN_DISTANCE)
        {
            distance = MIN_DISTANCE;
        }

        // Difference is the angle from the nearest horizontal, from 0 to 90. At 270, k is 1 and
        // the cut is 3.19; at 225, k is about 1.885 and the cut is about 3.01.
        if (angleScreen > 180 && angleScreen < 360)
        {
            float difference = angleScreen < 270 ? angleScreen - 180 : 360 - angleScreen;
            float k = MAX_FACTOR - (MAX_FACTOR - 1) / 90 * difference;
            float addHorizontal = MAX_DIFFERENCE / 90 * difference;
            float subctruct = addHorizontal * k;
            distance -= subctruct;
        }

        projectile.transform.localScale = new Vector3(distance, projectile.transform.localScale.y, projectile.transform.localScale.z);
    }

    protected override Vector3 GetStartAttackPoint(float angle)
    {
        if (faction == Faction.ninja)
        {
            return base.GetStartAttackPoint(angle);
        }

        // Sectors are turned by 45 degrees: 30 becomes -15, wraps to 345 and gives index 3, while
        // 100 becomes 55 and gives index 0.
        angle -= 45;

        if (angle < 0)
        {
            angle = 360 + angle;
        }

        int index = (int)Mathf.Floor((angle / 90));
        if (index >= _startAttackPoints.Length)
            index = _startAttackPoints.Length - 1;

        Vector3 startAttackPoint = _startAttackPoints[index].position;

        BuildingLevelTextureInvisibleTower lvlTexture = buildingVisuals.currentLevelTexture as BuildingLevelTextureInvisibleTower;
        // The point is raised by half the main mesh's bounds height, which requires the current
        // level texture to be a BuildingLevelTextureInvisibleTower.
        startAttackPoint = startAttackPoint + new Vector3(0, lvlTexture.mainMeshRenderer.bounds.extents.y, 0);

        return startAttackPoint;
    }

	public override void TryFinishUpgradingBuilding()
	{
		base.TryFinishUpgradingBuilding();
		(buildingVisuals as BuildingVisualsInvisibleTower).HideSkullAnimation();
	}
}
