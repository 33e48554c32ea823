// Stand-in for Steamworks.NET's callback plumbing: Callback<T> (results that Steam posts to
// everyone listening) and CallResult<T> (the answer to one API call). Both are delivered by
// SteamAPI.RunCallbacks, in the order they were posted, never during the call that posted them.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    // Keeps what is waiting for the next SteamAPI.RunCallbacks.
    internal static class Dispatcher
    {
        private static readonly List<Action> s_pendingCallbacks = new List<Action>();

        // Answers of API calls by call handle, in the order they were made.
        private static readonly List<KeyValuePair<ulong, object>> s_pendingResults = new List<KeyValuePair<ulong, object>>();

        // The CallResult waiting for each call handle.
        private static readonly Dictionary<ulong, ICallResult> s_waiting = new Dictionary<ulong, ICallResult>();

        // Every live Callback<T>, whatever its T.
        internal static readonly List<object> s_listeners = new List<object>();

        // Handles keep counting across resets, so a stale handle never names a new call.
        private static ulong s_nextCall = 1;

        // A new API call whose answer is ready at the next RunCallbacks.
        internal static SteamAPICall_t Complete<T>(T result) where T : struct
        {
            ulong handle = s_nextCall++;
            s_pendingResults.Add(new KeyValuePair<ulong, object>(handle, result));
            return new SteamAPICall_t(handle);
        }

        internal static void Post(Action deliver)
        {
            s_pendingCallbacks.Add(deliver);
        }

        internal static void Wait(ulong handle, ICallResult callResult)
        {
            s_waiting[handle] = callResult;
        }

        internal static void StopWaiting(ulong handle, ICallResult callResult)
        {
            ICallResult waiting;
            if (s_waiting.TryGetValue(handle, out waiting) && waiting == callResult)
            {
                s_waiting.Remove(handle);
            }
        }

        // Delivers what was pending when the call began; what the handlers post waits for the
        // next call. An answer nobody waits for yet stays until a CallResult is set for it.
        internal static void Run()
        {
            List<Action> callbacks = new List<Action>(s_pendingCallbacks);
            s_pendingCallbacks.Clear();
            foreach (Action deliver in callbacks)
            {
                deliver();
            }

            List<KeyValuePair<ulong, object>> results = new List<KeyValuePair<ulong, object>>(s_pendingResults);
            foreach (KeyValuePair<ulong, object> result in results)
            {
                ICallResult callResult;
                if (!s_waiting.TryGetValue(result.Key, out callResult))
                {
                    continue;
                }
                s_waiting.Remove(result.Key);
                s_pendingResults.Remove(result);
                callResult.Deliver(result.Key, result.Value);
            }
        }

        internal static void Reset()
        {
            s_pendingCallbacks.Clear();
            s_pendingResults.Clear();
            s_waiting.Clear();
            s_listeners.Clear();
        }
    }

    internal interface ICallResult
    {
        void Deliver(ulong handle, object result);
    }

    public sealed class Callback<T> : IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            Dispatcher.s_listeners.Add(callback);
            return callback;
        }

        public void Dispose()
        {
            Dispatcher.s_listeners.Remove(this);
            _func = null;
        }

        // Steam posts a result to every listener registered when RunCallbacks delivers it.
        internal static void Post(T param)
        {
            Dispatcher.Post(() =>
            {
                foreach (object listener in new List<object>(Dispatcher.s_listeners))
                {
                    Callback<T> callback = listener as Callback<T>;
                    DispatchDelegate func = callback == null ? null : callback._func;
                    if (func != null)
                    {
                        func(param);
                    }
                }
            });
        }
    }

    public sealed class CallResult<T> : ICallResult where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;
        private ulong _handle;

        public CallResult(APIDispatchDelegate func = null)
        {
            _func = func;
        }

        // Waits for the answer of that call; a call that this CallResult waited for before is
        // no longer delivered.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                _func = func;
            }
            if (_handle != 0)
            {
                Dispatcher.StopWaiting(_handle, this);
            }
            _handle = hAPICall.m_SteamAPICall;
            if (_handle != 0)
            {
                Dispatcher.Wait(_handle, this);
            }
        }

        void ICallResult.Deliver(ulong handle, object result)
        {
            if (handle != _handle)
            {
                return;
            }
            _handle = 0;
            APIDispatchDelegate func = _func;
            if (func != null)
            {
                func((T)result, false);
            }
        }
    }
}
