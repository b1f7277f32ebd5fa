/*
 * Shows the VerifyType1 panel once. If a headquarter of level 2 or higher already exists, this
 * happens five minutes after construction; otherwise it happens when a headquarter finishes
 * upgrading to level 2. Fire shows the panel only in the village while not visiting and while
 * ReplyManager.Instance.reply is false. Otherwise it starts a new 10-second timer and tries again.
 * Update advances whichever timer is current by Time.deltaTime.
 */
using UnityEngine;
using CynoTorLibrary.BaseScript;
using System;

class SimpleSignupTimedSecureVerifyTrigger : VerifyTriggerBase
{
    protected const float AUTO_TRIGGER_TIME = 5 * 60f;
    protected const float RETRY_CHECK_TIME = 10.0f;
            
    BaseTimer timer;
    bool fired = false;
    bool waitForTutorialEnd = false;

    public SimpleSignupTimedSecureVerifyTrigger() : base()
    {
        if (ElementRegistrator.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.Headquarter))
        {
            int hqLevel = 0;

            foreach (Building hq in ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Headquarter])
            {
                // Takes the highest level among all headquarters, so levels 1 and 3 give 3.
                hqLevel = Math.Max(hq.level, hqLevel);
            }

            if (hqLevel >= 2)
            {
                timer = new BaseTimer(Fire);
                timer.Start(AUTO_TRIGGER_TIME);
                needsUpdate = true;
            }
            else
            {
                Building.finishUpgradeBuildingEvent += OnBuildingUpgradeCompleted;
            }
        } else
        {
            Building.finishUpgradeBuildingEvent += OnBuildingUpgradeCompleted;
        }
    }

    override public void Update()
    {
        if (timer != null)
        {
            timer.Update(Time.deltaTime);
        }

    }

    protected void OnBuildingUpgradeCompleted(Building building)
    {
        // Only the upgrade that reaches exactly level 2 fires. Later upgrades do not.
        if (building.BuildingType == SceneBuilder.BuildingTypeID.Headquarter && building.level == 2 )
        {
            Fire();
        }
    }

    override public void Fire()
    {
        if (!fired)
        {
            if (GameManagers.Instance.isVillage && !VisitManager.Instance.isVisiting && !ReplyManager.Instance.reply)
            {
                FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_timedsSecure;
                WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.VerifyType1);
                // Set before Clean so a pending timer or event cannot show the panel a second
                // time.
                fired = true;
                Clean();
            }
            else
            {
                timer = new BaseTimer(Fire);
                timer.Start(RETRY_CHECK_TIME);
            }
        }
    }

    override public void Clean()
    {
        // Stops the timer and removes the upgrade handler, so nothing calls Fire again.
        needsUpdate = false;
        if (timer != null)
        {
            timer.Stop();
            timer = null;
        }
        Building.finishUpgradeBuildingEvent -= OnBuildingUpgradeCompleted;
    }
}
