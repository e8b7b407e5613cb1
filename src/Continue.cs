/*
 * Drives the continue panel shown after the ball hits the floor. A ring drains over ten seconds,
 * and if it empties OnGameOver is raised. Paying ten coins or finishing a rewarded video plays the
 * same tween: the ball jumps back and the racket returns to its start. Both then raise OnGameStart
 * with true to resume. Declining ends the game, showing an interstitial on alternating turns.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class Continue : MonoBehaviour {

    public Image circle;

    public Image image_continue;
    public GameObject Racket;
    public GameObject Ball;
    /// <summary>
    /// Kept so OnDestroy removes exactly the delegate that was added.
    /// </summary>
    UnityAction onVideoReward;

    void Start () {
        EventManager.Instance.OnViedoRewardSuccessfuly.AddListener(onVideoReward = () => {
            // Kinematic while tweening so physics does not fight the jump; it is cleared in
            // OnComplete once the racket is in place.
            Ball.GetComponent<Rigidbody>().isKinematic = true;
            Ball.transform.DOLocalJump(new Vector3(-80.84f, 1.23f, 6.219f), 0.5f, 1, 1).SetUpdate(UpdateType.Fixed, true);
           
            Racket.transform.DORotate(new Vector3(0,0,0),1);
            Racket.transform.DOLocalMove(new Vector3(-80.84715f, 0.3031271f, 5.88329f), 1).SetUpdate(UpdateType.Fixed, true).OnComplete(delegate () {
                Ball.GetComponent<Rigidbody>().isKinematic = false;
                EventManager.Instance.OnGameStart.Invoke(true);
            });
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// The event hub outlives the scene, so the listeners added in Start are taken off it here.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Instance.OnViedoRewardSuccessfuly.RemoveListener(onVideoReward);
    }
	
	// Update is called once per frame

	private void Update () {

	}

    private void OnEnable()
    {
        // Killing old tweens before starting new ones keeps a re-shown panel from stacking pulses
        // and countdowns.
        image_continue.DOKill();
        circle.DOKill();
        image_continue.transform.DOScale(1.08f, 0.4f).SetLoops(-1,LoopType.Yoyo);
        // Refilled first because a previous countdown leaves the ring at zero.
        circle.fillAmount = 1;
        // Linear ten-second drain that ignores time scale, so the countdown is in real time
        // whatever the game speed.
        circle.DOFillAmount(0f, 10).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed, true).OnComplete(delegate
        {
            EventManager.Instance.OnGameOver.Invoke();
            gameObject.SetActive(false);
        });
    }
    public void WatchVideo_Click()
    {
        if (ChartBoostManager.Instance.HasRewardedVideo())
        {
            // Stops the countdown so game over cannot fire during the video; without a cached
            // video the countdown keeps running.
            circle.DOKill();
            ChartBoostManager.Instance.ShowRewardedVideo();
        }
       

    }
    public void Coins_Click()
    {
        circle.DOKill();
        // Example: with 25 coins the player resumes and keeps 15.
        if(GameDataManager.Instance.gameData.Coins>=10)
        {
            Ball.GetComponent<Rigidbody>().isKinematic = true;
            Ball.transform.DOLocalJump(new Vector3(-80.84f, 1.23f, 6.219f), 0.5f, 1, 1).SetUpdate(UpdateType.Fixed, true);
            Racket.transform.DORotate(new Vector3(0,0,0),1);
            Racket.transform.DOLocalMove(new Vector3(-80.84715f, 0.3031271f, 5.88329f), 1).SetUpdate(UpdateType.Fixed, true).OnComplete(delegate () {
                Ball.GetComponent<Rigidbody>().isKinematic = false;
                EventManager.Instance.OnGameStart.Invoke(true);
            });
            GameDataManager.Instance.gameData.Coins -= 10;
            // After spending coins, the high score stat and game data are pushed to PlayFab and
            // listeners are told the data changed.
            PlayFabManager.Instance.UpdatePlayerStat(PlayFabManager.PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);
            PlayFabManager.Instance.SendGameData();
            EventManager.Instance.OnGameDataUpdatedSuccessfuly.Invoke();
            gameObject.SetActive(false);
        }
    }
    public void NoThanks_Click()
    {
        circle.DOKill();
        // Same alternation as in FloorColider, sharing the flag on ChartBoostManager.
        if (ChartBoostManager.Instance.TurnToShowInterstitial)
        {
            ChartBoostManager.Instance.ShowInterstitial();
            ChartBoostManager.Instance.TurnToShowInterstitial = false;
        }
        else 
            ChartBoostManager.Instance.TurnToShowInterstitial = true;

        EventManager.Instance.OnGameOver.Invoke();
        gameObject.SetActive(false);
    }
}
