// Stand-in for Steamworks.NET's SteamUserStats: leaderboards kept in memory, found or created by
// name; scores upload keeping each user's best (higher is better, an earlier equal score ranks
// first) and download globally by rank, around the user, or for friends (the stand-in user has
// none, so that is the user's own entry). Every call answers through a CallResult.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private sealed class Entry
        {
            public CSteamID User;
            public int Score;
            public int[] Details;
            public long Order;
        }

        private sealed class Board
        {
            public ulong Id;
            public string Name;
            public readonly List<Entry> Entries = new List<Entry>();

            // The entries best first.
            public List<Entry> Ranked()
            {
                List<Entry> ranked = new List<Entry>(Entries);
                ranked.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.Order.CompareTo(b.Order));
                return ranked;
            }

            // The user's 1-based rank, or 0 without an entry.
            public int RankOf(CSteamID user)
            {
                List<Entry> ranked = Ranked();
                for (int i = 0; i < ranked.Count; i++)
                {
                    if (ranked[i].User.Equals(user))
                    {
                        return i + 1;
                    }
                }
                return 0;
            }
        }

        private sealed class Download
        {
            public LeaderboardEntry_t[] Entries;
            public int[][] Details;
        }

        private static readonly Dictionary<string, Board> s_boardsByName = new Dictionary<string, Board>(StringComparer.Ordinal);
        private static readonly Dictionary<ulong, Board> s_boardsById = new Dictionary<ulong, Board>();
        private static readonly Dictionary<ulong, Download> s_downloads = new Dictionary<ulong, Download>();

        // Ids keep counting across resets, so a stale handle never names a new board or download.
        private static ulong s_nextBoard = 1;
        private static ulong s_nextDownload = 1;
        private static long s_nextOrder = 1;

        private static readonly Dictionary<string, int> s_stats = new Dictionary<string, int>();
        private static readonly HashSet<string> s_achievements = new HashSet<string>();

        /// <summary>
        /// Returns true and queues nothing; in Steamworks the stats go to the server and a
        /// UserStatsStored_t callback reports the outcome.
        /// </summary>
        public static bool StoreStats()
        {
            return true;
        }

        /// <summary>
        /// Any name is taken; Steamworks returns false for a stat not defined for the app or before
        /// the current stats have been received.
        /// </summary>
        public static bool SetStat(string pchName, int nData)
        {
            s_stats[pchName] = nData;
            return true;
        }

        /// <summary>
        /// Any name is taken and no unlock callback follows; Steamworks returns false for an
        /// achievement not defined for the app.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            s_achievements.Add(pchName);
            return true;
        }


        /// <summary>
        /// A board that does not exist is created here; in Steamworks FindLeaderboard reports an
        /// unknown name as not found, and only FindOrCreateLeaderboard makes one.
        /// </summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            LeaderboardFindResult_t result = new LeaderboardFindResult_t();
            if (!string.IsNullOrEmpty(pchLeaderboardName))
            {
                Board board;
                if (!s_boardsByName.TryGetValue(pchLeaderboardName, out board))
                {
                    board = new Board { Id = s_nextBoard++, Name = pchLeaderboardName };
                    s_boardsByName.Add(board.Name, board);
                    s_boardsById.Add(board.Id, board);
                }
                result.m_hSteamLeaderboard = new SteamLeaderboard_t(board.Id);
                result.m_bLeaderboardFound = 1;
            }
            return Dispatcher.Complete(result);
        }

        /// <summary>
        /// The upload method is ignored and a board has no sort order, so the higher score always
        /// wins; Steamworks judges the best by the board's ascending or descending sort and
        /// replaces the score under ForceUpdate.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t();
            result.m_nScore = nScore;
            Board board;
            if (s_boardsById.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out board))
            {
                CSteamID user = SteamFriends.s_localUser;
                result.m_bSuccess = 1;
                Entry entry = board.Entries.Find(e => e.User.Equals(user));
                if (entry == null || nScore > entry.Score)
                {
                    if (entry == null)
                    {
                        entry = new Entry { User = user };
                        board.Entries.Add(entry);
                    }
                    entry.Score = nScore;
                    entry.Details = CopyDetails(pScoreDetails, cScoreDetailsCount);
                    entry.Order = s_nextOrder++;
                    result.m_bScoreChanged = 1;
                }
                result.m_nGlobalRankNew = board.RankOf(user);
            }
            return Dispatcher.Complete(result);
        }

        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            LeaderboardScoresDownloaded_t result = new LeaderboardScoresDownloaded_t();
            List<int> ranks = new List<int>();
            List<Entry> ranked = new List<Entry>();
            Board board;
            if (s_boardsById.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out board))
            {
                ranked = board.Ranked();
                int first;
                int last;
                switch (eLeaderboardDataRequest)
                {
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                        first = nRangeStart;
                        last = nRangeEnd;
                        break;
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                        // Without an entry of the user there is nothing around it.
                        int userRank = board.RankOf(SteamFriends.s_localUser);
                        first = userRank == 0 ? 1 : userRank + nRangeStart;
                        last = userRank == 0 ? 0 : userRank + nRangeEnd;
                        break;
                    default:
                        // Friends: the user and its friends, whatever the range; no friends here.
                        first = board.RankOf(SteamFriends.s_localUser);
                        last = first;
                        break;
                }
                for (int rank = Math.Max(1, first); rank <= Math.Min(last, ranked.Count); rank++)
                {
                    ranks.Add(rank);
                }
            }

            Download download = new Download
            {
                Entries = new LeaderboardEntry_t[ranks.Count],
                Details = new int[ranks.Count][]
            };
            for (int i = 0; i < ranks.Count; i++)
            {
                Entry entry = ranked[ranks[i] - 1];
                download.Entries[i] = new LeaderboardEntry_t
                {
                    m_steamIDUser = entry.User,
                    m_nGlobalRank = ranks[i],
                    m_nScore = entry.Score
                };
                download.Details[i] = entry.Details;
            }
            ulong downloadId = s_nextDownload++;
            s_downloads.Add(downloadId, download);
            result.m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(downloadId);
            result.m_cEntryCount = ranks.Count;
            return Dispatcher.Complete(result);
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = new LeaderboardEntry_t();
            Download download;
            if (!s_downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out download) ||
                index < 0 || index >= download.Entries.Length)
            {
                return false;
            }
            pLeaderboardEntry = download.Entries[index];
            if (pDetails != null)
            {
                int count = Math.Min(Math.Min(cDetailsMax, pDetails.Length), download.Details[index].Length);
                Array.Copy(download.Details[index], pDetails, Math.Max(0, count));
            }
            return true;
        }

        private static int[] CopyDetails(int[] details, int count)
        {
            if (details == null || count <= 0)
            {
                return new int[0];
            }
            int[] copy = new int[Math.Min(count, details.Length)];
            Array.Copy(details, copy, copy.Length);
            return copy;
        }

        internal static void Reset()
        {
            s_boardsByName.Clear();
            s_boardsById.Clear();
            s_downloads.Clear();
            s_stats.Clear();
            s_achievements.Clear();
        }
    }
}
