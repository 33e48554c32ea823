/*
 * Lets the player choose between a local and a cloud save, one conflict at a time. Callers use the
 * static RequestConflictResolve, which reaches every enabled resolver through a static event. Each
 * conflict is then shown at once, queued behind the one on screen, or held until MainManager
 * reports that the game has started. Choosing a side hands that entry to the conflict's callback,
 * hides the canvas and moves on to the next queued conflict in arrival order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Platforms.Mobile;
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Ui
{
    public class MobileSaveGameConflictResolver : MonoBehaviour
    {
        public class SaveGameEntry
        {
            public MobileSaveGame _saveGame;

            public IPlatformSaveGameMetadata _metaData;
        }

        public interface IMobileMetaData
        {
            string GetDescription();
        }

        public abstract class MobileMetaData<T> : IMobileMetaData
        {
            public T MetaData { get; set; }

            public abstract string GetDescription();
        }

        public delegate void ConflictResolved(SaveGameEntry resolvedEntry);

        private class Conflict
        {
            public SaveGameEntry Local;

            public SaveGameEntry Cloud;

            public ConflictResolved Callback;
        }

        [SerializeField]
        private MobileSaveGameDisplay _mobileSaveGameDisplayLocal;

        [SerializeField]
        private MobileSaveGameDisplay _mobileSaveGameDisplayCloud;

        [SerializeField]
        private GameObject _canvas;

        private Queue<Conflict> _conflictQueue = new Queue<Conflict>();

        private Conflict _currentConflict;

        /// <summary>
        /// Being static, the event needs no reference to the scene object; if no enabled resolver
        /// is subscribed, a request is dropped and its callback is never called.
        /// </summary>
        private static event Action<SaveGameEntry, SaveGameEntry, ConflictResolved> OnConflictResolveRequested;

        public static void RequestConflictResolve(SaveGameEntry local, SaveGameEntry cloud, ConflictResolved callback)
        {
            MobileSaveGameConflictResolver.OnConflictResolveRequested?.Invoke(local, cloud, callback);
        }

        private void OnEnable()
        {
            MobileSaveGameConflictResolver.OnConflictResolveRequested += QueueConflict;
        }

        private void OnDisable()
        {
            MobileSaveGameConflictResolver.OnConflictResolveRequested -= QueueConflict;
        }


        private void QueueConflict(SaveGameEntry local, SaveGameEntry cloud, ConflictResolved callback)
        {
            Conflict conflict = new Conflict
            {
                Local = local,
                Cloud = cloud,
                Callback = callback
            };
            // A non-empty queue means a conflict is showing or earlier ones are waiting for game
            // start, so new requests keep first-in, first-out order behind them.
            if (_currentConflict != null || _conflictQueue.Count > 0)
            {
                _conflictQueue.Enqueue(conflict);
            }
            else if (!MainManager.Instance.gameHasStarted)
            {
                _conflictQueue.Enqueue(conflict);
                // Only the first request before game start starts this coroutine; later ones find
                // the queue non-empty and are simply enqueued.
                StartCoroutine(WaitForGameStart());
            }
            else
            {
                ResolveConflict(conflict);
            }
        }

        private IEnumerator WaitForGameStart()
        {
            WaitForSeconds wait = new WaitForSeconds(0.1f);
            // Polls every 0.1 seconds until the game has started.
            while (!MainManager.Instance.gameHasStarted)
            {
                yield return wait;
            }

            // Resolves only the head of the queue; the rest follow one by one through CleanUp.
            if (_currentConflict == null && _conflictQueue.Count > 0)
            {
                ResolveConflict(_conflictQueue.Dequeue());
            }
        }

        private void ResolveConflict(Conflict conflict)
        {
            _currentConflict = conflict;
            _mobileSaveGameDisplayLocal.SetDescription(conflict.Local._metaData.Description);
            _mobileSaveGameDisplayCloud.SetDescription(conflict.Cloud._metaData.Description);
            // CleanUp removes these handlers before the next conflict adds them again, so each
            // display has one subscription at a time.
            _mobileSaveGameDisplayLocal.Clicked += LocalClicked;
            _mobileSaveGameDisplayCloud.Clicked += CloudClicked;
            Show();
        }

        private void Show()
        {
            _canvas.SetActive(true);
        }

        private void Hide()
        {
            _canvas.SetActive(false);
        }

        private void CloudClicked()
        {
            // The callback runs before CleanUp while _currentConflict is still set, so any request
            // it raises is queued rather than shown over this one.
            _currentConflict.Callback(_currentConflict.Cloud);
            CleanUp();
        }

        private void LocalClicked()
        {
            _currentConflict.Callback(_currentConflict.Local);
            CleanUp();
        }

        private void CleanUp()
        {
            Hide();
            _mobileSaveGameDisplayLocal.Clicked -= LocalClicked;
            _mobileSaveGameDisplayCloud.Clicked -= CloudClicked;
            _currentConflict = null;
            if (_conflictQueue.Count == 0)
            {
                return;
            }

            ResolveConflict(_conflictQueue.Dequeue());
        }
    }
}
