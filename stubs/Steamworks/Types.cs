// Stand-in for Steamworks.NET's handles, result structs and enums that the game's Steam handler
// names (field names and types as in Steamworks.NET).
using System;

namespace Steamworks
{
    public static class Constants
    {
        public const int STEAM_INPUT_MAX_COUNT = 16;
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, System.Text.StringBuilder pchDebugText);

    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public bool Equals(AppId_t other) => m_AppId == other.m_AppId;

        public override bool Equals(object obj) => obj is AppId_t other && Equals(other);

        public override int GetHashCode() => m_AppId.GetHashCode();

        public override string ToString() => m_AppId.ToString();
    }

    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;

        public override bool Equals(object obj) => obj is CSteamID other && Equals(other);

        public override int GetHashCode() => m_SteamID.GetHashCode();

        public override string ToString() => m_SteamID.ToString();
    }

    public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public bool Equals(SteamAPICall_t other) => m_SteamAPICall == other.m_SteamAPICall;

        public override bool Equals(object obj) => obj is SteamAPICall_t other && Equals(other);

        public override int GetHashCode() => m_SteamAPICall.GetHashCode();

        public override string ToString() => m_SteamAPICall.ToString();
    }

    public struct SteamLeaderboard_t : IEquatable<SteamLeaderboard_t>
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value)
        {
            m_SteamLeaderboard = value;
        }

        public bool Equals(SteamLeaderboard_t other) => m_SteamLeaderboard == other.m_SteamLeaderboard;

        public override bool Equals(object obj) => obj is SteamLeaderboard_t other && Equals(other);

        public override int GetHashCode() => m_SteamLeaderboard.GetHashCode();

        public override string ToString() => m_SteamLeaderboard.ToString();
    }

    public struct SteamLeaderboardEntries_t : IEquatable<SteamLeaderboardEntries_t>
    {
        public ulong m_SteamLeaderboardEntries;

        public SteamLeaderboardEntries_t(ulong value)
        {
            m_SteamLeaderboardEntries = value;
        }

        public bool Equals(SteamLeaderboardEntries_t other) => m_SteamLeaderboardEntries == other.m_SteamLeaderboardEntries;

        public override bool Equals(object obj) => obj is SteamLeaderboardEntries_t other && Equals(other);

        public override int GetHashCode() => m_SteamLeaderboardEntries.GetHashCode();

        public override string ToString() => m_SteamLeaderboardEntries.ToString();
    }

    public struct InputHandle_t : IEquatable<InputHandle_t>
    {
        public ulong m_InputHandle;

        public InputHandle_t(ulong value)
        {
            m_InputHandle = value;
        }

        public bool Equals(InputHandle_t other) => m_InputHandle == other.m_InputHandle;

        public override bool Equals(object obj) => obj is InputHandle_t other && Equals(other);

        public override int GetHashCode() => m_InputHandle.GetHashCode();

        public override string ToString() => m_InputHandle.ToString();
    }

    /// <summary>
    /// This struct lacks the detail count and UGC handle of Steamworks.NET's entry, so the details
    /// come only through GetDownloadedLeaderboardEntry's array.
    /// </summary>
    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public int m_nScore;
        public byte m_bScoreChanged;
        public int m_nGlobalRankNew;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    /// <summary>
    /// Empty here; in Steamworks.NET this callback carries m_bActive, which tells whether the
    /// overlay opened or closed.
    /// </summary>
    public struct GameOverlayActivated_t
    {
    }

    public struct GamepadTextInputDismissed_t
    {
        public bool m_bSubmitted;
        public uint m_unSubmittedText;
    }

    /// <summary>
    /// Only KeepBest exists here; Steamworks.NET also has None and ForceUpdate.
    /// </summary>
    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest = 1
    }

    /// <summary>
    /// Steamworks.NET also has a request for a given list of users, which is absent here.
    /// </summary>
    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestGlobalAroundUser = 1,
        k_ELeaderboardDataRequestFriends = 2
    }

    public enum EGamepadTextInputMode
    {
        k_EGamepadTextInputModeNormal = 0
    }

    public enum EGamepadTextInputLineMode
    {
        k_EGamepadTextInputLineModeSingleLine = 0,
        k_EGamepadTextInputLineModeMultipleLines = 1
    }

    public enum ESteamInputType
    {
        k_ESteamInputType_Unknown = 0,
        k_ESteamInputType_SteamController = 1,
        k_ESteamInputType_XBox360Controller = 2,
        k_ESteamInputType_XBoxOneController = 3,
        k_ESteamInputType_SwitchJoyConPair = 8,
        k_ESteamInputType_SwitchProController = 10
    }
}
