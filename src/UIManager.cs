/*
 * Drives the menu, settings, tutorial and level-up screens by running DOTween animations in
 * response to EventManager events and button clicks. Start subscribes five handlers, and OnDestroy
 * removes those same handlers. Play_Click animates the menu away, then either shows the tutorial,
 * when no "isTutorialPlayer" key is saved, or raises OnGameStart. Tutorial_Ok saves that key and
 * starts the game unless the settings bar is open. Game over plays the menu animation in reverse
 * and makes buttons clickable again only when the ball has landed. Level-up plays a chained banner
 * sequence that ends by raising OnNextLevelStart.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine.Networking;

public class UIManager : MonoBehaviour
{

    public GameObject Btn_Play;
    public GameObject Btn_Rateus;
    public GameObject Btn_Moregame;
    public GameObject Panel;
    public GameObject Racket;
    public GameObject Ball;
    public Sprite MusicOn;
    public Sprite MusicOff;
    public Sprite EffectOn;
    public Sprite EffectOff;
    public GameObject LevelUp_Panel;
    public GameObject img_sun;
    public GameObject img_blueBat;
    public GameObject img_redBat;
    public GameObject img_ball;
    public GameObject img_text;
    public Text Text_HighScore;
    public Text Text_Coins;
    public InputField InputText_PlayerFirstName;
    public InputField InputText_PlayerLastName;
    public Text Text_PlayerName;
    public GameObject Tutorial_panel;
    public GameObject Tile_Image;
    public GameObject HighScore;
    public GameObject CurrentScore;
    public GameObject Title;
    public GameObject Btn_LeaderBoard;
    public GameObject Btn_Setting;
    public GameObject SettingBar;
    public GameObject Btn_Share;
    public GameObject Btn_Sound;
    public GameObject Btn_Music;
    public GameObject Btn_Info;
    public GameObject Btn_Tutorial;
    /// <summary>
    /// Shared by Setting_Click, Play_Click and Tutorial_Ok: true while the settings bar is open or
    /// opening.
    /// </summary>
    public bool isSettingVisible;
    public GameObject Text_NotValidate;
    public GameObject PlayerNamePanel;
    /// <summary>
    /// Each handler is kept in a field so that OnDestroy passes RemoveListener the exact delegate
    /// instance that was added; a new lambda would not match it.
    /// </summary>
    UnityAction<List<PlayerData>> onLeaderboardReady;
    UnityAction<bool> onGameStart;
    UnityAction onGameDataUpdated, onLevelUp, onGameOver;

    void Start()
    {
        // Keeps the screen from dimming during play, when there may be no touch input for long
        // stretches.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The leaderboard list itself is not used here; its arrival only makes the leaderboard
        // button clickable.
        EventManager.Instance.OnLeaderboardReadyToShow.AddListener(onLeaderboardReady = (List<PlayerData> b) => { Btn_LeaderBoard.GetComponent<Button>().interactable = true; });
        EventManager.Instance.OnGameDataUpdatedSuccessfuly.AddListener(onGameDataUpdated = () =>
        {
            Text_HighScore.text = GameDataManager.Instance.gameData.HighScore.ToString();
            Text_Coins.text = GameDataManager.Instance.gameData.Coins.ToString();
            Text_PlayerName.text = GameDataManager.Instance.gameData.PlayerName;
        });

        // Level-up sequence with timings traced: the bats slide in over 0.3s; then the text scales
        // up in 0.3s; from there the text fades after a 1.7s delay and the sun and bats leave
        // after 2.0s. The last exit tween ends at about 2.5s and resets everything.
        EventManager.Instance.OnLevelUp.AddListener(onLevelUp = () =>
        {
            // Kinematic mode stops physics from fighting the jump tween; it is turned off again
            // only in the final OnComplete.
            Ball.GetComponent<Rigidbody> ().isKinematic = true;
            Ball.transform.DOLocalJump (new Vector3 (-80.84f, 1.23f, 6.219f), 0.5f, 1, 1.0f);
            Racket.transform.DORotate(new Vector3(0, 0, 0), 1.0f, RotateMode.Fast);
            Racket.transform.DOLocalMove(new Vector3(-80.84715f, 0.3031271f, 5.88329f), 1.0f);
            LevelUp_Panel.SetActive(true);
            SoundManager.Instance.PlayLevelupSound();
            // Kills any infinite spin left from an earlier level-up and zeroes the angle, so loops
            // do not stack and each spin starts from the same pose.
            img_sun.transform.DOKill(false);
            img_sun.transform.eulerAngles = Vector3.zero;

            // With loop count -1 and Incremental looping, each 0.5s cycle adds another 10 degrees,
            // giving an endless linear spin. The Fixed update with the ignore-timescale flag keeps
            // the banner running regardless of Time.timeScale.
            img_sun.transform.DORotate(new Vector3(0, 0, 10f), 0.5f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed, true);
            img_blueBat.transform.DOLocalMove(new Vector3(139f, 162f, 0f), 0.3f, false).SetEase(Ease.OutBack).SetUpdate(UpdateType.Fixed, true);
            img_redBat.transform.DOLocalMove(new Vector3(-130f, 162f, 0f), 0.3f, false).SetEase(Ease.OutBack).SetUpdate(UpdateType.Fixed, true).OnComplete(() => 
                {  
                    SoundManager.Instance.PlayLevelupSound();
                    img_text.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).SetUpdate(UpdateType.Fixed, true).OnComplete(() => 
                        {
                        img_text.GetComponent<Image>().DOFade (0f, 0.5f).SetDelay (1.7f).SetUpdate (UpdateType.Fixed, true).OnComplete (() => 
                            {
                            SoundManager.Instance.PlaySwishSound();
                            });
                            img_sun.transform.DOScale(1.9f, 0.5f).SetDelay(2.0f).SetUpdate(UpdateType.Fixed, true);
                            img_redBat.transform.DOLocalMove(new Vector3(981f, 162f, 0f), 0.5f, false).SetDelay(2.0f).SetEase(Ease.InBack).SetUpdate(UpdateType.Fixed, true);
                            img_blueBat.transform.DOLocalMove(new Vector3(-981f, 162f, 0f), 0.5f, false).SetDelay(2.0f).SetEase(Ease.InBack).SetUpdate(UpdateType.Fixed, true).OnComplete(() =>
                            {
                                // A zero-duration fade snaps the text alpha back to 1, undoing the
                                // fade-out above for the next level-up.
                                DOTweenModuleUI.DOFade(img_text.GetComponent<Image> (),1.0f,0.0f);
                                LevelUp_Panel.SetActive(false);
                                // Puts each banner image back at the scale and off-screen position
                                // that the next level-up's tweens start from.
                                img_sun.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
                                img_blueBat.transform.localPosition = new Vector3(981f, 162f, 0f);
                                img_redBat.transform.localPosition = new Vector3(-981f, 162f, 0f);
                                img_text.transform.localScale = new Vector3(1.53f,1.53f,1.53f);
                                Ball.GetComponent<Rigidbody> ().isKinematic = false;
                                // Raised only after the panel is hidden and ball physics is back,
                                // so the next level begins from a settled scene.
                                EventManager.Instance.OnNextLevelStart.Invoke();
                            });
                        });
                });
        });

        // The bool argument is ignored. Starting a game swaps the high-score display for the
        // current score and hides the container holding the player name.
        EventManager.Instance.OnGameStart.AddListener(onGameStart = (bool b) =>
        {
            CurrentScore.SetActive(true);
            HighScore.SetActive(false);
            Text_PlayerName.transform.parent.gameObject.SetActive(false);
        });

        EventManager.Instance.OnGameOver.AddListener(onGameOver = () =>
        {
            Text_PlayerName.transform.parent.gameObject.SetActive(true);
            // These three buttons stay non-clickable until the ball jump below completes, so a
            // click cannot start a game mid-animation.
            Btn_Play.GetComponent<Button>().interactable = false;
            Btn_Rateus.GetComponent<Button>().interactable = false;
            Btn_Moregame.GetComponent<Button>().interactable = false;
            // SetUpdate(true) makes the tweens ignore Time.timeScale, so the menu animates at the
            // same speed whatever the game's time scale is.
            Panel.transform.GetComponent<Image>().DOFade(0.6f, 0.5f).SetUpdate(true).OnComplete( () => {

                CurrentScore.SetActive(false);
                HighScore.SetActive(true);
                Title.GetComponent<Image>().DOFade(1, 0.5f);
                Btn_Setting.transform.GetComponent<Image>().DOFade(1, 1).SetUpdate(true);
                Btn_LeaderBoard.transform.GetComponent<Image>().DOFade(1, 1).SetUpdate(true);
                // Staggered return of the menu buttons: moves start at 0, 0.2 and 0.4s and fades
                // at 0, 0.3 and 0.6s, so the play button's fade ends last, at 1.1s.
                Btn_Moregame.transform.DOLocalMoveX(1, 0.5f).SetUpdate(true);
                Btn_Moregame.transform.GetComponent<Image>().DOFade(1, 0.5f).SetUpdate(true);

                Btn_Rateus.transform.DOLocalMoveX(1, 0.5f).SetDelay(0.2f).SetUpdate(true);
                Btn_Rateus.transform.GetComponent<Image>().DOFade(1, 0.5f).SetDelay(0.3f).SetUpdate(true);
                
                Btn_Play.transform.DOLocalMoveX(1, 0.5f).SetDelay(0.4f).SetUpdate(true);
                Btn_Play.transform.GetComponent<Image>().DOFade(1, 0.5f).SetDelay(0.6f).SetUpdate(true).OnComplete(() => 
                {
                    Ball.GetComponent<Rigidbody> ().isKinematic = true;
                    Ball.transform.DOLocalJump(new Vector3(-80.84f, 1.23f, 6.219f), 0.5f, 1, 1.0f).OnComplete(() =>
                    {
                        // The time scale is set only after the ball jump tween finishes, just
                        // before play can be resumed.
                        Time.timeScale = 1.2f;
                        Ball.GetComponent<Rigidbody>().isKinematic = false;
                        Btn_Play.GetComponent<Button>().interactable = true;
                        Btn_Rateus.GetComponent<Button>().interactable = true;
                        Btn_Moregame.GetComponent<Button>().interactable = true;
                        Btn_Setting.GetComponent<Button>().interactable = true;
                        Btn_LeaderBoard.GetComponent<Button>().interactable = true;
                    });
                    Racket.transform.DORotate(new Vector3(0, 0, 0), 1.0f, RotateMode.Fast);
                    Racket.transform.DOLocalMove(new Vector3(-80.84715f, 0.3031271f, 5.88329f), 1.0f);
                });               
            });
        });

    }

    /// <summary>
    /// The event hub outlives the scene, so the listeners added in Start are taken off it here.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Instance.OnLeaderboardReadyToShow.RemoveListener(onLeaderboardReady);
        EventManager.Instance.OnGameDataUpdatedSuccessfuly.RemoveListener(onGameDataUpdated);
        EventManager.Instance.OnLevelUp.RemoveListener(onLevelUp);
        EventManager.Instance.OnGameStart.RemoveListener(onGameStart);
        EventManager.Instance.OnGameOver.RemoveListener(onGameOver);
    }

    public void Play_Click()
    {  
        SoundManager.Instance.PlayButtonClickSound();
        // Hides the menu. Settings and leaderboard are disabled at once, the settings bar is
        // closed, and the music is faded to 0.4 volume.
        Title.GetComponent<Image>().DOFade(0, 0.5f);
        Btn_Setting.GetComponent<Button>().interactable = false;
        Btn_LeaderBoard.GetComponent<Button>().interactable = false;
        DOTweenModuleUI.DOFade(Btn_Setting.transform.GetComponent<Image>(), 0, 1).SetUpdate(true);
        DOTweenModuleUI.DOFade(Btn_LeaderBoard.transform.GetComponent<Image>(), 0, 1).SetUpdate(true);
        // Any tweens still running from a settings open are killed first, so the closing tweens
        // below are not overridden.
        SettingBar.GetComponent<Image>().DOKill(false);
        Btn_Share.transform.DOKill(false);
        Btn_Sound.transform.DOKill(false);
        Btn_Music.transform.DOKill(false);
        Btn_Info.transform.DOKill(false);
        Btn_Tutorial.transform.DOKill(false);
        isSettingVisible = false;
        Btn_Setting.GetComponent<Button>().interactable = false;
        DOTweenModuleUI.DOFillAmount(SettingBar.GetComponent<Image>(), 0, 1);
        // Close order is the reverse of open order: the tutorial button shrinks first (no delay)
        // and share last (0.8s delay).
        Btn_Share.transform.DOScale(0.0f, 0.2f).SetDelay(0.8f).SetEase(Ease.InSine);
        Btn_Sound.transform.DOScale(0.0f, 0.2f).SetDelay(0.6f).SetEase(Ease.InSine);
        Btn_Music.transform.DOScale(0.0f, 0.2f).SetDelay(0.4f).SetEase(Ease.InSine);
        Btn_Info.transform.DOScale(0.0f, 0.2f).SetDelay(0.2f).SetEase(Ease.InSine);
        Btn_Tutorial.transform.DOScale(0.0f, 0.2f).SetDelay(0.0f).SetEase(Ease.InSine);
        SoundManager.Instance.SourceMusic.DOFade(0.4f, 0.5f).SetEase(Ease.Linear);

        // The buttons slide to x = 567. The more-games fade ends last (0.6s delay plus 1s), and
        // only then does the panel overlay fade out.
        Btn_Play.transform.DOLocalMoveX(567, 1f).SetUpdate(true);
        Btn_Play.transform.GetComponent<Image>().DOFade(0, 1).SetUpdate(true);
        Btn_Rateus.transform.DOLocalMoveX(567, 1).SetDelay(0.3f).SetUpdate(true);
        Btn_Rateus.transform.GetComponent<Image>().DOFade(0, 1).SetDelay(0.3f).SetUpdate(true);
        Btn_Moregame.transform.DOLocalMoveX(567, 1).SetDelay(0.5f).SetUpdate(true);
        Btn_Moregame.transform.GetComponent<Image>().DOFade(0, 1).SetDelay(0.6f).SetUpdate(true).OnComplete(() => 
        {
            Panel.transform.GetComponent<Image>().DOFade(0, 0.5f).SetUpdate(true).OnComplete(() => {
                // The PlayerPrefs key is written only by Tutorial_Ok, so until the tutorial has
                // been confirmed once, Play shows the tutorial instead of starting.
                if (!PlayerPrefs.HasKey("isTutorialPlayer"))
                {
                    Tutorial_panel.SetActive(true);
                    Tile_Image.transform.localEulerAngles = new Vector3(0, 0, 0);
                    Tile_Image.transform.DORotate(new Vector3(0, 0, 15), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                }
                else
                {
                    EventManager.Instance.OnGameStart.Invoke(false);
                }
            });
        });
    }
    /// <summary>
    /// Confirming the tutorial stores the key, stops the tile's wobble loop and hides the panel.
    /// </summary>
    public void Tutorial_Ok()
    {
        PlayerPrefs.SetInt("isTutorialPlayer", 1);
        Tile_Image.transform.DOKill(false);
        Tutorial_panel.SetActive(false);

        // When the tutorial was opened from the settings bar, no game is started here.
        if (!isSettingVisible)
        {
            EventManager.Instance.OnGameStart.Invoke (false);
        }
    }

    public void Tutorial_Click()
    {
        Tutorial_panel.SetActive(true);
        // The angle is zeroed before the Yoyo loop so the tile swings between 0 and 15 degrees.
        Tile_Image.transform.localEulerAngles = new Vector3(0, 0, 0);
        Tile_Image.transform.DORotate(new Vector3(0, 0, 15), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

	public void Setting_Click()
	{
		SoundManager.Instance.PlayButtonClickSound();

		// Toggles the settings bar. In either direction the button is disabled until the 1s fill
		// tween completes, which keeps a second toggle from starting before the first finishes.
		if(!isSettingVisible)
		{
		    isSettingVisible = true;
		    Btn_Setting.GetComponent<Button> ().interactable = false;
		    // Scales start from zero, so the pop-in is the same even if a previous close was cut
		    // short.
		    Btn_Share.transform.localScale = Vector3.zero;
		    Btn_Sound.transform.localScale = Vector3.zero;
		    Btn_Music.transform.localScale = Vector3.zero;
		    Btn_Info.transform.localScale = Vector3.zero;
		    Btn_Tutorial.transform.localScale = Vector3.zero;
		    DOTweenModuleUI.DOFillAmount(SettingBar.GetComponent<Image> (), 1, 1).OnComplete (() => {
		        Btn_Setting.GetComponent<Button> ().interactable = true;
		    });
		    // Opening stagger: share appears first (0.2s delay), then each later button 0.2s after
		    // the one before, up to the tutorial button at 1.0s.
		    Btn_Share.transform.DOScale(1, 0.2f).SetDelay(0.2f).SetEase(Ease.InSine);
		    Btn_Sound.transform.DOScale(1, 0.2f).SetDelay(0.4f).SetEase(Ease.InSine);
		    Btn_Music.transform.DOScale(1, 0.2f).SetDelay(0.6f).SetEase(Ease.InSine);
		    Btn_Info.transform.DOScale(1, 0.2f).SetDelay(0.8f).SetEase(Ease.InSine);
		    Btn_Tutorial.transform.DOScale(1, 0.2f).SetDelay(1.0f).SetEase(Ease.InSine);
		}
		else
		{
		    isSettingVisible = false;
		    Btn_Setting.GetComponent<Button> ().interactable = false;
            DOTweenModuleUI.DOFillAmount(SettingBar.GetComponent<Image>(), 0, 1).OnComplete(()=>{
		        Btn_Setting.GetComponent<Button> ().interactable = true;
		    });
		    Btn_Share.transform.DOScale(0.0f, 0.2f).SetDelay(0.8f).SetEase(Ease.InSine);
		    Btn_Sound.transform.DOScale(0.0f, 0.2f).SetDelay(0.6f).SetEase(Ease.InSine);
		    Btn_Music.transform.DOScale(0.0f, 0.2f).SetDelay(0.4f).SetEase(Ease.InSine);
		    Btn_Info.transform.DOScale(0.0f, 0.2f).SetDelay(0.2f).SetEase(Ease.InSine);
		    Btn_Tutorial.transform.DOScale(0.0f, 0.2f).SetDelay(0.0f).SetEase(Ease.InSine);
		}
	}

    public void Rateus_Click()
    {
        SoundManager.Instance.PlayButtonClickSound();
        // Only Android and iOS open a store page; on any other platform only the click sound
        // plays.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://store.example/apps/details?id=com.example.tabletennis");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://appstore.example/app/table-tennis/id0000000000");
        }
    }

    public void MoreGame_Click()
    {
        SoundManager.Instance.PlayButtonClickSound();
        // Same platform split as Rateus_Click: other platforms do nothing beyond the click sound.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://store.example/apps/dev?id=0000000000000000000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://appstore.example/developer/example-studio/id0000000000");
        }
    }

    public void Music_Click()
    {
        SoundManager.Instance.PlayButtonClickSound();
        SoundManager.Instance.ToogleMusic();
        // The icon is chosen from the music source's enabled state after the toggle.
        // overrideSprite shows the icon while leaving the image's own sprite untouched.
        if (SoundManager.Instance.SourceMusic.enabled)
        {
            Btn_Music.GetComponent<Image>().overrideSprite = MusicOn;

        }
        else
        {
            Btn_Music.GetComponent<Image>().overrideSprite = MusicOff;
        }
    }

    public void Effect_Click()
    {
        SoundManager.Instance.PlayButtonClickSound();
        SoundManager.Instance.ToogleEffect();
        // Same pattern as Music_Click, reading the effect source after the toggle.
        if (SoundManager.Instance.SourceEffect.enabled)
        {
            Btn_Sound.GetComponent<Image>().overrideSprite = EffectOn;
        }
        else
        {
            Btn_Sound.GetComponent<Image>().overrideSprite = EffectOff;
        }
    }

    public void Name_OK()
    {
        // Whitespace-only input passes the check.
        if(InputText_PlayerFirstName.text == string.Empty ||
            InputText_PlayerLastName.text == string.Empty)
        {
            Text_NotValidate.SetActive(true);
        }
        else
        {
            // The two fields are joined with one space, e.g. "A" and "B" give "A B".
            GameDataManager.Instance.gameData.PlayerName = InputText_PlayerFirstName.text + " " + InputText_PlayerLastName.text;
            GameDataManager.Instance.gameData.isNameSet = true;
            // Raised before the sends below; this file's listener then refreshes the shown high
            // score, coins and name from gameData.
            EventManager.Instance.OnGameDataUpdatedSuccessfuly.Invoke();
            // The stored high score and game data are pushed along with the new display name. The
            // name panel is hidden only once these calls have been made.
            PlayFabManager.Instance.UpdatePlayerStat(PlayFabManager.PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);
            PlayFabManager.Instance.SendGameData();
            PlayFabManager.Instance.UpdatePlayerDisplayName();
            Text_NotValidate.SetActive(false);
            PlayerNamePanel.SetActive(false);
        }
    }

}
