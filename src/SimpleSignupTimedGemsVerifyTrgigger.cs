/*
 * Fires once when the gem count drops from above 20 to 20 or below. A drop from 25 to 18 fires,
 * but 20 to 15 does not. It then records v_timedGems, shows the VerifyType2 panel and
 * unsubscribes, so later drops are ignored.
 */
using UnityEngine;

class SimpleSignupTimedGemsVerifyTrgigger : VerifyTriggerBase
{
    protected const int GEMS_THRESHOLD = 20;
    protected int lastGemsValue;

    public SimpleSignupTimedGemsVerifyTrgigger() : base()
    {
        lastGemsValue = SingletonMonoBehaviour<UserData>.Instance.Gems;
        UserData.OnGemsCurrentValueChanged += GemsValueChanged;
    }

    protected void GemsValueChanged(int newValue)
    {
        if (newValue <= GEMS_THRESHOLD && lastGemsValue > GEMS_THRESHOLD)
        {
            Fire();
        }

        lastGemsValue = newValue;
    }

    override public void Fire()
    {
        FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_timedGems;
        WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.VerifyType2);

        Clean();
    }

    override public void Clean()
    {
        UserData.OnGemsCurrentValueChanged -= GemsValueChanged;
    }
}
