// Stand-in for the PlayFab client API (PlayFab) and the game service's server behind it: accounts
// per login identity, user data, statistics and leaderboards, kept in playfab.json in the data
// folder. Callbacks run on a later frame, in the order of the calls; a call made before a login
// has been answered gets an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Only three codes exist here, where the SDK's enum has many more, so codes the service would
    /// give for other failures never occur.
    /// </summary>
    public enum PlayFabErrorCode
    {
        NotAuthenticated,
        AccountNotFound,
        InvalidParams,
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        /// <summary>
        /// Every call here ignores customData and extraHeaders, whereas the SDK hands customData
        /// back on the result it passes to the callback.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabServer.Call(s => s.Login(LoginIdentityProvider.CustomId, request.CustomId, request.CreateAccount == true), resultCallback, errorCallback, false);

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabServer.Call(s => s.Login(LoginIdentityProvider.AndroidDevice, request.AndroidDeviceId, request.CreateAccount == true), resultCallback, errorCallback, false);

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabServer.Call(s => s.Login(LoginIdentityProvider.IOSDevice, request.DeviceId, request.CreateAccount == true), resultCallback, errorCallback, false);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabServer.Call(s =>
            {
                // Only an empty name is refused here, while the service also checks the name's
                // length and that no other player in the title uses it.
                if (string.IsNullOrEmpty(request.DisplayName))
                {
                    throw new PlayFabException(PlayFabErrorCode.InvalidParams, "DisplayName is empty");
                }
                s.Player.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName };
            }, resultCallback, errorCallback);

        /// <summary>
        /// Merges the given keys into the player's data.
        /// </summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabServer.Call(s =>
            {
                var player = s.Player;
                foreach (var item in request.Data)
                {
                    player.Data[item.Key] = item.Value;
                }
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);

        /// <summary>
        /// Null Keys returns every key; a null PlayFabId reads the logged-in player.
        /// </summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabServer.Call(s =>
            {
                var player = request.PlayFabId == null ? s.Player : s.Find(request.PlayFabId);
                return new GetUserDataResult
                {
                    Data = player.Data.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value }),
                    Request = request,
                };
            }, resultCallback, errorCallback);

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabServer.Call(s =>
            {
                var player = s.Player;
                foreach (var stat in request.Statistics)
                {
                    // The new value simply replaces the old one here, whereas the service combines
                    // them by the statistic's aggregation method and refuses client posts unless
                    // the title allows them.
                    player.Statistics[stat.StatisticName] = stat.Value;
                }
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);

        /// <summary>
        /// Ranks every account holding the statistic, highest first, with positions from 0.
        /// </summary>
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabServer.Call(s =>
            {
                var ranked = s.accounts.Where(a => a.Statistics.ContainsKey(request.StatisticName)).OrderByDescending(a => a.Statistics[request.StatisticName]);
                return new GetLeaderboardResult
                {
                    Leaderboard = ranked.Select((a, i) => new PlayerLeaderboardEntry
                    {
                        DisplayName = a.DisplayName,
                        PlayFabId = a.PlayFabId,
                        Position = i,
                        StatValue = a.Statistics[request.StatisticName],
                        Profile = new PlayerProfileModel { Origination = a.Provider },
                    }).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList(),
                };
            }, resultCallback, errorCallback);
    }

    class PlayFabException : Exception
    {
        public readonly PlayFabError Error;

        public PlayFabException(PlayFabErrorCode code, string message)
        {
            Error = new PlayFabError { Error = code, ErrorMessage = message };
        }
    }

    class Account
    {
        public string PlayFabId, Identity, DisplayName;
        /// <summary>
        /// None for an account made other than by a login, so its profile has no origination.
        /// </summary>
        public LoginIdentityProvider? Provider;
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    /// <summary>
    /// The hidden engine component that answers the calls on later frames and holds the login;
    /// a scene unload drops both with it.
    /// </summary>
    class PlayFabServer : MonoBehaviour
    {
        static PlayFabServer instance;
        readonly Queue<Action> pending = new Queue<Action>();
        string loggedIn;
        internal List<Account> accounts;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playfab.json");

        internal static void Call<T>(Func<PlayFabServer, T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin = true)
        {
            if (instance == null)
            {
                instance = new GameObject("[PlayFab]").AddComponent<PlayFabServer>();
            }
            if (needsLogin && instance.loggedIn == null)
            {
                work = s => throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            }
            instance.pending.Enqueue(() => instance.Answer(work, resultCallback, errorCallback));
        }

        void Answer<T>(Func<PlayFabServer, T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            accounts = File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(FilePath)) : new List<Account>();
            T result;
            try
            {
                result = work(this);
            }
            catch (PlayFabException e)
            {
                errorCallback?.Invoke(e.Error);
                return;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(accounts, Formatting.Indented));
            resultCallback?.Invoke(result);
        }

        /// <summary>
        /// Logs in to the identity's account, making it when asked and missing.
        /// </summary>
        internal LoginResult Login(LoginIdentityProvider provider, string identity, bool createAccount)
        {
            var account = accounts.FirstOrDefault(a => a.Provider == provider && a.Identity == identity);
            bool created = account == null;
            if (created)
            {
                if (!createAccount)
                {
                    throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                }
                account = new Account { PlayFabId = Guid.NewGuid().ToString("N")[..16].ToUpperInvariant(), Identity = identity, Provider = provider };
                accounts.Add(account);
            }
            loggedIn = account.PlayFabId;
            return new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created };
        }

        internal Account Player => Find(loggedIn);

        internal Account Find(string playFabId) => accounts.FirstOrDefault(a => a.PlayFabId == playFabId)
            ?? throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");

        void Update()
        {
            for (int n = pending.Count; n > 0; n--)
            {
                pending.Dequeue()();
            }
        }
    }
}
