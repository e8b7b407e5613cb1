/*
 * Tests the thresholds, merges and failure paths underneath the jobs. These include reaching or
 * skipping past a level, the speed cap, the sign-in merge, ranking, name checks, ads shown in turn
 * or refused, coins that fall short, statistics sent early, duplicate managers and listeners whose
 * scene is gone. The setup, command running and helpers come from the shared base test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the jobs rest on: their branches and error paths.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void ScoreLevelsUpOnReachingOrCrossingAMultipleOf15()
    {
        Start();
        Play();
        // The 14th hit gives no banner and the 15th does. After 12 more hits the score is 27, and
        // the star's hit worth 2 jumps to 29 without touching 30. The next hit reaches 31, which
        // crosses 30, so the level still rises.
        Hit(14);
        Assert.Equal("14", Shown("Text_Score"));
        Assert.False(Object("LevelUp_Panel").activeSelf);
        Hit(1);
        Assert.True(Object("LevelUp_Panel").activeSelf);
        Run("wait 4");
        Hit(12);
        Run("touch Star");
        Hit(1);
        Assert.Equal("29", Shown("Text_Score"));
        Assert.False(Object("LevelUp_Panel").activeSelf);
        Hit(1);
        Assert.Equal("31", Shown("Text_Score"));
        Assert.True(Object("LevelUp_Panel").activeSelf);
    }

    [Fact]
    public void SpeedRisesFivePercentALevelUpToOneAndAHalfIsKeptOnAResumeAndResetByANewGame()
    {
        Start();
        Play();
        // The speed is 1.05 raised to the level, capped at 1.5. At level 8 it is about 1.477, and
        // at level 9 the power would be about 1.551, so it stays at 1.5. A continue paid by video
        // keeps that speed, while a new game resets it to 1.
        for (int level = 1; level <= 9; level++)
        {
            Hit(15);
            Run("wait 4");
            Assert.Equal(Math.Min(1.5f, MathF.Pow(1.05f, level)), Time.timeScale, 3);
        }
        Run("touch Floor", "click Btn_Video", "wait 2.5");
        Assert.Equal(1.5f, Time.timeScale);
        Run("touch Floor", "click Btn_NoThanks", "wait 3", "click Btn_Play", "wait 2.5");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LaterPlaysStartAtOnceAndTheTutorialFromTheSettingsBarOnlyCloses()
    {
        // The tutorial opened from the settings bar only closes, and play does not start. The next
        // Play skips the tutorial and shows the score at once.
        Start();
        Run("click Btn_Setting", "wait 1.2", "click Btn_Tutorial", "click Btn_TutorialOK");
        Assert.False(Object("Tutorial_panel").activeSelf);
        Assert.False(Object("CurrentScore").activeSelf);
        Run("click Btn_Setting", "click Btn_Play", "wait 2.5");
        Assert.False(Object("Tutorial_panel").activeSelf);
        Assert.True(Object("CurrentScore").activeSelf);
    }

    [Fact]
    public void SignInMergeTakesTheLargerCoinsAndHighScoreFromEitherSide()
    {
        // The first launch uploads 10 and 40. The second launch holds 25 and 5, and the merge
        // keeps the larger of each field, giving 25 and 40 both locally and online.
        SaveLocal(10, 40);
        Start();
        Run("wait 0.1");
        SaveLocal(25, 5);
        Start();
        Run("wait 0.1");
        Assert.Equal((25, 40), (Local().HighScore, Local().Coins));
        var online = Online();
        Assert.Equal((25, 40), (online.HighScore, online.Coins));
    }

    [Fact]
    public void TheLeaderboardRanksNumbersNamesAndMarksPlayersAndANewFetchReplacesTheRows()
    {
        // The seeded online data adds another player with 10. Three launches on ios, android and
        // pc each add an account, and the rows are numbered in order of falling score, with the
        // platform icon of each account. A second fetch replaces the rows, so the list stays at
        // four and does not double.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "playfab.json"), "[{\"PlayFabId\": \"0A1B2C3D4E5F6071\", \"DisplayName\": \"Cy Ash\", \"Statistics\": {\"HighScore\": 10}}]");
        SaveLocal(20, 0);
        Start("ios");
        Run("wait 0.1");
        SaveLocal(50, 0, "Ann Lee");
        Start("android");
        Run("wait 0.1");
        SaveLocal(35, 0, "Bob Day");
        Start("pc");
        Run("wait 0.1");
        var rows = new[] { "1 Ann Lee 50 GooglePlay", "2 Bob Day 35", "3 no name 20 GameCenter", "4 Cy Ash 10" };
        Assert.Equal(rows, Rows());
        Assert.Equal(rows, Leaderboard());
    }

    [Fact]
    public void ANameWithAnEmptyPartSavesNothing()
    {
        Start();
        // A missing first name fails the check. The panel stays open and nothing is saved, neither
        // the flag nor the name.
        Run("wait 0.1", "click Text_PlayerName", "type InputText_PlayerLastName Lee", "click Btn_NameOK");
        Assert.True(Object("Text_NotValidate").activeSelf);
        Assert.True(Object("NamePanel").activeSelf);
        Assert.False(Local().isNameSet);
        Assert.Null(Local().PlayerName);
    }

    [Fact]
    public void AnInterstitialShowsEveryOtherGameOverWhetherByTheFloorOrNoThanks()
    {
        Start();
        Play();
        // The first game over happens with ads off, and the second, through "No thanks", shows one
        // interstitial. The third, right after it, shows none, so the count stays at 1.
        Run("ads off", "touch Floor", "wait 3", "ads on", "click Btn_Play", "wait 2.5", "touch Floor", "click Btn_NoThanks", "wait 3");
        Assert.Equal(1, Count("showing interstitial ad"));
        Run("click Btn_Play", "wait 2.5", "touch Floor", "click Btn_NoThanks");
        Assert.Equal(1, Count("showing interstitial ad"));
    }

    [Fact]
    public void ACompletedVideoResumesAndTheCountdownEndsTheGame()
    {
        // Watching the video resumes play at speed 1 with the score kept at 2, and the next hit
        // makes it 3. With the second continue left unanswered for 13 seconds, its countdown ends
        // the game, unlocks the menu and records 3 as the high score.
        Start();
        Play();
        Hit(2);
        Run("touch Floor", "click Btn_Video", "wait 2.5");
        Assert.False(Object("ContinuePanel").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Hit(1);
        Run("touch Floor", "wait 13");
        Assert.False(Object("ContinuePanel").activeSelf);
        Assert.True(Get<UnityEngine.UI.Button>("Btn_Play").interactable);
        Assert.Equal("3", Shown("Text_HighScore"));
    }

    [Fact]
    public void CoinsWithFewerThanTenSpendNothing()
    {
        // Nine coins are one short of the price, so the button leaves the panel open and the count
        // unchanged.
        SaveLocal(0, 9);
        Start();
        Play();
        Run("touch Floor", "click Btn_Coins", "wait 1.2");
        Assert.True(Object("ContinuePanel").activeSelf);
        Assert.Equal("9", Shown("Text_Coins"));
    }

    [Fact]
    public void NoStatisticIsSentBeforeLogin()
    {
        // A statistic sent before login is not logged as a failure and does not reach the account,
        // which still lists 0 once signed in.
        Start();
        PlayFabManager.Instance.UpdatePlayerStat("HighScore", 7);
        Run("wait 0.1");
        Assert.Equal(0, Count("Sending Stat Failed"));
        Assert.Equal(new[] { "1 no name 0" }, Rows());
    }

    [Fact]
    public void AnAdRefusedByShouldDisplayNeitherShowsNorMutes()
    {
        Start();
        Play();
        // When ads may not be shown, the video button fires no showing event, prints nothing and
        // leaves the continue panel up.
        ChartBoostManager.Instance.showRewardedVideo = false;
        bool showing = false;
        EventManager.Instance.OnAdShowing.AddListener(() => showing = true);
        Run("touch Floor", "click Btn_Video");
        Assert.False(showing);
        Assert.Equal(0, Count("showing rewarded video ad"));
        Assert.True(Object("ContinuePanel").activeSelf);
    }

    [Fact]
    public void ASecondAdOrOnlineManagerDestroysItselfSoAdsAnswerOnce()
    {
        // Each copy destroys itself, so both references compare equal to null. The single reward
        // listener is then called exactly once.
        Start();
        var ads = UnityEngine.Object.Instantiate(Object("ChartBoostManager"));
        var online = UnityEngine.Object.Instantiate(Object("PlayFabManager"));
        Play();
        int rewards = 0;
        EventManager.Instance.OnViedoRewardSuccessfuly.AddListener(() => rewards++);
        Run("touch Floor", "click Btn_Video", "wait 2.5");
        Assert.True(ads == null && online == null);
        Assert.Equal(1, rewards);
    }

    [Fact]
    public void ScriptsDestroyedWithTheirSceneNoLongerAnswerTheEventHub()
    {
        Start();
        Play();
        Hit(2);
        Run("touch Floor", "wait 0.1");
        // The components are fetched before their objects are destroyed. Raising every hub event
        // afterwards must create no objects and leave each one unchanged: the high score, the coin
        // text despite 5 coins in the data, the ball's freedom and the racket colour.
        var (ball, coins, racket) = (Get<Rigidbody>("Ball"), Get<Text>("Text_Coins"), Get<EffectManager>("EffectManager").Racket_Material);
        var colour = racket.color;
        // What a scene unload destroys; the event hub and the managers stay.
        foreach (var root in new[] { "Canvas", "Tab", "UIManager", "LeaderboardManager", "Table", "EffectManager" })
        {
            UnityEngine.Object.Destroy(Object(root));
        }
        int objects = Engine.Objects.Count();
        GameDataManager.Instance.gameData.Coins = 5;
        var hub = EventManager.Instance;
        hub.OnLevelUp.Invoke();
        hub.OnViedoRewardSuccessfuly.Invoke();
        hub.OnGameOver.Invoke();
        hub.OnGameDataUpdatedSuccessfuly.Invoke();
        hub.OnLeaderboardReadyToShow.Invoke(new List<PlayerData> { new PlayerData() });
        Assert.Equal(objects, Engine.Objects.Count());
        Assert.Equal(0, GameDataManager.Instance.gameData.HighScore);
        Assert.Equal("0", coins.text);
        Assert.False(ball.isKinematic);
        Assert.Equal(colour, racket.color);
    }
}
