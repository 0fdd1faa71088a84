// Stand-in for Unity's engine (Coroutine and the yield instructions), written from this game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given number of scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waits until the end of the current frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A routine started by MonoBehaviour.StartCoroutine: runs to its first yield at once, then
    /// is resumed by EngineLoop when what it yielded is over (null: the next frame; a
    /// WaitForSeconds, WaitForEndOfFrame, another Coroutine, an AsyncOperation; a nested
    /// IEnumerator runs in its place until it ends).
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        private enum Wait { NextFrame, Seconds, EndOfFrame, Coroutine, Operation }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal bool done;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private Wait _wait;
        private int _stepFrame;
        private float _resumeAt;
        private Coroutine _awaited;
        private AsyncOperation _operation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            _stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (_wait == Wait.EndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= _stepFrame) return false;
            switch (_wait)
            {
                case Wait.Seconds: return Time.time >= _resumeAt;
                case Wait.Coroutine: return _awaited.done;
                case Wait.Operation: return _operation.isDone;
                default: return true;
            }
        }

        internal void Finish()
        {
            done = true;
            _stack.Clear();
        }

        internal void Step()
        {
            _stepFrame = Time.frameCount;
            while (!done)
            {
                if (owner.destroyed)
                {
                    Finish();
                    return;
                }
                var top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) Finish();
                    continue;
                }
                switch (top.Current)
                {
                    case null:
                        _wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds seconds:
                        _wait = Wait.Seconds;
                        _resumeAt = Time.time + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        _wait = Wait.EndOfFrame;
                        return;
                    case Coroutine coroutine:
                        if (coroutine.done) continue;
                        _wait = Wait.Coroutine;
                        _awaited = coroutine;
                        return;
                    case AsyncOperation operation:
                        if (operation.isDone) continue;
                        _wait = Wait.Operation;
                        _operation = operation;
                        return;
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    default:
                        _wait = Wait.NextFrame;
                        return;
                }
            }
        }
    }
}
