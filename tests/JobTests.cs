/*
 * Each test starts the host on an empty data folder, may seed saved progress with SaveLocal,
 * drives the scene through text commands such as click, wait, touch, tilt and type, and then
 * checks object state, shown texts, saved or online data and printed log lines. A short wait after
 * Start lets the login and any online calls answer before anything is read. A second Start on the
 * same folder acts as the player launching the game again, with the online account kept.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One short test for each of the game's jobs.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartUpRestoresSavedProgress()
    {
        SaveLocal(42, 7, "Ann Lee");
        Start();
        // Saved progress must be on screen as soon as the host starts, before any login has
        // answered.
        Assert.Equal(new[] { "42", "7", "Ann Lee" }, new[] { Shown("Text_HighScore"), Shown("Text_Coins"), Shown("Text_PlayerName") });
    }

    [Theory]
    [InlineData("pc", "")]
    [InlineData("android", " GooglePlay")]
    [InlineData("ios", " GameCenter")]
    public void SignInGivesANewAccountTheLocalDataAndMergesOnReturn(string platform, string icon)
    {
        // The first launch creates an account, and the account takes the local 30 and 12; the row
        // gains the platform's icon, and the pc platform has none. The relaunch has lower local
        // values, 5 and 3, so the merge keeps the online 30 and 12, both on screen and in the
        // local save.
        SaveLocal(30, 12, "Ann Lee");
        Start(platform);
        Run("wait 0.1");
        Assert.Equal(new[] { "1 Ann Lee 30" + icon }, Rows());
        Assert.Equal(12, Online().Coins);
        SaveLocal(5, 3, "Ann Lee");
        Start(platform);
        Run("wait 0.1");
        Assert.Equal(("30", "12"), (Shown("Text_HighScore"), Shown("Text_Coins")));
        Assert.Equal((30, 12), (Local().HighScore, Local().Coins));
    }

    [Fact]
    public void TheLeaderboardListsThePlayersOnceSignedIn()
    {
        Start();
        // The leaderboard button stays disabled until the login answers. After that, an unnamed
        // player with nothing scored is listed as "1 no name 0".
        Assert.False(Get<Button>("Btn_LeaderBoard").interactable);
        Run("wait 0.1", "click Btn_LeaderBoard");
        Assert.True(Object("LeaderboardPanel").activeSelf);
        Assert.Equal(new[] { "1 no name 0" }, Rows());
    }

    [Fact]
    public void APlayerNameIsCheckedShownSavedAndSent()
    {
        Start();
        // A first name alone fails the check and shows the warning. Once the last name is added,
        // the panel closes, and the name is shown, saved locally and sent online, so after a
        // relaunch it is on the leaderboard row.
        Run("wait 0.1", "click Text_PlayerName", "type InputText_PlayerFirstName Ann", "click Btn_NameOK");
        Assert.True(Object("Text_NotValidate").activeSelf);
        Run("type InputText_PlayerLastName Lee", "click Btn_NameOK", "wait 0.1");
        Assert.False(Object("NamePanel").activeSelf);
        Assert.Equal("Ann Lee", Shown("Text_PlayerName"));
        Assert.Equal("Ann Lee", Local().PlayerName);
        Start();
        Run("wait 0.1");
        Assert.Equal(new[] { "1 Ann Lee 0" }, Rows());
    }

    [Fact]
    public void PlaySlidesTheMenuOutAndTheTutorialsOkStartsTheGame()
    {
        Start();
        Run("click Btn_Play", "wait 2.5");
        // After 2.5 seconds the Play button has slid to x 567. The tutorial is up, but the score
        // stays hidden until the tutorial's OK starts play.
        Assert.Equal(567f, Object("Btn_Play").transform.localPosition.x);
        Assert.True(Object("Tutorial_panel").activeSelf);
        Assert.False(Object("CurrentScore").activeSelf);
        Run("click Btn_TutorialOK");
        Assert.False(Object("Tutorial_panel").activeSelf);
        Assert.True(Object("CurrentScore").activeSelf);
    }

    [Fact]
    public void TheRacketIsCalibratedOnStartAndATiltMovesAndLeansItWithinItsBounds()
    {
        Start();
        var racket = Object("Racket").transform;
        float home = racket.position.x;
        // The tilt reading of 0.3 present when the game starts counts as level, so one second into
        // play the racket is still at home. Tilting to 1 then moves it only by the extra 0.7,
        // toward negative x, and leans it away from an angle of zero.
        Run("tilt 0.3 0 -1");
        Play();
        Run("wait 1");
        Assert.Equal(home, racket.position.x, 3);
        Run("tilt 1 0 -1", "wait 3");
        Assert.Equal(home - 0.7f, racket.position.x, 3);
        Assert.NotEqual(0, racket.eulerAngles.z);
    }

    [Fact]
    public void AHitPlaysSoundAndParticlesPushesTheBallAndScores()
    {
        Start();
        Play();
        // One touch of the racket gives one sound line and one particle line, pushes the ball up
        // at speed 1 and shows the score with two digits as "01".
        Run("touch Racket");
        Assert.Equal(1, Count("sound BallHit"));
        Assert.Equal(1, Count("particles HitParticle"));
        Assert.True(Object("HitParticle").activeSelf);
        Assert.Equal(1, Get<Rigidbody>("Ball").velocity.y);
        Assert.Equal("01", Shown("Text_Score"));
    }

    [Fact]
    public void ALevelUpShowsTheBannerResetsTheTableAndStartsAFasterLevel()
    {
        Start();
        Play();
        var racket = Object("Racket").transform;
        var home = racket.localPosition;
        var music = Object("SoundManager").GetComponents<AudioSource>()[1];
        var effects = Get<EffectManager>("EffectManager");
        var colour = effects.Ball_Material.color;
        // The racket is tilted away and then levelled, so its return home at level-up can be seen.
        // The 15th hit shows the banner, freezes the ball, lowers the music to 0.1 and recolours
        // the ball. After 4 seconds the table is reset, the music is back at 0.4 and the speed is
        // 1.05. Scoring goes on from 15, so the next hit shows 16.
        Run("tilt 1 0 -1", "wait 0.5", "tilt 0 0 -1");
        Hit(15);
        Assert.True(Object("LevelUp_Panel").activeSelf);
        Assert.True(Get<Rigidbody>("Ball").isKinematic);
        Assert.Equal(0.1f, music.volume);
        Assert.NotEqual(colour, effects.Ball_Material.color);
        Run("wait 4");
        Assert.False(Object("LevelUp_Panel").activeSelf);
        Assert.Equal(home, racket.localPosition);
        Assert.False(Get<Rigidbody>("Ball").isKinematic);
        Assert.Equal(0.4f, music.volume);
        Assert.Equal(1.05f, Time.timeScale, 3);
        Hit(1);
        Assert.Equal("16", Shown("Text_Score"));
    }

    [Fact]
    public void PickupsAreTakenOnceAndBoostForFiveSeconds()
    {
        Start();
        Play();
        // At level one the speed is 1.05. The clock holds it at 1 for five seconds, and it is 1.05
        // again after 5.1 seconds. Two touches of the coin 0.3 seconds apart add only 1 coin.
        // While the star is active a hit scores 2, taking the score from 15 to 17. After it wears
        // off a hit scores 1, giving 18, and the 2X badge has shrunk to 0.
        Hit(15);
        Run("wait 4", "touch Clock");
        Assert.Equal(1f, Time.timeScale);
        Run("wait 5.1");
        Assert.Equal(1.05f, Time.timeScale, 3);
        Run("touch Coin", "wait 0.3", "touch Coin");
        Assert.Equal("1", Shown("Text_Coins"));
        Run("touch Star", "wait 0.5");
        Assert.Equal(1, Object("img_2X").transform.localScale.y);
        Hit(1);
        Run("wait 5.5");
        Hit(1);
        Assert.Equal("18", Shown("Text_Score"));
        Assert.Equal(0, Object("img_2X").transform.localScale.y);
    }

    [Fact]
    public void TheFloorOffersAContinueOnlyWhenOneCanBePaid()
    {
        Start();
        Play();
        // With ads on, the floor offers a continue. After "No thanks" and a new game with ads off
        // and no coins, the floor goes straight to game over, and the menu stays locked.
        Run("touch Floor");
        Assert.True(Object("ContinuePanel").activeSelf);
        Run("click Btn_NoThanks", "wait 3", "ads off", "click Btn_Play", "wait 2.5", "touch Floor");
        Assert.False(Object("ContinuePanel").activeSelf);
        Assert.False(Get<Button>("Btn_Play").interactable);
    }

    [Fact]
    public void TenCoinsBuyAContinueThatKeepsTheScoreAndTheLevelSpeed()
    {
        // With ads off, only the 10 coins can pay for the continue, and buying it spends all of
        // them. The resume runs at level-one speed 1, and the score goes on from 3 to "04".
        SaveLocal(0, 10);
        Start();
        Play();
        Hit(3);
        Run("ads off", "touch Floor");
        Assert.True(Object("ContinuePanel").activeSelf);
        Run("click Btn_Coins", "wait 1.2");
        Assert.False(Object("ContinuePanel").activeSelf);
        Assert.Equal("0", Shown("Text_Coins"));
        Assert.Equal(1f, Time.timeScale);
        Hit(1);
        Assert.Equal("04", Shown("Text_Score"));
    }

    [Fact]
    public void GameOverKeepsTheHighScoreAndBringsTheMenuBack()
    {
        // A score of 3 beats the saved 2. The menu is locked during the 3-second game over and
        // unlocked afterwards. The new high score is shown, saved and on the leaderboard, and a
        // later game that scores 1 leaves it at 3.
        SaveLocal(2, 0);
        Start();
        Play();
        Hit(3);
        Run("ads off", "touch Floor");
        Assert.False(Get<Button>("Btn_Play").interactable);
        Run("wait 3");
        Assert.All(new[] { "Btn_Play", "Btn_Rateus", "Btn_Moregame", "Btn_Setting", "Btn_LeaderBoard" }, b => Assert.True(Get<Button>(b).interactable));
        Assert.Equal(1.2f, Time.timeScale);
        Assert.Equal("3", Shown("Text_HighScore"));
        Assert.Equal(3, Local().HighScore);
        Assert.Equal(new[] { "1 no name 3" }, Leaderboard());
        Run("click Btn_Play", "wait 2.5", "touch Racket", "touch Floor", "wait 3");
        Assert.Equal("3", Shown("Text_HighScore"));
    }

    [Fact]
    public void TheSettingsBarOpensClosesAndTogglesMusicAndEffects()
    {
        Start();
        // After 1.2 seconds the bar is fully filled and the tutorial button is scaled in. Each
        // toggle disables its audio source and swaps its sprite, a second music click turns the
        // music back on, and closing the bar reverses the fill and the scale.
        Run("click Btn_Setting", "wait 1.2");
        Assert.Equal(1, Get<Image>("SettingBar").fillAmount);
        Assert.Equal(1, Object("Btn_Tutorial").transform.localScale.x);
        var sources = Object("SoundManager").GetComponents<AudioSource>();
        Run("click Btn_Music", "click Btn_Sound");
        Assert.False(sources[0].enabled || sources[1].enabled);
        Assert.Equal(("EffectOff", "MusicOff"), (Get<Image>("Btn_Sound").overrideSprite.name, Get<Image>("Btn_Music").overrideSprite.name));
        Run("click Btn_Music");
        Assert.True(sources[1].enabled);
        Assert.Equal("MusicOn", Get<Image>("Btn_Music").overrideSprite.name);
        Run("click Btn_Setting", "wait 1.2");
        Assert.Equal(0, Get<Image>("SettingBar").fillAmount);
        Assert.Equal(0, Object("Btn_Tutorial").transform.localScale.x);
    }

    /// <summary>
    /// Each store button opens one page on a phone, so two presses give 2 lines with the platform's
    /// store prefix. On pc nothing is opened.
    /// </summary>
    [Theory]
    [InlineData("pc", "open ", 0)]
    [InlineData("android", "open https://store.example/apps/", 2)]
    [InlineData("ios", "open https://appstore.example/", 2)]
    public void RateUsAndMoreGamesOpenTheStorePagesOnPhones(string platform, string page, int times)
    {
        Start(platform);
        Run("click Btn_Rateus", "click Btn_Moregame");
        Assert.Equal(times, Count(page));
    }

    [Fact]
    public void TheSoundIsMutedWhileAnAdShows()
    {
        Start();
        Play();
        float during = -1;
        // The listener records the global volume while the ad is showing: 0 then, and 1 once the
        // ad is over.
        EventManager.Instance.OnAdShowing.AddListener(() => during = AudioListener.volume);
        Run("touch Floor", "click Btn_Video", "wait 1.2");
        Assert.Equal(1, Count("showing rewarded video ad"));
        Assert.Equal(0, during);
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void TheCameraFollowsTheBallsDepthBetweenTwoAndSix()
    {
        Start();
        var ball = Object("Ball").transform;
        var camera = Object("Camera").transform;
        float offset = camera.position.z - ball.position.z;
        // The camera keeps its depth offset from the ball only while its own z stays between 2 and
        // 6. A ball at z 5 gives 5 plus the offset, a ball at z 9 is capped at 6, and a ball at z
        // 1 is raised to 2.
        foreach (var (z, expected) in new[] { (5f, 5f + offset), (9f, 6f), (1f, 2f) })
        {
            ball.position = new Vector3(ball.position.x, ball.position.y, z);
            Run("wait 0.02");
            Assert.Equal(expected, camera.position.z, 3);
        }
    }
}
