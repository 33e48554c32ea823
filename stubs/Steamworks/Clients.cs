// Stand-in for Steamworks.NET's SteamFriends, SteamUser, SteamApps, SteamUtils and SteamInput: the
// local user under the machine user's name, no DLC unless a test installs it, a desktop (no Steam Deck,
// no Big Picture, so no gamepad text input) and no Steam Input controllers.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamFriends
    {
        // The local user's Steam id in the stand-in.
        internal static readonly CSteamID s_localUser = new CSteamID(76561197960265729UL);

        public static string GetPersonaName()
        {
            return Environment.UserName;
        }

        // Steam answers "[unknown]" for a user it has no name for.
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend.Equals(s_localUser))
            {
                return GetPersonaName();
            }
            return "[unknown]";
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return SteamFriends.s_localUser;
        }
    }

    public static class SteamApps
    {
        private static readonly HashSet<uint> s_installedDlc = new HashSet<uint>();

        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return s_installedDlc.Contains(appID.m_AppId);
        }

        // Only tests switch DLC on, through StandIn.Steam.SetDlcInstalled.
        internal static void SetDlcInstalled(uint appId, bool installed)
        {
            if (installed)
            {
                s_installedDlc.Add(appId);
            }
            else
            {
                s_installedDlc.Remove(appId);
            }
        }

        internal static void Reset()
        {
            s_installedDlc.Clear();
        }
    }

    public static class SteamUtils
    {
        // Steam's time, as seconds since 1970 (UTC).
        public static uint GetServerRealTime()
        {
            return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static bool IsSteamRunningOnSteamDeck()
        {
            return false;
        }

        public static bool IsSteamInBigPictureMode()
        {
            return false;
        }

        // The gamepad keyboard opens only in Big Picture or on a Steam Deck, so never here.
        public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText)
        {
            return false;
        }

        public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
        {
            pchText = string.Empty;
            return false;
        }
    }

    public static class SteamInput
    {
        public static void Shutdown()
        {
        }

        public static void RunFrame()
        {
        }

        // No Steam Input controller is connected.
        public static int GetConnectedControllers(InputHandle_t[] handlesOut)
        {
            return 0;
        }

        public static ESteamInputType GetInputTypeForHandle(InputHandle_t inputHandle)
        {
            return ESteamInputType.k_ESteamInputType_Unknown;
        }
    }
}
