/*
 * Asks the server to finish the clan tournament once its reward time has passed. Each frame Update
 * checks that no request is in flight, that rewards have been parsed, that server time is more
 * than 2 past the rewarding timestamp, that the cooldown since the last successful request has
 * elapsed, and that the request cap has not been exceeded. Nothing is requested until
 * ParseServerData sets the rewards.
 */
using System;
using UnityEngine;

public class ClanTournamentManager : SingletonMonoBehaviour<ClanTournamentManager>
{
    #region Public Fields

    public Action onUpdated;

    public CTournamentRewards TournamentRewards { get { return tournamentRewards; } }

    #endregion

    #region Private Fields

    private CTournamentRewards tournamentRewards;
    private bool isUpdating = false;

    private double lastCooldownTime = 0;
    private int completedRequestsNumber = 0;
    #endregion

    #region Public Methods
    

    public void ParseServerData(SimpleJSON.JSONNode node)
    {
        tournamentRewards = new CTournamentRewards(node);
    }
    #endregion

    #region Private Methods
    

    private void Update()
    {
        if (ShouldUpdateTournamentData && CanRequestTournamentUpdate)
            UpdateTournamentData();
    }

    private bool ShouldUpdateTournamentData
    {
        get
        {
            return !isUpdating
                && tournamentRewards != null
                && UserData.Instance.serverTimestamp > tournamentRewards.RewardingTimestamp + 2;
        }
    }

    private bool CanRequestTournamentUpdate
    {
        get
        {
            // The cap blocks only when the count is greater than the maximum, so one success
            // beyond the maximum is allowed.
            return lastCooldownTime + ConstConfig.CLAN_TOURNAMENT_UPDATE_COOLDOWN < UserData.Instance.serverTimestamp
                && !(completedRequestsNumber > ConstConfig.CLAN_TOURNAMENT_MAX_UPDATE_REQUESTS_NUMBER);
        }
    }

    private void UpdateTournamentData()
    {
        isUpdating = true;

        ClientServerManager.Instance.ClanTournamentFinish(OnClanTournamentFinishResponse);
    }

    private void OnClanTournamentFinishResponse(int errorId)
    {
        if (errorId == 0)
        {
            // Only successes count toward the cap and restart the cooldown; after a failure the
            // next frame may retry at once if the cooldown has passed.
            completedRequestsNumber++;
            lastCooldownTime = UserData.Instance.serverTimestamp;
        }

        isUpdating = false;

        if (onUpdated != null)
            onUpdated();
    }
    #endregion

    #region Public Properties

    public double TimeLeft
    {
        get
        {
            // Both timestamps are cast to int before subtracting, and negative results clamp to 0;
            // ParseServerData must have run first.
            return Mathf.Max(0, (int)tournamentRewards.RewardingTimestamp - (int)UserData.Instance.serverTimestamp);
        }
    }
    #endregion
}
