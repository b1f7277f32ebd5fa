/*
 * While subscribed, each declined gem purchase records v_outOfCash as the last flow trigger and
 * shows the VerifyType2 panel. This repeats until Clean unsubscribes.
 */
using UnityEngine;

class SimpleSignupOutOfCashVerifyTrgigger : VerifyTriggerBase
{
    
    public SimpleSignupOutOfCashVerifyTrgigger() : base()
    {

        WindowsManager.onBuyGemsDecilned += Fire;
    }
    override public void Fire()
    {
        FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_outOfCash;
        WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.VerifyType2);
    }

    override public void Clean()
    {
        WindowsManager.onBuyGemsDecilned -= Fire;
    }
}
