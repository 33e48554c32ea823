// Stand-in for Steamworks.NET's entry points (SteamAPI, Packsize, DllCheck, SteamClient): a plain
// in-memory Steam client that always starts and delivers call results on RunCallbacks.
using System;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static bool s_running;

        public static bool Init()
        {
            s_running = true;
            return true;
        }

        public static void Shutdown()
        {
            s_running = false;
        }

        // Delivers the call results and callbacks that are pending.
        public static void RunCallbacks()
        {
            if (!s_running)
            {
                return;
            }
            Dispatcher.Run();
        }

        // Forgets the leaderboards, pending results, listeners, the warning hook and the DLC
        // switches, for a fresh start in this process.
        internal static void Reset()
        {
            s_running = false;
            Dispatcher.Reset();
            SteamUserStats.Reset();
            SteamApps.Reset();
            SteamClient.Reset();
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class SteamClient
    {
        private static SteamAPIWarningMessageHook_t s_warningHook;

        // Kept; the stand-in has no warnings of its own to pass to it.
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            s_warningHook = pFunction;
        }

        internal static void Reset()
        {
            s_warningHook = null;
        }
    }
}
