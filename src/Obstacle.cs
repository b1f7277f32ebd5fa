/*
 * An obstacle that can be cleared over time. Start loads its prices and clearing time from static
 * data and resumes a clearing the server already reports. While clearing, Update measures elapsed
 * server time since the start, drives the timebar and calls TryFinishCollecting once time is up.
 * Start and finish requests go through ClientServerManager callbacks, and
 * finishCollectingObstacleEvent fires after each finish reply and on cancel.
 */
using System;
using UnityEngine;

public class Obstacle : Building
{
    [HideInInspector]
    public int collectPriceGold;
    [HideInInspector]
    public int collectPriceBlackOil;
    [HideInInspector]
    public float currentCleaningTime;
    [HideInInspector]
    public float totalCleaningTime;
    [HideInInspector]
    public bool isBeingCollected;

    /// <summary>
    /// Non-zero when the server reports a clearing in progress; LoadStaticData reads it as the
    /// finish time, so it must be set before Start.
    /// </summary>
    [HideInInspector]
    public double serverCollectTimestamp;
    private double startCollectingTimestamp;
    private double finishCollectingTimestamp;
    public double CollectingTimestamp { get { return finishCollectingTimestamp; } set { finishCollectingTimestamp = value; } }

    /// <summary>
    /// Static, so one subscription hears about every obstacle.
    /// </summary>
    public static event Action<Obstacle> finishCollectingObstacleEvent;

    protected override void Start()
    {
        LoadStaticData(typeId);
        base.Start();
    }

    private void Update()
    {
        if (isBeingCollected)
        {
            // Elapsed seconds are measured against the server clock, not frame time.
            currentCleaningTime = (float) (UserData.Instance.serverTimestamp - startCollectingTimestamp);

            SetTime(currentCleaningTime, totalCleaningTime);

            // TryFinishCollecting clears isBeingCollected first, so this fires once per clearing.
            if (currentCleaningTime >= totalCleaningTime)
            {
                TryFinishCollecting();
            }
        }
    }

    private void LoadStaticData(int typeIp)
    {
        if (StaticData.Instance != null)
        {
            var obstacleInfo = StaticData.Instance.GetObstacleDataForId(typeId);
            title = LanguageController.Instance.GetString("Obstacle." + obstacleInfo.id);
            collectPriceGold = obstacleInfo.collectPriceGold;
            collectPriceBlackOil = obstacleInfo.collectPriceBlackOil;
            totalCleaningTime = obstacleInfo.collectTime;

            if (serverCollectTimestamp != 0)
            {
                // The start time is derived backwards: a reported 1000 and a collectTime of 60
                // give 940, so at server time 970 Update shows 30 s elapsed.
                startCollectingTimestamp = serverCollectTimestamp - totalCleaningTime;
                isBeingCollected = true;
                lastSelectedAction = SelectedAction.clear;
            }
        }
    }

    public override void ClearBuilding(NetworkButton clearButton)
    {
        TryStartCollecting(clearButton);
    }

    public override void CancleClearBuilding()
    {
        isBeingCollected = false;
        RemoveTimebar();
        if (finishCollectingObstacleEvent != null)
        {
            finishCollectingObstacleEvent(this);
        }
    }

    public void DeleteObstacle()
    {
        // The window is closed only when a BottomButtonsManager exists; the obstacle is destroyed
        // either way.
        if (BottomButtonsManager.Instance != null)
        {
            BottomButtonsManager.Instance.CloseWindow();
        }
        Destroy();
    }


    public void TryStartCollecting(NetworkButton clearButton)
    {
        ClientServerManager.Instance.StartCollectObstacle
            (
                this,
                clearButton,
                (errorId) =>
                {
                    // Nothing changes locally unless the server accepts the request (errorId 0).
                    if (errorId == 0)
                    {
                        BottomButtonsManager.Instance.ObstacleStartedCollecting(this);
                        isBeingCollected = true;
                        startCollectingTimestamp = UserData.Instance.serverTimestamp;
                        ShowBuildingProcessTexture();

                        // Calls SetTime right away so the bar appears before the next Update.
                        SetTime(currentCleaningTime, totalCleaningTime);
                    }
                }
            );
    }

    public void TryFinishCollecting()
    {
        // Snapshots gems and experience so the reward can be computed as a difference: 50 gems
        // before and 53 after give 3.
        var tmpGems = UserData.Instance.Gems;
        var tmpExp = UserData.Instance.Experience;
        // Cleared before the request so Update does not send it again while the reply is pending.
        isBeingCollected = false;

        ClientServerManager.Instance.FinishCollectObstacle
            (
                this,
                (errorId) =>
                {
                    if (errorId == 0)
                    {
                        tmpGems = UserData.Instance.Gems - tmpGems;
                        tmpExp = UserData.Instance.Experience - tmpExp;
                        RubishController.Instance.SpawnText(this, tmpExp, tmpGems);
                    }
                    else
                    {
                        Log.Error("Collecting error");
                        // On error 209, a successful ping sets isBeingCollected again, so the next
                        // Update retries the finish.
                        if (errorId == 209)
                        {
                            ClientServerManager.Instance.Ping((pingErrorId) =>
                            {
                                if (pingErrorId == 0)
                                {
                                    isBeingCollected = true;
                                }
                            });
                        }
                    }

                    // Raised after success and failure alike.
                    if (finishCollectingObstacleEvent != null)
                    {
                        finishCollectingObstacleEvent(this);
                    }
                }
            );
    }

    public override string GetProductName(int levelCorrection = 0)
    {
        return "Obstacle " + level;
    }

}
