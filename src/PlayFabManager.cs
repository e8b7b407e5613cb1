/*
 * Logs the player in to PlayFab at startup and keeps game data in step between PlayerPrefs,
 * GameDataManager and the server. Start first loads the saved GameData JSON into GameDataManager,
 * then starts one login for each platform flag that is on: custom id, Android device id or iOS
 * device id. On a new account, the local data, the high score and, on some paths, the display name
 * are pushed up. On an existing account, the server GameData is fetched and merged, keeping the
 * larger coins and high score, and the result is written back both locally and to the server.
 * IsLogin gates stat updates and the leaderboard fetch, whose rows go out through
 * EventManager.OnLeaderboardReadyToShow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using System;
using Newtonsoft.Json;




public class PlayFabManager : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// In Awake the first instance wins and survives scene loads; any later copy destroys its own
    /// GameObject.
    /// </summary>
    public static PlayFabManager Instance = null;

    [Header("PlatForm Check PC")]
    public bool PC;
    [Header("PlatForm Check Andriod")]
    public bool Andriod;
    [Header("PlatForm Check iOS")]
    public bool iOS;
    /// <summary>
    /// IsLogin stays false until a login callback sets it. UpdatePlayerStat and GetLeaderboard do
    /// nothing while it is false, and a login error sets it back to false.
    /// </summary>
    [Header("Login Check")]
    public bool IsLogin;

    [HideInInspector]
    public string UserName = "TESTUSER";
    [HideInInspector]
    public string UserPassword = "TESTPASSWORD";

    [Header("Game Title ID PlayFab")]
    public string TitleID = "YOUR_TITLE_ID";

    private string DeviceId = string.Empty;
    private string DeviceName = string.Empty;
    private string OS = string.Empty;
    private string _playerName = string.Empty;


    //Playfab
    private string _playFabUserIdentifier;
    /// <summary>
    /// Set to false when a leaderboard request starts, and to true only after its rows have been
    /// broadcast.
    /// </summary>
    private bool _isLeaderboardReady;

    //Enum Stats
    public enum PlayFabStats
    {
        /// <summary>
        /// The member names double as keys through ToString: "GameData" names the user data entry
        /// and the PlayerPrefs key, and "HighScore" names the statistic and the leaderboard.
        /// </summary>
        GameData=0,
        HighScore,
    }

    /// <summary>
    /// These request objects are reused; the ParameterSettings methods and SetPlayerDisplayName
    /// fill them in just before each call.
    /// </summary>
    private LoginWithCustomIDRequest customIDRequest = new LoginWithCustomIDRequest();
    private LoginWithAndroidDeviceIDRequest AndriodDeviceRequest = new LoginWithAndroidDeviceIDRequest();
    private LoginWithIOSDeviceIDRequest iOSDeviceRequest = new LoginWithIOSDeviceIDRequest();
    private UpdateUserTitleDisplayNameRequest UpdateTitleNameRequest = new UpdateUserTitleDisplayNameRequest();
    #endregion



    #region Unity Functions
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Runs before any login so the callbacks below compare and upload the saved values, not
        // GameDataManager's starting ones.
        SaveDatatoScriptables();
        //Custom Login
        if (PC)
        {
            CustomIdRequestParameterSettings();

            // Each enabled flag starts its own login, so turning on more than one flag sends more
            // than one login.
            PlayFabClientAPI.LoginWithCustomID(customIDRequest, CustomIdLoginResultCallBack, CustomIdLoginErrorCallBack,null,null);

        }

        //Andriod Login

        if (Andriod)
        {
            // The device id, name and OS must be read before the request is filled in, or the
            // request carries empty strings.
            GetDeviceID_Name();
            AndriodIdRequestParameterSettings();

            PlayFabClientAPI.LoginWithAndroidDeviceID(AndriodDeviceRequest, (result) =>
            {
                if (result.NewlyCreated)
                {
                    Debug.Log("User Created First Time");
                    // The PlayFab id is stored only on this new-account path.
                    _playFabUserIdentifier = result.PlayFabId;

                    if (!GameDataManager.Instance.gameData.isNameSet || GameDataManager.Instance.gameData.PlayerName == string.Empty)
                    {
                        LeaderboardManager.Instance.ShowNamePanel();
                    }
                    else
                    {
                        UpdatePlayerDisplayName();
                    }
                    // IsLogin is set first, as on iOS, since UpdatePlayerStat sends nothing before
                    // login.
                    IsLogin = true;
                    UpdatePlayerStat(PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);

                    // A new account has no server GameData yet, so the local copy is uploaded
                    // instead of fetched.
                    SendGameData();
                }
                else
                {
                    if (!GameDataManager.Instance.gameData.isNameSet || GameDataManager.Instance.gameData.PlayerName == string.Empty)
                    {
                        LeaderboardManager.Instance.ShowNamePanel();
                    }
                    Debug.Log("User was Already Created");

                    // The merge runs asynchronously. The UpdatePlayerStat call below sends the
                    // local high score at once, and UpdateDataLocally sends the merged one when
                    // the fetch returns.
                    GetUserCustomData(PlayFabStats.GameData.ToString());
                    IsLogin = true;
                    UpdatePlayerStat(PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);
                }

                // IsLogin is true on both branches here, so the leaderboard is requested after
                // every successful login.
                if (IsLogin)
                {
                    GetLeaderboard(PlayFabStats.HighScore.ToString());
                }


            }, (error) =>
            {
                Debug.Log("Andriod Login Failed");
                Debug.Log("Error is " + error.ErrorMessage);
                IsLogin = false;
            }, null, null);
        }

        //iOS Login
        if (iOS)
        {
           
            GetDeviceID_Name();
            iOSIdRequestParameterSettings();
            PlayFabClientAPI.LoginWithIOSDeviceID(iOSDeviceRequest, (result) =>
            {
                if (result.NewlyCreated)
                {
                    if (!GameDataManager.Instance.gameData.isNameSet || GameDataManager.Instance.gameData.PlayerName == string.Empty)
                    {
                        LeaderboardManager.Instance.ShowNamePanel();
                    }
                    Debug.Log("User Created First Time");
                    _playFabUserIdentifier = result.PlayFabId;

                    // A new iOS account sends the display name and the game data before IsLogin is
                    // set; neither of those calls checks IsLogin.
                    UpdatePlayerDisplayName();
                    SendGameData();
                    IsLogin = true;
                    UpdatePlayerStat(PlayFabStats.HighScore.ToString(),GameDataManager.Instance.gameData.HighScore);
                }
                else
                {
                    if (!GameDataManager.Instance.gameData.isNameSet || GameDataManager.Instance.gameData.PlayerName == string.Empty)
                    {
                        LeaderboardManager.Instance.ShowNamePanel();
                    }

                    Debug.Log("User was Already Created");

                    GetUserCustomData(PlayFabStats.GameData.ToString());
                    IsLogin = true;
                    UpdatePlayerStat(PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);
                }

                if (IsLogin)
                {
                    GetLeaderboard(PlayFabStats.HighScore.ToString());
                }
                

            }, (error) =>
            {
                Debug.Log("iOS Login Failed");
                Debug.Log("Error is " + error.ErrorMessage);
                IsLogin = false;
            }, null, null);
        }
    }
    #endregion

    #region Public Functions
    public void SaveDatatoScriptables()
    {
        // When no saved key exists, GameDataManager's values are left as they are.
        if (PlayerPrefs.HasKey(PlayFabStats.GameData.ToString()))
        {
            GameData saved = JsonConvert.DeserializeObject<GameData>(PlayerPrefs.GetString(PlayFabStats.GameData.ToString()));
            GameDataManager.Instance.gameData.Coins = saved.Coins;
            GameDataManager.Instance.gameData.HighScore = saved.HighScore;
            GameDataManager.Instance.gameData.isNameSet = saved.isNameSet;
            GameDataManager.Instance.gameData.PlayerName = saved.PlayerName;
            GameDataManager.Instance.gameData.platform = saved.platform;

        }
        // Fires whether or not a save was found, so listeners refresh from GameDataManager either
        // way.
        EventManager.Instance.OnGameDataUpdatedSuccessfuly.Invoke();
    }


    #endregion
    #region Private Functions

    //Getting Device ID and Device Name
    private void GetDeviceID_Name()
    {
        DeviceId = SystemInfo.deviceUniqueIdentifier;
        DeviceName = SystemInfo.deviceName;
        OS = SystemInfo.operatingSystem;
    }


    //Setting Player Name
    private void SetPlayerDisplayName()
    {
        UpdateTitleNameRequest.DisplayName = GameDataManager.Instance.gameData.PlayerName;
    }

    
    private void CustomIdRequestParameterSettings()
    {
        // The custom id is a fixed literal, so every client with PC on shares one account, which
        // the first login creates because CreateAccount is true.
        customIDRequest.CustomId = "TestPlayer123";
        customIDRequest.CreateAccount = true;
        customIDRequest.TitleId = TitleID;
    }
    private void AndriodIdRequestParameterSettings()
    {
        AndriodDeviceRequest.AndroidDeviceId = DeviceId;
        AndriodDeviceRequest.AndroidDevice = DeviceName;
        AndriodDeviceRequest.OS = OS;
        AndriodDeviceRequest.CreateAccount = true;
        AndriodDeviceRequest.TitleId = TitleID;
    }
    private void iOSIdRequestParameterSettings()
    {
        iOSDeviceRequest.DeviceId = DeviceId;
        iOSDeviceRequest.DeviceModel = DeviceName;
        iOSDeviceRequest.CreateAccount = true;
        iOSDeviceRequest.TitleId = TitleID;
        iOSDeviceRequest.OS = OS;
    }

    /// <summary>
    /// Reads the name from GameDataManager at the moment of the call; success and failure are only
    /// logged.
    /// </summary>
    public void UpdatePlayerDisplayName()
    {

        SetPlayerDisplayName();

        PlayFabClientAPI.UpdateUserTitleDisplayName(UpdateTitleNameRequest, UpdatePlayerDisplayNameResultCallBack, UpdatePlayerNameErrorCallBack, null, null);
    }



    public void SendGameData()
    {
        try
        {
            string json = JsonConvert.SerializeObject(GameDataManager.Instance.gameData);
            // The local copy is written before the upload, so it is kept even if the upload fails.
            // Exceptions from serialization or PlayerPrefs are caught and logged, while upload
            // failures arrive through the error callback.
            PlayerPrefs.SetString(PlayFabStats.GameData.ToString(), json);
            SaveUserCustomDatatoServer(PlayFabStats.GameData.ToString(), json);
        }
        catch (Exception e)
        {
            Debug.Log(",.,.,..,.,.,., Exception././././//" + e.Message);
        }
    }

    public void SaveUserCustomDatatoServer(string key, string value)
    {

        // The request carries a single key/value entry; no other user data keys are part of it.
        UpdateUserDataRequest request = new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string> {
                {key, value}
            }
        };
        PlayFabClientAPI.UpdateUserData(request, (result) =>
        {
            SendUserDatatoServer();

        }, (error) =>
        {
            FailedPushingDatatoServer();
        }, null, null);

    }

    public void GetUserCustomData(string key)
    {
        // Keys is null, so the request names no keys, and the callback searches the returned
        // entries for key itself.
        var request = new GetUserDataRequest
        {
            PlayFabId = _playFabUserIdentifier,
            Keys = null,
        };
        PlayFabClientAPI.GetUserData(request, (result) =>
        {
            //Save info
            if (result.Data == null || result.Data.Count == 0)
            {
                // When there is no data at all, nothing is merged or uploaded; the case is only
                // logged.
                Debug.Log(result.Request);
                NullDataFetching();

            }
            else
            {
                foreach (var item in result.Data)
                {
                    // If data exists but not under key, the loop ends without calling
                    // UpdateDataLocally, so no merge and no upload happen.
                    if (item.Key == key)
                    {
                        string json = item.Value.Value;
                        UpdateDataLocally(json, key);
                        break;
                    }
                }
            }
        }, (error) =>
        {
            ErrorDataFetching();
        }, null, null);
    }

    /// <summary>
    /// Merges the server data into GameDataManager field by field, then saves the result and
    /// uploads it again.
    /// </summary>
    private void UpdateDataLocally(string json, string key)
    {
        Debug.Log("Updating Data From Server");
        switch (key)
        {
            case "GameData":
                try
                {
                    // If the JSON fails to parse, the exception is swallowed and the method still
                    // goes on to SendGameData, which uploads the unmerged local values over the
                    // server copy.
                    GameData fromServer = JsonConvert.DeserializeObject<GameData>(json);
                    // Only Coins and HighScore are merged, each keeping the larger value; the
                    // name, isNameSet and platform stay local. Example: local coins 40 and high
                    // score 12 against server values 25 and 30 give 40 and 30.
                    if (fromServer.Coins > GameDataManager.Instance.gameData.Coins)
                    {
                        GameDataManager.Instance.gameData.Coins = fromServer.Coins;
                    }
                    if (fromServer.HighScore > GameDataManager.Instance.gameData.HighScore)
                    {
                        GameDataManager.Instance.gameData.HighScore = fromServer.HighScore;
                    }
                }
                catch (Exception e)
                {

                }
                break;

        }
        
        // Runs for any key, including keys the switch has no case for, writing the current data to
        // PlayerPrefs and to the server.
        SendGameData();
        Instance.UpdatePlayerStat(PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);
        EventManager.Instance.OnGameDataUpdatedSuccessfuly.Invoke();
    }
    #endregion
    #region PlayFabFunctions

    //Player Stats

    public void UpdatePlayerStat(string nameOfStat, int value)
    {
        // Without a login the call is dropped, not queued, so a score set earlier is sent only by
        // a later call.
        if (IsLogin)
        {
            // Sends one statistic per request; failures are only logged.
            var Stats = new StatisticUpdate { Value = value, StatisticName = nameOfStat };
            List<StatisticUpdate> StatsList = new List<StatisticUpdate>
        {
            Stats
        };
            var Request = new UpdatePlayerStatisticsRequest { Statistics = StatsList };
            PlayFabClientAPI.UpdatePlayerStatistics(Request, (result) =>
            {
                OnUpdateStatSuccessEvent();
            }, (error) =>
            {
                Debug.Log("Sending Stat Failed" + error.GenerateErrorReport() + "");
            }, null, null);
        }
    }
    //Leaderboard
    public void GetLeaderboard(string stat)
    {
        if (IsLogin)
        {
            _isLeaderboardReady = false;
            List<PlayerData> playersdata = new List<PlayerData>();

            // Fetches the top 100 rows from rank 0 and asks for the display name and origination
            // in each profile; LeaderboardManager reads the origination to pick the icon.
            var request = new GetLeaderboardRequest
            {
                MaxResultsCount = 100,
                StatisticName = stat,
                StartPosition = 0,
                ProfileConstraints = new PlayerProfileViewConstraints { ShowOrigination = true, ShowDisplayName = true }
            };
            PlayFabClientAPI.GetLeaderboard(request, (result) =>
            {
                // A null leaderboard sends no event, so any rows already shown stay on screen.
                if (result.Leaderboard == null)
                {
                    Debug.Log("Leader Board is Empty");
                }
                else
                {
                    foreach (var item in result.Leaderboard)
                    {
                        var PlayerData = new PlayerData();
                        PlayerData.DisplayName = item.DisplayName;
                        PlayerData.Position = item.Position;
                        PlayerData.Score = item.StatValue;
                        PlayerData.PlayFabId = item.PlayFabId;


                        // A profile without an origination gets the enum's first value, which
                        // shows no platform icon.
                        PlayerData.origination = item.Profile.Origination.GetValueOrDefault();
                        Debug.Log("data.origination" + PlayerData.origination);

                        playersdata.Add(PlayerData);
                    }
                    // The event runs its listeners before returning, so LeaderboardManager
                    // rebuilds its rows before _isLeaderboardReady becomes true.
                    EventManager.Instance.OnLeaderboardReadyToShow.Invoke(playersdata);
                    _isLeaderboardReady = true;
                }


            }, (error) =>
            {
                Debug.Log("LeaderBoard Failed");
            }, null, null);
        }
    }


    #endregion

    #region Call Backs
    void CustomIdLoginResultCallBack(LoginResult result)
    {
        if (result.NewlyCreated)
        {
            Debug.Log("User Created First Time");
            _playFabUserIdentifier = result.PlayFabId;

            // On this path an unset name is only logged; the name panel is not shown, unlike the
            // Android and iOS paths.
            if (!GameDataManager.Instance.gameData.isNameSet)
            {
                Debug.Log("user created for first time... Poping up name pannel");
            }
            else
            {
                UpdatePlayerDisplayName();
            }

            UpdatePlayerStat(PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);

            SendGameData();

            // The UpdatePlayerStat call below runs after IsLogin is set, so it passes that check.
            IsLogin = true;

            UpdatePlayerStat(PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);
        }
        else
        {
            Debug.Log("User was Already Created");
            // This is the same asynchronous merge as on Android: the local high score is sent now,
            // and the merged one is sent when UpdateDataLocally runs.
            GetUserCustomData(PlayFabStats.GameData.ToString());
            IsLogin = true;
            UpdatePlayerStat(PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);
        }

        if (IsLogin)
        {
            GetLeaderboard(PlayFabStats.HighScore.ToString());
        }
       
    }

    /// <summary>
    /// A login failure only logs and clears IsLogin; no retry is made here.
    /// </summary>
    void CustomIdLoginErrorCallBack(PlayFabError E)
    {
        Debug.Log("Custom Login Error" + E.Error.ToString());
        IsLogin = false;
    }

 

    void UpdatePlayerNameErrorCallBack(PlayFabError E)
    {
        Debug.Log("Update Player Name Error" + E.Error.ToString());
    }

    
    void UpdatePlayerDisplayNameResultCallBack(UpdateUserTitleDisplayNameResult result)
    {
        Debug.Log("DisPlay Name Updated Sucessfully" + result.ToString());
    }

    /// <summary>
    /// These handlers only log; callers get no success or failure signal from them.
    /// </summary>
    void SendUserDatatoServer()
    {
        Debug.Log("Data Send to PlayFab Server Sucessfully");
    }
    void FailedPushingDatatoServer()
    {
        Debug.Log("Failed to Send Data to PlayFab Server");
    }
    void NullDataFetching()
    {
        Debug.Log("Null/NO Data Fetching from Server...");
    }
    void ErrorDataFetching()
    {
        Debug.Log("Failed to Fetch Data From Server");
    }
    void OnUpdateStatSuccessEvent()
    {
        Debug.Log("Stats Updated Succesfully");
    }
    #endregion

}
