/*
 * Adds a bonus panel that is shown in Connect state and hidden in Go state. The handlers are
 * attached before base.Awake, so the first state check already runs them and the panel starts in
 * the right state.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuaravelButtonBig : QuaravelButton
{
	[SerializeField] private Text Bonus2;
	[SerializeField] private Text Bonus3;
	[SerializeField] private GameObject Bonus;

	private void Awake()
	{
		ConnectButtonStateSetted += ()=>
		{
			Bonus.SetActive(true);
			Utility.SetValueText(Bonus2, SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("Quaravel.PrimerVerify.Bonus.2", 100));
			Utility.SetLocalizeText(Bonus3,"Quaravel.PrimerVerify.Bonus.3");
		};

		GoButtonStateSetted += ()=>
		{
			Bonus.SetActive(false);
		};

		base.Awake();
	}
}
