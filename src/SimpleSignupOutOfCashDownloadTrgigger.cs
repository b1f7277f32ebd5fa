/*
 * While subscribed, each declined gem purchase records d_outOfCash as the last flow trigger and
 * shows the DownloadType4 panel. This repeats until Clean unsubscribes.
 */
using UnityEngine;

class SimpleSignupOutOfCashDownloadTrgigger : VerifyTriggerBase
{
    public SimpleSignupOutOfCashDownloadTrgigger() : base()
    {
        WindowsManager.onBuyGemsDecilned += Fire;
    }
    override public void Fire()
    {
        FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.d_outOfCash;
        WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.DownloadType4);
    }

    override public void Clean()
    {
        WindowsManager.onBuyGemsDecilned -= Fire;
    }
}
