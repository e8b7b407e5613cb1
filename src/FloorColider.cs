/*
 * Treats the ball landing on the floor as a lost life. It speeds the game to 1.7 and opens the
 * continue panel when the player has ten coins or a rewarded video is ready. Otherwise it ends the
 * game with the alternating interstitial. The play speed is tracked separately so a resume can
 * restore it, and each new level raises it.
 */
using UnityEngine;
using UnityEngine.Events;

public class FloorColider : MonoBehaviour {
    
    bool IsCollided;
    /// <summary>
    /// Play-speed time scale to return to after the floor hit's 1.7 speed-up.
    /// </summary>
    float timeScale;
    public GameObject ContinuePanel;
    UnityAction<bool> onGameStart;
    UnityAction onNextLevelStart;

    private void Start()
    {
        timeScale = Time.timeScale;
        EventManager.Instance.OnGameStart.AddListener(onGameStart = (bool isResume) =>
        {
            // Re-arms floor detection for the next round.
            IsCollided = false;
            if (!isResume)
            {
                Time.timeScale = 1;
                timeScale = Time.timeScale;
            }
            else
            {
                // Resume restores the speed from before the floor hit instead of keeping 1.7.
                Time.timeScale = timeScale;
            }
        });
        EventManager.Instance.OnNextLevelStart.AddListener(onNextLevelStart = () => {
            // Raises speed by 5 percent per level: 1 becomes 1.05, then 1.1025, until the cap
            // below.
            timeScale = timeScale + (timeScale / 100 * 5);
            if (timeScale > 1.5f)
            {
                timeScale = 1.5f;
            }
            Time.timeScale = timeScale;
        });
    }

    /// <summary>
    /// The event hub outlives the scene, so the listeners added in Start are taken off it here.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.Instance.OnGameStart.RemoveListener(onGameStart);
        EventManager.Instance.OnNextLevelStart.RemoveListener(onNextLevelStart);
    }

    private void OnCollisionEnter(Collision col)
    {
        // IsCollided stops later bounces from retriggering until OnGameStart resets it.
        if(col.gameObject.tag.Equals("Ball") && !IsCollided)
        {
            Time.timeScale =1.7f;
            IsCollided = true;
            SoundManager.Instance.PlayBallBounce();
            if (GameDataManager.Instance.gameData.Coins >= 10 || ChartBoostManager.Instance.HasRewardedVideo())
            {
                ContinuePanel.SetActive(true);
            }
            else
            {
                if (ChartBoostManager.Instance.TurnToShowInterstitial)
                {
                    ChartBoostManager.Instance.ShowInterstitial();
                    ChartBoostManager.Instance.TurnToShowInterstitial = false;
                }
                else
                    ChartBoostManager.Instance.TurnToShowInterstitial = true;

                EventManager.Instance.OnGameOver.Invoke();
            }
        }
    }
}
