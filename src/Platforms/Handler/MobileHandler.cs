using System.IO;
using System.Linq;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Serializers;
using Platforms.Mobile;
using Platforms.Ui;
using SavedGames;
using UnityEngine;

namespace Platforms.Handler
{
    /// <summary>
    /// Phones and tablets, whose leaderboards are shown by the system's own game service and whose
    /// progress is kept in the system's saved-games cloud as well.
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

        /// <summary>
        /// A save on one side only is copied to the other; a local save and a cloud copy that
        /// differ are put to the player, whose choice becomes both.
        /// </summary>
        private void Start()
        {
            byte[] local = SaveGame.LoadRaw(SaveDataManager.PROGRESS_FILE);
            byte[] cloud = SavedGameService.Load(SaveDataManager.PROGRESS_FILE);
            if (local != null && cloud != null)
            {
                if (!local.SequenceEqual(cloud))
                {
                    MobileSaveGameConflictResolver.RequestConflictResolve(Entry(local), Entry(cloud), entry => UseSave(entry._saveGame.data));
                }
            }
            else if (local != null || cloud != null)
            {
                UseSave(local ?? cloud);
            }
        }

        public override void OnProgressSaved()
        {
            SavedGameService.Save(SaveDataManager.PROGRESS_FILE, SaveGame.LoadRaw(SaveDataManager.PROGRESS_FILE));
        }

        private static MobileSaveGameConflictResolver.SaveGameEntry Entry(byte[] data)
        {
            return new MobileSaveGameConflictResolver.SaveGameEntry
            {
                _saveGame = new MobileSaveGame { data = data },
                _metaData = new SaveGameJsonSerializer().Deserialize<MobileSaveGameMetadata>(new MemoryStream(data), SaveGame.DefaultEncoding)
            };
        }

        /// <summary>
        /// The save becomes the local progress and the cloud copy, and the clan is loaded from it.
        /// </summary>
        private static void UseSave(byte[] data)
        {
            SaveGame.SaveRaw(SaveDataManager.PROGRESS_FILE, data);
            SavedGameService.Save(SaveDataManager.PROGRESS_FILE, data);
            SaveDataManager.Instance.LoadProgress();
        }
    }
}
