/*
 * Drives matchmaking and the battle lifecycle as a singleton. FindOpponent raises
 * isOpponentFinding, prices the match from the headquarter level and asks ClientServerManager for
 * an opponent. An errorId of 0 closes the battle window and loads WarScene, and the flag drops
 * whatever the result. When a scene loads, OnLevelWasLoaded builds the war scene for a battle that
 * is not a ReplyManager reply, and otherwise resets the singleplayer and editor flags. GoHome
 * returns to the editor or the game scene depending on warIsEditor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WarController : SingletonMonoBehaviour<WarController>
{
    public bool isOpponentFinding
    {
        get;
        private set;
    }
    public bool isRevenge
    {
        get;
        private set;
    }

    public void FindOpponent(NetworkButton networkButton)
    {
        isOpponentFinding = true;

        // Match price depends only on the player's current headquarter level.
        int price = SingletonMonoBehaviour<StaticData>.Instance.GetMatchPrice(SingletonMonoBehaviour<UserData>.Instance.headquarterLevel);

        if (networkButton == null)
            Log.Simple("NULL", "size=20", "b", "i", "color=green");
        if (SingletonMonoBehaviour<UserData>.Instance.UserIsInClan)
        {
            SingletonMonoBehaviour<ClientServerManager>.Instance.GetDonatedUnits((res) =>
            {
            });
        }
        SingletonMonoBehaviour<ClientServerManager>.Instance.FindOpponent(price, networkButton, (int errorId) =>
        {
            if (errorId == 0) // success
            {
                // Only errorId 0 counts as success; any other value is only logged.
                WindowsManager.findInstance.CloseBattleWindow();
                LoadingCanvas.Instance.StartLoadingScene("WarScene", false, true);
            }
            else
            {
                Debug.LogError("Battle: " + errorId);
            }
            // Cleared in the callback on both paths, so the flag spans the whole server round
            // trip.
            isOpponentFinding = false;
        });
    }

    [HideInInspector]
    public bool warWasStarted;
    public Action warWasStartedEvent;
    public WarEnemyData warEnemyData;
    public WarSceneBuilder warSceneBuilder;
    public bool warIsSingleplayer;
    public bool warIsEditor;

    public void WarWasStarted()
    {
        warWasStarted = true;

        if (WarTimer.Instance != null)
        {
            // Zeroing timerToStart ends the pre-battle countdown once the war has begun.
            WarTimer.Instance.timerToStart = 0;
            WarTimer.Instance.ChangeBackButtonText();
        }

        SFXManager.PlayBGM("Sound/Music/mus_quaravel_Battle_bgm");

        // Listeners registered on warWasStartedEvent run after music starts.
        if (warWasStartedEvent != null)
            warWasStartedEvent();
    }

    public void GoHome()
    {
        if (warIsEditor)
        {
            LoadingCanvas.Instance.StartLoadingScene("EditorScene", false, true);
        }
        else
        {
            LoadingCanvas.Instance.StartLoadingScene("GameScene", true, true);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // Each scene load starts with the war not yet begun.
        warWasStarted = false;

        if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle && !SingletonMonoBehaviour<ReplyManager>.Instance.reply)
        {
            warSceneBuilder.BuildScene();
        }
        else if (Application.loadedLevelName != "LoadingScene") // else - Simple scene load, reset singleplayer and editor flags
        {
            warIsSingleplayer = false;
            warIsEditor = false;
        }
    }

    public void SetRevenge(bool revenge)
    {
        isRevenge = revenge;
    }
}
