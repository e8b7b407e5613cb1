/*
 * Defines the shared UnityEvents through which gameplay, ads, data and leaderboard scripts signal
 * each other, held on one persistent instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;



/// <summary>
/// The bool tells listeners whether play resumes after a continue (true) or starts fresh (false),
/// as FloorColider uses it.
/// </summary>
[System.Serializable]
public class GamestartEvent : UnityEvent <bool>{
    
}
/// <summary>
/// Carries the list of PlayerData entries for the leaderboard.
/// </summary>
[System.Serializable]
public class LeaderboardReady : UnityEvent<List<PlayerData>> { }
public class EventManager : MonoBehaviour
{
    [HideInInspector]
    public static EventManager Instance;

    [HideInInspector]
    public UnityEvent OnGameOver;

    [HideInInspector]
    public GamestartEvent OnGameStart;

    [HideInInspector]
    public UnityEvent OnLevelUp;

    [HideInInspector]
    public UnityEvent OnNextLevelStart;

    [HideInInspector]
    public UnityEvent OnBallHitWithRacket;

    [HideInInspector]
    public UnityEvent OnGameDataUpdatedSuccessfuly;

    [HideInInspector]
    public UnityEvent OnViedoRewardSuccessfuly;

    [HideInInspector]
    public LeaderboardReady OnLeaderboardReadyToShow;

    [HideInInspector]
    public UnityEvent OnAdShowing;
    
    [HideInInspector]
    public UnityEvent OnAdClosing;

    /// <summary>
    /// The first instance becomes Instance; later copies are destroyed.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        
            if (Instance != this)
            Destroy(this.gameObject);

        
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
