/*
 * Drives a barracks building's training display. Each time the server timestamp moves by at least
 * one second, Update looks up this building's id in the spawner's active-warrior table. While a
 * warrior is training, it attaches a timebar part that shows the unit's icon and its countdown;
 * otherwise it frees the timebar. Adding and removing the timebar also switches the faction's
 * training animation on and off, so the animation follows whether _barracksTimeBar exists. Outside
 * battle, a repeating one-second invoke keeps the boost effect in step with IsBoosted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Barracks : Building
{
    [HideInInspector]
    public int                  capacity;
    
    /// <summary>
    /// Exists only while a warrior is training here; it is created by AddBarracksTimebar and
    /// released and cleared by RemoveBarracksTimebar.
    /// </summary>
    private BuildingTimebar     _barracksTimeBar;
    public  Image               warriorImageOnTimebar;
    public  Texture2D[]         warriorImages;
    public BoostEffect PartBoostEffect;


	/// <summary>
	/// Set in Start, so it holds whichever barracks started last.
	/// </summary>
	public static Barracks Instance;
    [HideInInspector]
    public int totalCapacity = 20;

    /// <summary>
    /// Server timestamp from the last Update that got past the one-second throttle.
    /// </summary>
    private double _prevTime = 0;


    private void Start()       
    {
		Instance=this;
        LoadStaticData(typeId);
        base.Start();
                
        if (isBeingBuild) ShowBuildingProcessTexture();                        

        if (faction == Faction.pirate)
        {
            shadowNinjas.SetActive(false);
            shadowPirates.SetActive(true);
        }
        else
        {
            shadowNinjas.SetActive(true);
            shadowPirates.SetActive(false);
        }

        _buildingVisuals.PlayAnimation();

        // Outside battle the training animation starts hidden and is shown only once a timebar is
        // added.
        if(!GameManagers.Instance.isBattle)
             ShowAnimation(false);
    }

    public override void Initialize()
    {
        base.Initialize();
        LoadStaticData(typeId);
    }

    public void ShowAnimation(bool enable)
	{
		if(faction == Faction.pirate)
        {
            if (_buildingVisuals.getAnimation != null && _buildingVisuals.getAnimation.ContainsKey("BarracksAnimPirates"))
                _buildingVisuals.getAnimation["BarracksAnimPirates"].SetActive(enable);
		}
		else
        {
            if (_buildingVisuals.getAnimation != null && _buildingVisuals.getAnimation.ContainsKey("BarracksAnim"))
                _buildingVisuals.getAnimation["BarracksAnim"].SetActive(enable);
        }
	}

    private void barracksTimeBar_activeStateChanged(bool obj)
    {
        if (buildingTitle != null && buildingTitle.gameObject.activeSelf)
            ShowTitle();
    }

    private void LoadStaticData(int typeIp)
    {
        BuildingsStaticData dataForId = StaticData.Instance.GetBuildingDataForId(typeId);
        if (dataForId != null)
        {
            LoadStaticData(dataForId);
            // Level data is indexed from zero, so level 1 reads entry 0; a capacity of 0 or less
            // falls back to 20.
            totalCapacity = dataForId.GetLevelsData(level - 1).totalUnitsCapacity > 0 ? dataForId.GetLevelsData(level - 1).totalUnitsCapacity : 20;
        }
        else Log.Simple ("There is no static data for this typeId", "color=yellow");
    }

    public override void FinishBuilding()
    {
        TutorialManager.Instance.SetKeyComplete("SelectTraningCenter");
        TutorialManager.Instance.SetKeyComplete("TraningCenter_Building");
    }

    public override void FinishUpgrade()
    {
        base.FinishUpgrade();
        LoadStaticData(typeId);
        if (_buildingVisuals != null) _buildingVisuals.PlayAnimation();
        // After an upgrade the animation stays on only if a warrior was already training, meaning
        // a timebar exists.
        ShowAnimation(_barracksTimeBar != null);
    }

    private Texture2D TextureFromSprite(Sprite sprite)
    {
        // A sprite packed into a larger texture has a narrower rect, so its pixel block is copied
        // into a new texture of the sprite's size; when the widths match, the whole texture is
        // returned as is.
        if (sprite.rect.width != sprite.texture.width)
        {
            Texture2D newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
            Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y, (int)sprite.textureRect.width, (int)sprite.textureRect.height);
            newText.SetPixels(newColors);
            newText.Apply();
            return newText;
        }
        else
            return sprite.texture;
    }

    private void SetWarriorImage(EUnitTypeID type)
    {
        if (_barracksTimeBar == null)   AddBarracksTimebar();        

        _barracksTimeBar.SetUnitTexture(UnitsSettings.Instance.GetSmallIconTexture(type, faction == Faction.ninja));
        // Update calls this every second, so the handler is removed before it is added to keep
        // only one subscription.
        _barracksTimeBar.activeStateChanged -= barracksTimeBar_activeStateChanged;
        _barracksTimeBar.activeStateChanged += barracksTimeBar_activeStateChanged;
    }

    private void Update()
    {
		// Math.Abs lets a backward jump of a second or more through as well; with _prevTime 100.0,
		// a timestamp of 100.6 returns early and 101.0 goes on.
		if (Math.Abs(UserData.Instance.serverTimestamp - _prevTime) < 1.0)
        {
            return;
        }

        _prevTime = UserData.Instance.serverTimestamp;

        base.Update();

        if (!isBeingBuild && !isBeingUpgraded)
        {
            WarriorSpawner.SpawnWarriorInfo warrior;
            if (UnitsSpawner.Instance.activeWarriorInSpawn.TryGetValue(id, out warrior))
            {
                if (warrior != null)
                {
                    SetWarriorImage(warrior.typeID);

                    if (_barracksTimeBar == null)   AddBarracksTimebar();

					// The first argument is buildTime minus lastTime plus the current server
					// timestamp, and buildTime is passed as the total.
					_barracksTimeBar.SetCountdownSecods((float)(warrior.buildTime - warrior.lastTime + UserData.Instance.serverTimestamp), (float)warrior.buildTime);
                }
                else
                {
                    RemoveBarracksTimebar();
                }
            }
            else
            {
                RemoveBarracksTimebar();
            }
        }
        else if (_barracksTimeBar != null && _barracksTimeBar.isShown)
        {
            RemoveBarracksTimebar();
        }
    }

    private void AddBarracksTimebar()
    {
        if (_barracksTimeBar == null)
        {
            ShowAnimation(true);

            // The as cast gives null if the created part is not a BuildingTimebar.
            _barracksTimeBar = (BuildingsPartsCollection.AddPartToBuilding(BuildingPart.TimebarBarracks, _partsTransformOfBuild) as BuildingTimebar);
            
            _barracksTimeBar.InitData(_partsTransformOfBuild, TopOfTexture);
        }
    }

    private void RemoveBarracksTimebar()
    {
        if (_barracksTimeBar != null)
        {
            ShowAnimation(false);

            _barracksTimeBar.Free();
            // Clearing the field lets the next AddBarracksTimebar create a new part and turn the
            // animation back on.
            _barracksTimeBar = null;
        }
    }

    /// <summary>
    /// Sets the level to 8 directly and reloads static data before finishing the upgrade, which
    /// adds one, so the barracks ends at level 9.
    /// </summary>
    public void UpgradeAsQuaravelBonus()
    {
        level = 8;
        LoadStaticData(typeId);
        FinishUpgradeBuilding();
    }

    public override void TestAnimation()
    {
        base.TestAnimation();

        ShowAnimation(true);
    }

    public override void ShowDestroyedInWarTexture()
    {
        base.ShowDestroyedInWarTexture();
        ShowAnimation(false);
    }

    public override void PlayAnimation()
    {
        // The base animation plays only while a timebar exists, that is, while a warrior is
        // training.
        if (_barracksTimeBar != null)
            base.PlayAnimation();
    }

    void OnEnable()
    {
        // InvokeRepeating finds the method by its name string, so renaming CheckBoostAnimation
        // breaks this call. OnDisable cancels the invoke, so enabling the object again does not
        // stack a second repeat.
        if (!GameManagers.Instance.isBattle)
            InvokeRepeating("CheckBoostAnimation", 0, 1);
    }

    void OnDisable()
    {
        CancelInvoke("CheckBoostAnimation");
    }

    void CheckBoostAnimation()
    {
        if (PartBoostEffect != null)
            PartBoostEffect.SetStateOfBoost(IsBoosted());
    }
}
