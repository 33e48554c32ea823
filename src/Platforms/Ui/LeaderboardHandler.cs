/*
 * Opens the leaderboard: under a mobile platform handler it uses the handler's own leaderboard,
 * and otherwise it shows the high-score panel and hides the clan banner panel.
 */
using Platforms;
using Platforms.Handler;
using UnityEngine;
using UnityEngine.UI;


namespace Platforms.Ui
{
    public class LeaderboardHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObject _highScorePanel;

        [SerializeField]
        private GameObject _clanBannerPanel;

        public void OpenLeaderboard()
        {
            if (MainManager.PlatformHandler is MobileHandler mobileHandler)
            {
                mobileHandler.ShowLeaderboard();
                return;
            }
            _highScorePanel.SetActive(true);
            _clanBannerPanel.SetActive(false);
        }
    }
}
