using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AOT;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Platforms.Handler
{
    public class SteamHandler : PcHandler
    {
        #region Leaderboards

        public static List<int> leaderboardEntryThresholds = new List<int>
        {
            10,
            10,
            10,
            10,
            10,
            10,
            50000
        };

        private static int _leaderboardInitID = 0;

        private static List<string> s_leaderboardNames = new List<string>
        {
            "Easy 4",
            "Normal 4",
            "Hard 4",
            "Eternal Easy 4",
            "Eternal Normal 4",
            "Eternal Hard 4",
            "Challenge 4"
        };

        private const ELeaderboardUploadScoreMethod s_leaderboardMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;

        private static List<SteamLeaderboard_t> s_currentLeaderboards;

        private static List<bool> s_initialized = new List<bool>
        {
            false,
            false,
            false,
            false,
            false,
            false,
            false
        };

        private static CallResult<LeaderboardFindResult_t> m_findResult0 = new CallResult<LeaderboardFindResult_t>(null);

        private static CallResult<LeaderboardFindResult_t> m_findResult1 = new CallResult<LeaderboardFindResult_t>(null);

        private static CallResult<LeaderboardFindResult_t> m_findResult2 = new CallResult<LeaderboardFindResult_t>(null);

        private static CallResult<LeaderboardFindResult_t> m_findResult3 = new CallResult<LeaderboardFindResult_t>(null);

        private static CallResult<LeaderboardFindResult_t> m_findResult4 = new CallResult<LeaderboardFindResult_t>(null);

        private static CallResult<LeaderboardFindResult_t> m_findResult5 = new CallResult<LeaderboardFindResult_t>(null);
        
        private static CallResult<LeaderboardFindResult_t> m_findResult6 = new CallResult<LeaderboardFindResult_t>(null);

        private static CallResult<LeaderboardScoreUploaded_t> m_uploadResult = new CallResult<LeaderboardScoreUploaded_t>(null);

        private static CallResult<LeaderboardScoresDownloaded_t> m_downloadResult = new CallResult<LeaderboardScoresDownloaded_t>(null);

        private static int NUM_LEADERBOARDS = 7;

        #endregion

        private bool _storeSteamStats = false;

        private Callback<GameOverlayActivated_t> _GameOverlayActivated;

        private bool _keyboardOpened;

        private Callback<GamepadTextInputDismissed_t> _gamepadTextInputDismissed;

        private TMP_InputField _textField;

        private SteamAPIWarningMessageHook_t _steamAPIWarningMessageHook;

        private static bool _isDownloading = false;

        // The download in progress is one of the threshold initialization's, not a display's.
        private static bool _isInitDownload = false;

        //For getting initial leaderboard data, 0 - Easy, 1 - Normal, 2 - Hard, 3 - E.Easy, 4 - E.Normal, 5 - E.Hard

        private static List<LeaderboardData> leaderboardDataset;

        private static bool _everInitialized;

        private bool _hasSupporterPackDLC;

        private bool _checkedForDLC;

        #region Initialization

        public override void Init()
        {
            base.Init();

            if (_everInitialized)
            {
                throw new Exception("Tried to Initialize the SteamAPI twice in one session!");
            }

            if (!Packsize.Test())
            {
                Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
            }

            if (!DllCheck.Test())
            {
                Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
            }

            try
            {
                _initialized = SteamAPI.Init();
            }
            catch
            {
                _initialized = false;
            }

            if (_initialized)
            {
                _everInitialized = true;
                
                _GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnOverlayActivated);
                _gamepadTextInputDismissed = Callback<GamepadTextInputDismissed_t>.Create(OnGamepadTextInputDismissed);

                _steamAPIWarningMessageHook = SteamAPIDebugTextHook;
                SteamClient.SetWarningMessageHook(_steamAPIWarningMessageHook);
            }
            else
            {
                Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);

                return;
            }

            InitLeaderboards();
        }

        public override void Release()
        {
            StoreSteamStatsIfNeeded();

            _GameOverlayActivated?.Dispose();
            _gamepadTextInputDismissed?.Dispose();
            if (_initialized)
            {
                SteamInput.Shutdown();
                SteamAPI.Shutdown();
            }
        }

        public override void Update()
        {
            // Run Steam client callbacks
            if (!_initialized)
            {
                return;
            }

            SteamAPI.RunCallbacks();
        }

        private void StoreSteamStatsIfNeeded()
        {
            if (_initialized && _storeSteamStats)
            {
                SteamUserStats.StoreStats();
                _storeSteamStats = false;
            }
        }


        [MonoPInvokeCallback(typeof(SteamAPIWarningMessageHook_t))]
        protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
        {
            Debug.LogWarning(pchDebugText);
        }

#if UNITY_EDITOR
        [UnityEditor.InitializeOnEnterPlayMode]
#endif
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void InitOnPlayMode()
        {
            _everInitialized = false;
        }

        //When the overlay performs actions, this is how we handle them
        private void OnOverlayActivated(GameOverlayActivated_t param)
        {
            if (!_initialized)
            {
                return;
            }
        }

        private void OnGamepadTextInputDismissed(GamepadTextInputDismissed_t param)
        {
            if (param.m_bSubmitted)
            {
                //User closed virtual keyboard with the green "input" button/key.
                uint length = param.m_unSubmittedText;
                SteamUtils.GetEnteredGamepadTextInput(out string text, length);

                _textField.text = text;
                _textField.onEndEdit?.Invoke(text);
            }

            _keyboardOpened = false;
        }

        #endregion

        private IEnumerator Start()
        {
            while (!_initialized)
            {
                yield return null;
            }

            var time = SteamUtils.GetServerRealTime();
            System.DateTimeOffset offset = System.DateTimeOffset.FromUnixTimeSeconds(time);
            System.DateTime dateTime = offset.DateTime;
            Debug.Log("SteamHandler DateTime: " + dateTime.ToString());

            _achievementHandler = gameObject.AddComponent<SteamStatsAndAchievements>();
            _achievementHandler.enabled = true;

            if (SaveDataManager.Instance.playerSettings.leaderboards == "on")
            {
                InitLeaderboardCallbacks();

                StartCoroutine(InitializeLeaderboardThresholds());
            }
            else
            {
                Debug.Log("Leaderboards disabled by player.");
            }
        }

        private void InitLeaderboards()
        {
            s_currentLeaderboards = new List<SteamLeaderboard_t>();

            s_currentLeaderboards.Add(new SteamLeaderboard_t());
            s_currentLeaderboards.Add(new SteamLeaderboard_t());
            s_currentLeaderboards.Add(new SteamLeaderboard_t());
            s_currentLeaderboards.Add(new SteamLeaderboard_t());
            s_currentLeaderboards.Add(new SteamLeaderboard_t());
            s_currentLeaderboards.Add(new SteamLeaderboard_t());
            s_currentLeaderboards.Add(new SteamLeaderboard_t());
        }

        private IEnumerator InitializeLeaderboardThresholds()
        {
            //Get purely differences between last score and what's the minimum score for each of the leaderboards
            //Before trying to fill top 10 for each leaderboard, check all of them first
            bool thresholdInitFailed = false;

            float thresholdTimer = Time.time + 10f;
            while (s_initialized.Any((bool entry) => { return !entry; }))
            {
                if (Time.time > thresholdTimer)
                {
                    thresholdInitFailed = true;
                    break;
                }

                yield return null;
            }

            if (thresholdInitFailed)
            {
                Debug.Log("Could not initialize leaderboard thresholds!");
                yield break;
            }
            else
            {
                Debug.Log("All leaderboards were initialized!");
            }

            //A display download started meanwhile finishes first
            while (_isDownloading)
            {
                yield return null;
            }

            _isInitDownload = true;
            GetLeaderBoardData(_leaderboardInitID, "local", 10);

            for (int i = 1; i < NUM_LEADERBOARDS; i++)
            {
                //Wait until the first leaderboard is downloaded, and any display download after it
                while (_leaderboardInitID < i || _isDownloading)
                {
                    yield return null;
                }

                //Then after... start going through entire loaded leaderboard and check each entry for user
                _isInitDownload = true;
                GetLeaderBoardData(_leaderboardInitID, "local", 10);
            }

            Debug.Log("All leaderboard thresholds were initialized!");
        }

        public override bool RunsOnSteamdeck()
        {
            return _initialized && SteamUtils.IsSteamRunningOnSteamDeck();
        }

        public override bool HasSupporterPackDLC()
        {
            if (MainManager.IS_PLAYTEST)
            {
                return true;
            }

            if (!_initialized)
            {
                return false;
            }

            if (_checkedForDLC)
            {
                return _hasSupporterPackDLC;
            }

            _checkedForDLC = true;
            _hasSupporterPackDLC = SteamApps.BIsDlcInstalled(new AppId_t(4190650));
            return _hasSupporterPackDLC;
        }

        public override void UpdateOnlineScore(int score, int leaderboardID, bool live = false)
        {
            if (live && score < leaderboardEntryThresholds[leaderboardID])
            {
                return;
            }
            else if (!s_initialized[leaderboardID])
            {
                Debug.Log("Can't upload to the leaderboard because it isn't loaded yet!");
                return;
            }

            Debug.Log("uploading score (" + score + ") to steam leaderboard (" + s_leaderboardNames[leaderboardID] + ")");

            leaderboardEntryThresholds[leaderboardID] = score;
            SteamAPICall_t steamAPICall = SteamUserStats.UploadLeaderboardScore(s_currentLeaderboards[leaderboardID], s_leaderboardMethod, score, null, 0);
            m_uploadResult.Set(steamAPICall, OnLeaderboardUploadResult);
        }

        #region Leaderboards

        public static void InitLeaderboardCallbacks()
        {
            SteamAPICall_t findHandle = SteamUserStats.FindLeaderboard(s_leaderboardNames[0]);
            m_findResult0.Set(findHandle, OnLeaderboardFindResult0);

            SteamAPICall_t findHandle2 = SteamUserStats.FindLeaderboard(s_leaderboardNames[1]);
            m_findResult1.Set(findHandle2, OnLeaderboardFindResult1);

            SteamAPICall_t findHandle3 = SteamUserStats.FindLeaderboard(s_leaderboardNames[2]);
            m_findResult2.Set(findHandle3, OnLeaderboardFindResult2);

            SteamAPICall_t findHandle4 = SteamUserStats.FindLeaderboard(s_leaderboardNames[3]);
            m_findResult3.Set(findHandle4, OnLeaderboardFindResult3);

            SteamAPICall_t findHandle5 = SteamUserStats.FindLeaderboard(s_leaderboardNames[4]);
            m_findResult4.Set(findHandle5, OnLeaderboardFindResult4);

            SteamAPICall_t findHandle6 = SteamUserStats.FindLeaderboard(s_leaderboardNames[5]);
            m_findResult5.Set(findHandle6, OnLeaderboardFindResult5);
            
            SteamAPICall_t findHandle7 = SteamUserStats.FindLeaderboard(s_leaderboardNames[6]);
            m_findResult6.Set(findHandle7, OnLeaderboardFindResult6);
        }

        private static void OnLeaderboardFindResult0(LeaderboardFindResult_t pCallback, bool failure)
        {
            Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);

            s_currentLeaderboards[0] = pCallback.m_hSteamLeaderboard;
            s_initialized[0] = true;
        }

        private static void OnLeaderboardFindResult1(LeaderboardFindResult_t pCallback, bool failure)
        {
            Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);

            s_currentLeaderboards[1] = pCallback.m_hSteamLeaderboard;
            s_initialized[1] = true;
        }

        private static void OnLeaderboardFindResult2(LeaderboardFindResult_t pCallback, bool failure)
        {
            Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);

            s_currentLeaderboards[2] = pCallback.m_hSteamLeaderboard;
            s_initialized[2] = true;
        }

        private static void OnLeaderboardFindResult3(LeaderboardFindResult_t pCallback, bool failure)
        {
            Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);

            s_currentLeaderboards[3] = pCallback.m_hSteamLeaderboard;
            s_initialized[3] = true;
        }

        private static void OnLeaderboardFindResult4(LeaderboardFindResult_t pCallback, bool failure)
        {
            Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);

            s_currentLeaderboards[4] = pCallback.m_hSteamLeaderboard;
            s_initialized[4] = true;
        }

        private static void OnLeaderboardFindResult5(LeaderboardFindResult_t pCallback, bool failure)
        {
            Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);

            s_currentLeaderboards[5] = pCallback.m_hSteamLeaderboard;
            s_initialized[5] = true;
        }
        
        private static void OnLeaderboardFindResult6(LeaderboardFindResult_t pCallback, bool failure)
        {
            Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);

            s_currentLeaderboards[6] = pCallback.m_hSteamLeaderboard;
            s_initialized[6] = true;
        }

        private static void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t pCallback, bool failure)
        {
            if (failure)
            {
                Debug.Log("Uploading new score to Steam failed!");
            }
            else
            {
                Debug.Log("STEAM LEADERBOARDS: Completed: " + pCallback.m_bSuccess + " - Rank: " + pCallback.m_nGlobalRankNew + " - Score: " + pCallback.m_nScore + " - HasChanged: " + pCallback.m_bScoreChanged);
            }
        }

        public override void GetLeaderBoardData(int leaderboardID, string type = "global", int entries = 14)
        {
            if (!Initialized)
            {
                return;
            }

            if (_isDownloading)
            {
                return;
            }

            _isDownloading = true;

            var dataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;

            SteamAPICall_t handle;

            if (type == "global")
            {
                dataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                handle = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboards[leaderboardID], dataRequest, 1, entries);
                m_downloadResult.Set(handle, OnLeaderboardDownloadResult);
            }
            else if (type == "local")
            {
                dataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
                handle = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboards[leaderboardID], dataRequest, -(entries / 2) + 1, (entries / 2));
                m_downloadResult.Set(handle, OnLeaderboardDownloadResult);
            }
            else if (type == "friends")
            {
                dataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                handle = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboards[leaderboardID], dataRequest, 1, entries);
                m_downloadResult.Set(handle, OnLeaderboardDownloadResult);
            }
        }

        void OnLeaderboardDownloadResult(LeaderboardScoresDownloaded_t pCallback, bool failure)
        {
            if (failure)
            {
                Debug.Log(string.Format("Steam Leaderboard Download: Result - {0}", pCallback.m_hSteamLeaderboardEntries));
            }
            
            leaderboardDataset = new List<LeaderboardData>();
            var userEntryScore = 0;

            for (int i = 0; i < pCallback.m_cEntryCount; i++)
            {
                SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t leaderboardEntry, null, 0);

                LeaderboardData entryData;
                entryData.username = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser);
                entryData.rank = leaderboardEntry.m_nGlobalRank;
                entryData.score = leaderboardEntry.m_nScore;
                leaderboardDataset.Add(entryData);

                if (leaderboardEntry.m_steamIDUser.Equals(SteamUser.GetSteamID()))
                {
                    userEntryScore = entryData.score;
                }
            }

            //If the leaderboard currently downloaded is one of the threshold initialization's
            if (_isInitDownload)
            {
                _isInitDownload = false;
                var saveDataScore = SaveDataManager.Instance.LoadHighscoreLocal(_leaderboardInitID);

                if (userEntryScore > saveDataScore)
                {
                    SaveDataManager.Instance.SaveHighscoreLocal(_leaderboardInitID, userEntryScore);
                    saveDataScore = userEntryScore;
                }
                else if (userEntryScore != saveDataScore)
                {
                    if (saveDataScore != 0)
                    {
                        UpdateOnlineScore(saveDataScore, _leaderboardInitID);
                    }
                }

                if (saveDataScore > leaderboardEntryThresholds[_leaderboardInitID])
                {
                    leaderboardEntryThresholds[_leaderboardInitID] = saveDataScore;
                }

                _leaderboardInitID++;
            }
            else
            {
                //A display's download, so display the leaderboard here
                var text = CreateLeaderboardText(leaderboardDataset);

                var highscoreTable = FindAnyObjectByType<HighscoreTable>();
                highscoreTable?.FillLeaderboard(text);
            }

            _isDownloading = false;
        }

        public override bool IsDownloading()
        {
            return _isDownloading;
        }

        private static string CreateLeaderboardText(List<LeaderboardData> leaderboardData)
        {
            var resultString = "";

            var rank = 0;
            foreach (var entry in leaderboardData)
            {
                if (rank == 0)
                {
                    resultString += UIHelpers.goldColorString;
                }
                else if (rank == 1)
                {
                    resultString += UIHelpers.silverColorString;
                }
                else if (rank == 2)
                {
                    resultString += UIHelpers.bronzeColorString;
                }

                resultString += entry.rank + ".<indent=80><noparse>" + entry.username + "</noparse><indent=350>" + entry.score + "</indent></indent>\n";

                if (rank < 3)
                {
                    resultString += "</color>";

                    if (rank == 2)
                    {
                        resultString += "<size=75%>\n";
                    }
                }

                rank++;
                if (rank >= 10)
                {
                    break;
                }
            }

            return resultString;
        }

        #endregion

        public override string GetUserName()
        {
            if (!Initialized)
            {
                return null;
            }

            return new(SteamFriends.GetPersonaName().ToCharArray());
        }

        public string GetControllerGUIDFromSteam()
        {
            if (!Initialized)
            {
                return string.Empty;
            }

            SteamInput.RunFrame();

            var rgGameActionSetHandles = new InputHandle_t[Constants.STEAM_INPUT_MAX_COUNT];
            SteamInput.GetConnectedControllers(rgGameActionSetHandles);
            var type = SteamInput.GetInputTypeForHandle(rgGameActionSetHandles[0]);
            Debug.Log("GetControllerGUIDFromSteam Input Type: " + type);
            var guid = string.Empty;

            switch (type)
            {
                case ESteamInputType.k_ESteamInputType_SteamController:
                    guid = "2694f4b9-9d84-4f55-9ee8-78fbba744b7d";
                    break;
                case ESteamInputType.k_ESteamInputType_XBox360Controller:
                    guid = "19002688-7406-4f4a-8340-8d25335406c8";
                    break;
                case ESteamInputType.k_ESteamInputType_XBoxOneController:
                    guid = "d74a350e-fe8b-4e9e-bbcd-efff16d34115";
                    break;
                case ESteamInputType.k_ESteamInputType_SwitchJoyConPair:
                    guid = "1fbdd13b-0795-4173-8a95-a2a75de9d204";
                    break;
                case ESteamInputType.k_ESteamInputType_SwitchProController:
                    guid = "7bf3154b-9db8-4d52-950f-cd0eed8a5819";
                    break;
            }

            return guid;
        }

        public override bool IsGamepadTextInputOpen()
        {
            return _keyboardOpened;
        }

        public override bool ShowGamepadTextInput(TMP_InputField inputfield, string description, bool clearTextInField = true)
        {
            if (inputfield == null || !_initialized)
            {
                return false;
            }

            var success = false;

            if (SteamUtils.IsSteamRunningOnSteamDeck() || SteamUtils.IsSteamInBigPictureMode())
            {
                success = SteamUtils.ShowGamepadTextInput(
                    EGamepadTextInputMode.k_EGamepadTextInputModeNormal,
                    inputfield.multiLine ? EGamepadTextInputLineMode.k_EGamepadTextInputLineModeMultipleLines : EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine,
                    description,
                    (uint)(inputfield.characterLimit > 0 ? inputfield.characterLimit : 2000),
                    clearTextInField ? string.Empty : inputfield.text);

                if (success)
                {
                    _textField = inputfield;
                }
            }

            _keyboardOpened = success;
            return success;
        }
    }
}
