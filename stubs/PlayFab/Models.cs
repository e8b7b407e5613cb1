// Stand-in for the PlayFab client's request and result models (PlayFab.ClientModels), with the
// fields the scripts read and write.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Only three providers exist here, while the PlayFab SDK's enum lists many more.
    /// </summary>
    public enum LoginIdentityProvider
    {
        CustomId,
        AndroidDevice,
        IOSDevice,
    }

    public class LoginWithCustomIDRequest
    {
        public string CustomId, TitleId;
        public bool? CreateAccount;
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId, AndroidDevice, OS, TitleId;
        public bool? CreateAccount;
    }

    public class LoginWithIOSDeviceIDRequest
    {
        public string DeviceId, DeviceModel, OS, TitleId;
        public bool? CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
        public object Request;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowOrigination, ShowDisplayName;
    }

    public class GetLeaderboardRequest
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class PlayerProfileModel
    {
        public LoginIdentityProvider? Origination;
    }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName, PlayFabId;
        public int Position, StatValue;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }
}
