/*
 * Drives a laboratory building: it loads level data, passes the running unit research's progress
 * to SetTime, and toggles faction-specific research effects while a unit or spell research is
 * running. Start and a throttled Update both compute elapsed research time from the server
 * timestamp. Upgrade, test and war-damage hooks re-run ShowResearchAnimation so the effects follow
 * level and state.
 */
using UnityEngine;
using System.Timers;


public class Laboratory : Building
{

	/// <summary>
	/// Server timestamp last processed by Update. It starts at 0, so the first frame with a real
	/// timestamp passes the throttle.
	/// </summary>
	double _prevTime;

    void Start()
    {
        if (faction == Faction.pirate)
        {
            shadowNinjas.SetActive(false);
            shadowPirates.SetActive(true);
        }else
        {
            shadowNinjas.SetActive(true);
            shadowPirates.SetActive(false);
        }

        // Static data is loaded before base.Start so the base setup runs with this level's data.
        LoadStaticData(typeId);
        base.Start();

        if (isBeingBuild)
        {
            ShowBuildingProcessTexture();
        }

        _buildingVisuals.PlayAnimation();

        if (ResearcesManager.Instance.currentUnitResearch != null)
        {
            // Elapsed time is the research duration minus the time left until productionTimeStamp.
            // With researchTime 600, productionTimeStamp 1000 and serverTimestamp 800, SetTime
            // gets 400 and 600. Only unit research feeds the timer, while spell research only
            // affects the effects below.
            float time = StaticData.Instance.GetUnitStaticData(ResearcesManager.Instance.currentUnitResearch.type).GetLevelsData(ResearcesManager.Instance.currentUnitResearch.level).researchTime;
            
            SetTime(time - (float)(ResearcesManager.Instance.currentUnitResearch.productionTimeStamp - UserData.Instance.serverTimestamp), time);
        }

        ShowResearchAnimation(ResearcesManager.Instance.currentUnitResearch != null || ResearcesManager.Instance.currentSpellResearch!= null);
    }

	void Update(){

		// Skips the whole frame, base.Update included, until the server timestamp has moved by at
		// least 1 since the last processed frame.
		if( System.Math.Abs(UserData.Instance.serverTimestamp - _prevTime) < 1 )
		{
			return;
		}
		else
		{
			_prevTime = UserData.Instance.serverTimestamp;
		}

		base.Update();

		if (ResearcesManager.Instance.currentUnitResearch != null)
		{
			float time = StaticData.Instance.GetUnitStaticData(ResearcesManager.Instance.currentUnitResearch.type).GetLevelsData(ResearcesManager.Instance.currentUnitResearch.level).researchTime;
			
			SetTime(time - (float)(ResearcesManager.Instance.currentUnitResearch.productionTimeStamp - UserData.Instance.serverTimestamp), time);
		}
	}

    public void ShowResearchAnimation(bool enable)
    {
        // Every path indexes the animation dictionary, so nothing can be toggled before the
        // visuals have built it.
        if (_buildingVisuals.getAnimation == null)
            return;

        if( faction == Faction.ninja )
        {
            if (_buildingVisuals.getAnimation == null || !_buildingVisuals.getAnimation.ContainsKey("LaboratoryLens")) 
                return;

            _buildingVisuals.getAnimation["LaboratoryLens"].SetActive(enable);

            // From level 4 the LaboratorySmoke entry is indexed directly and must exist.
            if (level >= 4)
            {
                GameObject animation1 = _buildingVisuals.getAnimation["LaboratorySmoke"];
                animation1.SetActive(enable);

                if (level >= 7)
                {
                    // From level 7 a second smoke is used. If it is missing and effects are being
                    // enabled, it is cloned from the first smoke, parented beside it with rotation
                    // reset, and registered so later calls find it.
                    if (_buildingVisuals.getAnimation.ContainsKey("LaboratorySmoke2"))
                    {
                        _buildingVisuals.getAnimation["LaboratorySmoke2"].SetActive(enable);
                    }
                    else if (enable)
                    {
                        GameObject go = GameObject.Instantiate(_buildingVisuals.getAnimation["LaboratorySmoke"]) as GameObject;
                        go.transform.parent = animation1.transform.parent;
                        go.transform.localEulerAngles = Vector3.zero;
                        _buildingVisuals.getAnimation.Add("LaboratorySmoke2", go);
                    }

                    // Level 8 places both smokes at their own offsets, while other levels from 7
                    // move only the second one.
                    if (level == 8)
                    {
                        if (_buildingVisuals.getAnimation.ContainsKey("LaboratorySmoke"))
                        {
                            _buildingVisuals.getAnimation["LaboratorySmoke"].transform.localPosition = new Vector3(0.15f, 0.21f, 0);

                        }
                        if (_buildingVisuals.getAnimation.ContainsKey("LaboratorySmoke2"))
                        {
                            _buildingVisuals.getAnimation["LaboratorySmoke2"].transform.localPosition = new Vector3(2.47f, -0.18f, -0.2f);
                        }
                    }
                    else
                    {
                        if (_buildingVisuals.getAnimation.ContainsKey("LaboratorySmoke2") && _buildingVisuals.getAnimation["LaboratorySmoke2"].transform != null)
                            _buildingVisuals.getAnimation["LaboratorySmoke2"].transform.localPosition = new Vector3(2.43f, -0.27f, -0.2f);
                    }
                }
            }
            else
            {
                // Below level 4 the smoke is switched off whatever enable says.
                if (_buildingVisuals.getAnimation.ContainsKey("LaboratorySmoke") && _buildingVisuals.getAnimation["LaboratorySmoke"] != null)
                    _buildingVisuals.getAnimation["LaboratorySmoke"].SetActive(false);
            }
        }
        else
        {
            // Pirate labs toggle up to four lens effects, each only if present.
            if (_buildingVisuals.getAnimation.ContainsKey("PirateLens1"))
            {
                _buildingVisuals.getAnimation["PirateLens1"].SetActive(enable);
            }

            if (_buildingVisuals.getAnimation.ContainsKey("PirateLens2"))
            {
                _buildingVisuals.getAnimation["PirateLens2"].SetActive(enable);
            }

            if (_buildingVisuals.getAnimation.ContainsKey("PirateLens3"))
            {
                _buildingVisuals.getAnimation["PirateLens3"].SetActive(enable);
            }

            if (_buildingVisuals.getAnimation.ContainsKey("PirateLens4"))
            {
                _buildingVisuals.getAnimation["PirateLens4"].SetActive(enable);
            }
        }
    }

    public override void FinishUpgradeBuilding()
    {
        base.FinishUpgradeBuilding();
        // Re-applies the effects after an upgrade so their state matches the running research.
        ShowResearchAnimation(ResearcesManager.Instance.currentUnitResearch != null || ResearcesManager.Instance.currentSpellResearch != null);
    }

    void LoadStaticData(int typeIp)
    {
        // Looks up data by the instance's typeId. A missing entry only logs a warning and loads
        // nothing.
        BuildingsStaticData buildingData = StaticData.Instance.GetBuildingDataForId(typeId);

        if (buildingData != null)
        {
            LoadStaticData(buildingData);
        }
        else
        {
            Log.Simple("There is no static data for this typeId", "color=yellow");
        }
    }

    public override void FinishUpgrade()
    {
        // From level 7 the effects are refreshed before the base upgrade runs, and static data is
        // reloaded afterwards.
        if (level >= 7)
        {
            ShowResearchAnimation(ResearcesManager.Instance.currentUnitResearch != null || ResearcesManager.Instance.currentSpellResearch != null);
        }
        base.FinishUpgrade();

        LoadStaticData(typeId);
    }

    public override void TestAnimation()
    {
        base.TestAnimation();

        ShowResearchAnimation(true);
    }

    public override void ShowDestroyedInWarTexture()
    {
        base.ShowDestroyedInWarTexture();
        ShowResearchAnimation(false);
    }

    public override void PlayAnimation()
    {
        // The base animation plays only while a unit or spell research is running.
        if (ResearcesManager.Instance.currentUnitResearch != null || ResearcesManager.Instance.currentSpellResearch != null)
        {
            base.PlayAnimation();
        }
    }


}
