/*
 * Keeps lists of signup prompt triggers and swaps them as the user's account state changes. After
 * Init subscribes, the first scene build adds verify triggers when user info is missing or
 * unverified, or download triggers when the user is verified but the client app is absent.
 * Verification removes the verify triggers and may add download ones. A pause change that finds
 * the client newly installed removes the download triggers and raises onQuaravelDownloaded.
 * updateableTriggers holds only triggers flagged needsUpdate, which are ticked from Update.
 */
using UnityEngine;
using System.Collections.Generic;

class SimpleSignupTriggerManager : SingletonMonoBehaviour<SimpleSignupTriggerManager>
{
	protected bool _isQuaravelAppInstaled;
	protected List<VerifyTriggerBase> verifyTrggers = new List<VerifyTriggerBase>();
	protected List<VerifyTriggerBase> downloadTrggers = new List<VerifyTriggerBase>();
	protected List<VerifyTriggerBase> updateableTriggers = new List<VerifyTriggerBase>();

	public static event System.Action onQuaravelDownloaded;

	public void Init()
	{
		// Repeated Init calls return here, so the handlers are never subscribed twice.
		if (inited)
			return;
		SceneBuilder.onSceneBuilt += OnSceneBuilt;
		inited = true;
		QuaravelManager.onQuaravelVerified += OnUserVerified;
	}

	protected bool inited;

	protected void OnSceneBuilt()
	{
		// Unsubscribing first means later scene builds never add the triggers again.
		SceneBuilder.onSceneBuilt -= OnSceneBuilt;
		_isQuaravelAppInstaled = QuaravelManager.GetQuaravelConnect.IsClientInstalled;
		if (SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo == null || SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo.AccountType != Quaravel.UserAccountType.Verified)
			AddVerifyTriggers();
		else if (!_isQuaravelAppInstaled)
			AddDownloadTriggers();
	}

	protected void AddVerifyTriggers()
	{
		AddVerifyTrigger(new SimpleSignupTimedGemsVerifyTrgigger());
		AddVerifyTrigger(new SimpleSignupTimedSecureVerifyTrigger());
		AddVerifyTrigger(new SimpleSignupOutOfCashVerifyTrgigger());
	}

	protected void AddDownloadTriggers()
	{
		AddDownloadTrigger(new SimpleSignupOutOfCashDownloadTrgigger());
		AddDownloadTrigger(new SimpleSignupTimedGemsDownloadTrgigger());
	}

	protected VerifyTriggerBase AddVerifyTrigger(VerifyTriggerBase trigger)
	{
		verifyTrggers.Add(trigger);
		// A trigger is also kept in its own list, so it can be cleaned later even if it is never
		// ticked.
		if (trigger.needsUpdate)
			updateableTriggers.Add(trigger);
		return trigger;
	}

	protected VerifyTriggerBase AddDownloadTrigger(VerifyTriggerBase trigger)
	{
		downloadTrggers.Add(trigger);
		if (trigger.needsUpdate)
			updateableTriggers.Add(trigger);
		return trigger;
	}

	public void Update()
	{
		foreach (var trigger in updateableTriggers)
		{
			trigger.Update();
		}
	}

	protected void OnUserVerified()
	{
		foreach (var trigger in verifyTrggers)
		{
			trigger.Clean();
			if (updateableTriggers.Contains(trigger))
				updateableTriggers.Remove(trigger);
		}
		verifyTrggers.Clear();
		// A verified user with no client moves on to download prompts.
		if (!_isQuaravelAppInstaled)
		{
			AddDownloadTriggers();
		}
	}

	protected void OnApplicationPause(bool focusStatus)
	{
		// Setting the flag below makes this run only once after the client first appears.
		if (!_isQuaravelAppInstaled && QuaravelManager.GetQuaravelConnect.IsClientInstalled)
		{
			foreach (var trigger in downloadTrggers)
			{
				trigger.Clean();
				if (updateableTriggers.Contains(trigger))
					updateableTriggers.Remove(trigger);
			}
			_isQuaravelAppInstaled = true;
			if (onQuaravelDownloaded != null)
				onQuaravelDownloaded();
			downloadTrggers.Clear();
		}
	}

	/// <summary>
	/// The lists are left filled, and the pause handler is not detached.
	/// </summary>
	public void Clean()
	{
		SceneBuilder.onSceneBuilt -= OnSceneBuilt;
		QuaravelManager.onQuaravelVerified -= OnUserVerified;
		foreach (var trigger in verifyTrggers)
		{
			trigger.Clean();
		}
		foreach (var trigger in downloadTrggers)
		{
			trigger.Clean();
		}
	}
}
