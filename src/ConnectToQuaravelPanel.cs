/*
 * Shows a localized panel that invites the player to verify with Quaravel and lists the bonuses
 * for doing so. The connect button sends a flow event and then asks QuaravelManager to verify the
 * user. While the panel is enabled it listens for QuaravelManager.onQuaravelVerified and forwards
 * that event to whoever set onAuthorized.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectToQuaravelPanel : WindowPanel
{
	/// <summary>
	/// Raised when verification succeeds while this panel is enabled; it may be left null.
	/// </summary>
	public System.Action onAuthorized;

	[SerializeField] private Text _title;
	[SerializeField] private Text _desc;
	[SerializeField] private Text _bonus1;
	[SerializeField] private Text _bonus2;
	[SerializeField] private Text _bonus3;
	[SerializeField] private Text _bonus4;
	[SerializeField] private Text _quaravelConnectButtonText;
	[SerializeField] private RectTransform _bonusContainer;

	private void Awake()
	{
		Localizate();
	}

	private void Localizate()
	{
		_title.SetLocalizeText("Quaravel.PrimerVerify.Title5");
		_desc.SetLocalizeText("Quaravel.PrimerVerify.Description5");
		_bonus1.SetLocalizeText("Quaravel.PrimerVerify.Bonus.1");
		// Bonus 2 and bonus 4 are format strings, so their amounts are filled in here instead of
		// through SetLocalizeText.
		_bonus2.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100);
		_bonus3.SetLocalizeText("Quaravel.PrimerVerify.Bonus.3");
		_bonus4.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.4", 20);
		_quaravelConnectButtonText.SetLocalizeText("quaravel.connect");
		// Right-to-left languages move the bonus container to a fixed anchored position.
		if (LanguageController.IsRTL)
		{
			_bonusContainer.anchoredPosition = new Vector2(-175f, 0.5f); 
		}
	}

	public void QuaravelConnect()
	{
		// Does nothing when no QuaravelManager exists.
		if (SingletonMonoBehaviour<QuaravelManager>.Instance != null)
		{
			// The trigger is set before the event is created so that the event can carry it.
			FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_friendsLB;
			FlowStepDDNAEvent.create(FlowStepDDNAEvent.ButtonAction.noPrimer).execute();
			SingletonMonoBehaviour<QuaravelManager>.Instance.VerifyUser();
		}
	}

	private void OnQuaravelVerified()
	{
		if (onAuthorized != null)
		{
			onAuthorized();
		}
	}

	private void OnEnable()
	{
		// The subscription is paired with OnDisable, so a hidden panel never raises onAuthorized.
		QuaravelManager.onQuaravelVerified += OnQuaravelVerified;
	}

	private void OnDisable()
	{
		QuaravelManager.onQuaravelVerified -= OnQuaravelVerified;
	}
}
