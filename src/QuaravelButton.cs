/*
 * Turns the player's Quaravel authorization into a Connect or Go state and announces it through
 * two public callbacks that subclasses or scene code use to style the button. The state is checked
 * in Awake and again on each OnEnable. While enabled, the manager's authorize and deauthorize
 * events keep it current. A click runs QuaravelConnectUI, which opens a download primer in Connect
 * state, or opens the Quaravel client or the store in Go state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class QuaravelButton : MonoBehaviour
{
	public enum EQuaravelButtonState
	{
		Connect= 0,
		Go,
	}

	[SerializeField] private Text ButtonText;

	/// <summary>
	/// Is Connect (0) before any check has run, though ConnectButtonStateSetted has not fired yet.
	/// </summary>
	private EQuaravelButtonState _buttonState;
	public Action ConnectButtonStateSetted;
	public Action GoButtonStateSetted;

	private void OnQuaravelAuthorized()
	{
		SetButtonState(EQuaravelButtonState.Go);
	}

	private void OnQuaravelDeauthorized()
	{
		SetButtonState(EQuaravelButtonState.Connect);
	}

	void OnEnable()
	{
		ButtocnCheckState();
		QuaravelManager.onQuaravelAuthorized += OnQuaravelAuthorized;
		QuaravelManager.onQuaravelDeauthorized += OnQuaravelDeauthorized;
	}

	void OnDisable()
	{
		QuaravelManager.onQuaravelDeauthorized -= OnQuaravelDeauthorized;
		QuaravelManager.onQuaravelAuthorized -= OnQuaravelAuthorized;
	}

	/// <summary>
	/// Leaves the state unchanged while the manager singleton doesn't exist. Otherwise Go needs
	/// both user info and authorization, and anything else gives Connect.
	/// </summary>
	private void ButtocnCheckState()
	{
		if(SingletonMonoBehaviour<QuaravelManager>.Instance != null)
		{
			if(SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo == null || !SingletonMonoBehaviour<QuaravelManager>.Instance.isAuthorizated)
			{
				SetButtonState(EQuaravelButtonState.Connect);
			}else
			{
				SetButtonState(EQuaravelButtonState.Go);
			}
		}
	}

	public void Awake()
	{
		ButtocnCheckState();
	}

	public void QuaravelConnectUI()
	{
		if(_buttonState == EQuaravelButtonState.Connect)
		{
			if (WindowsManager.findInstance != null) 
			{
				WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.DownloadType3);
			}
		}
		else
		{
			if(QuaravelManager.GetQuaravelConnect!= null)
			{
				if(QuaravelManager.GetQuaravelConnect.IsClientInstalled)
				{
					QuaravelManager.GetQuaravelConnect.OpenQuaravel();
				}else
				{
					QuaravelManager.GetQuaravelConnect.OpenAppStore();
				}
			}
		}
	}

	public void SetButtonState(EQuaravelButtonState state)
	{
		_buttonState = state;
		if(state == EQuaravelButtonState.Connect)
		{
			SetConnectButtonState();
		}else
		{
			SetGoButtonState();
		}
	}

	private void SetConnectButtonState()
	{
		if(ConnectButtonStateSetted != null)
			ConnectButtonStateSetted();
	}

	private void SetGoButtonState()
	{
		if(GoButtonStateSetted != null)
			GoButtonStateSetted();
	}
}
