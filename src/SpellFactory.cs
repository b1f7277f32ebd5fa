/*
 * Runs a spell factory building: it loads its spell capacity from level data and shows a spell
 * animation only while SpellsManager reports spells being updated. RefreshAnimation is called from
 * Start outside battle, after upgrades, in test mode and on war damage. A once-per-second poll
 * keeps the boost effect in step with IsBoosted.
 */
using UnityEngine;
using System.Timers;


public class SpellFactory : Building
{
    public int currentCapacity = 0;

    /// <summary>
    /// Spell capacity for the current level, read from capacitySpell of the zero-based level entry.
    /// </summary>
    public int totalCabacity = 0;

    /// <summary>
    /// Cached pirate animation transform and its first seen local position. The level offsets are
    /// added to this base, not to the current position.
    /// </summary>
    private Transform _spellAnimationTransform;
    private Vector3 _spellAnimationBasePosition;

    void Start()
	{
		if(faction == Faction.pirate)
		{
			shadowNinjas.SetActive(false);
			shadowPirates.SetActive(true);
		}else
		{
			shadowNinjas.SetActive(true);
			shadowPirates.SetActive(false);
		}
		LoadStaticData(typeId);
		base.Start();
		if(isBeingBuild)
		{
			ShowBuildingProcessTexture();
		}

		_buildingVisuals.PlayAnimation();
        // Outside battle the animation is shown only while spells are being updated.
        if(!GameManagers.Instance.isBattle)
            RefreshAnimation(SpellsManager.Instance.GetUpdateSpellsCount > 0);
    }

	/// <summary>
	/// Pirate animation is shifted by level from its original position, so repeated enabled calls
	/// keep the same offset. Example: level 6 adds 0.05 to x and 0.15 to y.
	/// </summary>
	public void RefreshAnimation(bool enable){

        if (_buildingVisuals.getAnimation == null)
            return;

	    if( faction == Faction.pirate )
	    {
	        if( _buildingVisuals.getAnimation != null && _buildingVisuals.getAnimation.ContainsKey("SpellAnimation") )
	        {
	            Transform animationTransform = _buildingVisuals.getAnimation["SpellAnimation"].transform;
	            // A replaced animation object gets its own base position captured.
	            if (animationTransform != _spellAnimationTransform)
	            {
	                _spellAnimationTransform = animationTransform;
	                _spellAnimationBasePosition = animationTransform.localPosition;
	            }
	            if(!enable)
	            {
	                // Disabling returns before repositioning, so the last offset stays on the
	                // hidden object.
	                animationTransform.gameObject.SetActive(false);
	                return;
	            }

	            float animationY = 0;
	            float animationX = 0;

                animationTransform.gameObject.SetActive(true);

                // Offsets by level: levels 2 to 4 give y 0.05, level 5 gives y 0.10, levels 6 and
                // 7 give x 0.05 and y 0.15, and level 8 or higher gives x 0.05 and y 0.10.
                if (level > 1)
	            {
	                animationY = 0.05f;
	                if (level > 4)
	                {
	                    animationY += 0.05f; 
	                    if (level > 5)
	                    {
	                        animationY += 0.05f;
	                        animationX += 0.05f;
	                        if (level > 7)
	                        {
	                            animationY -= 0.05f;
	                        }
	                    }
	                }
	            }

	            animationTransform.localPosition = new Vector3(_spellAnimationBasePosition.x + animationX,_spellAnimationBasePosition.y + animationY,_spellAnimationBasePosition.z);
	        }
        }
        else
	    {
            // Ninja factories toggle up to two animation objects, each only if present.
            if (_buildingVisuals.getAnimation.ContainsKey("SpellAnimationNinja"))
            {
                _buildingVisuals.getAnimation["SpellAnimationNinja"].SetActive(enable);
            }
            if (_buildingVisuals.getAnimation.ContainsKey("SpellAnimationNinja2"))
            {
                _buildingVisuals.getAnimation["SpellAnimationNinja2"].SetActive(enable);
            }
        }
	}

    void LoadStaticData(int typeIp)
    {
        BuildingsStaticData research = StaticData.Instance.GetBuildingDataForId(typeId);

        if (research != null)
        {
            totalCabacity = research.GetLevelsData(level - 1).capacitySpell;
            LoadStaticData(research);
        }
        else
        {
            Log.Simple("There is no static data for this typeId", "color=yellow");
        }

    }
	public override void FinishUpgrade()
	{
		base.FinishUpgrade();
		
		LoadStaticData(typeId);

        RefreshAnimation(SpellsManager.Instance.GetUpdateSpellsCount > 0);
	}

	public override void TestAnimation(){
		base.TestAnimation();

		RefreshAnimation(true);
    }
	
	public override void ShowDestroyedInWarTexture(){
		base.ShowDestroyedInWarTexture();
			
		RefreshAnimation(false);
	}

	public override void PlayAnimation()
	{
		// The base animation plays only while spells are being updated.
		if(SpellsManager.Instance.GetUpdateSpellsCount > 0)
		{
			base.PlayAnimation();
		}
	}

    public BoostEffect PartBoostEffect;

    void OnEnable()
    {
        // Boost visuals are polled once a second outside battle, and the polling is stopped in
        // OnDisable.
        if(!GameManagers.Instance.isBattle)
            InvokeRepeating("CheckBoostAnimation", 0f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("CheckBoostAnimation");
    }

    void CheckBoostAnimation()
    {
        if (PartBoostEffect != null)
        {
            PartBoostEffect.SetStateOfBoost(IsBoosted());
        }
    }
}
