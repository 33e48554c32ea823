// Not part of Steamworks.NET: test-only switches of the Steam stand-in. Only tests call these;
// the game and the start program never do.
using System;

namespace StandIn
{
    public static class Steam
    {
        // Makes SteamApps.BIsDlcInstalled answer `installed` for that DLC app id.
        public static void SetDlcInstalled(uint appId, bool installed)
        {
            Steamworks.SteamApps.SetDlcInstalled(appId, installed);
        }
    }
}
