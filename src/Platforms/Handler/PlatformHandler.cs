using TMPro;
using UnityEngine;

namespace Platforms.Handler
{
    /// <summary>
    /// What the game asks of the platform it runs on: its online service (leaderboards, stats,
    /// achievements, DLC), its on-screen keyboard. This base stands for a platform without such a
    /// service: scores stay local and nothing is owned.
    /// </summary>
    public class PlatformHandler : MonoBehaviour
    {
        protected bool _initialized;
        protected AchievementHandler _achievementHandler;

        public bool Initialized => _initialized;

        public virtual void Init()
        {
            _initialized = true;
        }

        public virtual void Release()
        {
            _initialized = false;
        }

        public virtual void Update()
        {
        }

        public virtual bool RunsOnSteamdeck()
        {
            return false;
        }

        public virtual bool HasSupporterPackDLC()
        {
            return false;
        }

        /// <summary>
        /// Without an online board, the best score is kept as the local highscore.
        /// </summary>
        public virtual void UpdateOnlineScore(int score, int leaderboardID, bool live = false)
        {
            if (score > SaveDataManager.Instance.LoadHighscoreLocal(leaderboardID))
            {
                SaveDataManager.Instance.SaveHighscoreLocal(leaderboardID, score);
            }
        }

        public virtual void GetLeaderBoardData(int leaderboardID, string type = "global", int entries = 14)
        {
        }

        /// <summary>
        /// Called each time the clan's progress has been saved locally.
        /// </summary>
        public virtual void OnProgressSaved()
        {
        }

        public virtual bool IsDownloading()
        {
            return false;
        }

        public virtual string GetUserName()
        {
            return null;
        }

        public virtual bool IsGamepadTextInputOpen()
        {
            return false;
        }

        public virtual bool ShowGamepadTextInput(TMP_InputField inputfield, string description, bool clearTextInField = true)
        {
            return false;
        }

        public void UpdateOnlineStats(string stat, int amount = 1)
        {
            if (_achievementHandler != null)
            {
                _achievementHandler.UpdateStat(stat, amount);
            }
        }

        public void UnlockAchievement(Achievement achievement)
        {
            if (_achievementHandler != null)
            {
                _achievementHandler.UnlockAchievement(achievement);
            }
        }
    }
}
