// Stand-in for Unity's coroutines and yield instructions: yield null, WaitForSeconds(Realtime),
// nested IEnumerators and Coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.unscaledTime + time;
        }

        public override bool keepWaiting => Time.unscaledTime < _until;
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        private object _waitingFor;
        private float _resumeTime;
        private int _yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner._coroutines.Remove(this);
        }

        // Whether the instruction it yielded lets it go on in the given phase.
        internal bool Ready(Coroutines.Phase phase)
        {
            if (phase == Coroutines.Phase.Update && Time.frameCount <= _yieldFrame)
            {
                return false;
            }
            switch (_waitingFor)
            {
                case null:
                    return phase == Coroutines.Phase.Update;
                case WaitForSeconds _:
                    return phase == Coroutines.Phase.Update && Time.time >= _resumeTime;
                case Coroutine other:
                    return phase == Coroutines.Phase.Update && other.done;
                case CustomYieldInstruction custom:
                    return phase == Coroutines.Phase.Update && !custom.keepWaiting;
                // An AsyncOperation resumes the coroutine on the next Update whether or not it has
                // finished here; Unity waits until the operation is done.
                case AsyncOperation _:
                    return phase == Coroutines.Phase.Update;
                default:
                    return phase == Coroutines.Phase.Update;
            }
        }

        internal void Advance()
        {
            try
            {
                while (_stack.Count > 0 && !done)
                {
                    IEnumerator top = _stack.Peek();
                    if (!top.MoveNext())
                    {
                        _stack.Pop();
                        continue;
                    }
                    object current = top.Current;
                    if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                    {
                        _stack.Push(nested);
                        continue;
                    }
                    _waitingFor = current;
                    _yieldFrame = Time.frameCount;
                    if (current is WaitForSeconds wait)
                    {
                        _resumeTime = Time.time + wait.seconds;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Stop();
        }
    }

    internal static class Coroutines
    {
        internal enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            owner._coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void Step(Phase phase)
        {
            List<Coroutine> all = Life.ActiveBehaviours().SelectMany(b => b._coroutines).ToList();
            foreach (Coroutine coroutine in all)
            {
                if (!coroutine.done && coroutine.Ready(phase))
                {
                    coroutine.Advance();
                }
            }
        }
    }
}
