using UnityEngine;

namespace Platforms.Handler
{
    /// <summary>
    /// Phones and tablets, whose leaderboards are shown by the system's own game service.
    /// </summary>
    public class MobileHandler : PlatformHandler
    {
        /// <summary>
        /// The system's leaderboard screen is not part of this build, so the request is logged.
        /// </summary>
        public void ShowLeaderboard()
        {
            Debug.Log("The leaderboard is shown by the system's game service.");
        }
    }
}
