// Stand-in for Unity's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Resumes a coroutine after the next fixed (physics) step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A coroutine waits on it while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    /// <summary>An operation that finishes on a later frame; isDone tells when.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_IsDone ? 1f : 0f; } }
    }

    /// <summary>A running coroutine: a stack of iterators (nested IEnumerators run inside it) and what it waits on.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private enum Wait { Frame, Seconds, Fixed, Routine, Async, Custom }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        private Wait m_Wait;
        private int m_YieldFrame;
        private double m_Due;
        private object m_WaitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
        }

        /// <summary>Runs the coroutine until it yields or ends.</summary>
        internal void Advance()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    Finish();
                    return;
                }
                IEnumerator e = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish();
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = e.Current;
                m_YieldFrame = Time.frameCount;
                m_WaitOn = y;
                if (y is WaitForSeconds w)
                {
                    m_Wait = Wait.Seconds;
                    m_Due = Time.s_Time + w.m_Seconds;
                }
                else if (y is WaitForFixedUpdate) m_Wait = Wait.Fixed;
                else if (y is Coroutine) m_Wait = Wait.Routine;
                else if (y is AsyncOperation) m_Wait = Wait.Async;
                else if (y is CustomYieldInstruction) m_Wait = Wait.Custom;
                else if (y is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                else m_Wait = Wait.Frame;
                return;
            }
        }

        private void Finish()
        {
            m_Done = true;
            Engine.CoroutineFinished(this);
        }

        /// <summary>Whether the coroutine may go on in this frame's coroutine pass.</summary>
        internal bool ReadyInFramePass()
        {
            if (m_Done || Time.frameCount <= m_YieldFrame) return false;
            switch (m_Wait)
            {
                case Wait.Frame: return true;
                case Wait.Seconds: return Time.s_Time >= m_Due - 1e-5;
                case Wait.Routine: return ((Coroutine)m_WaitOn).m_Done;
                case Wait.Async: return ((AsyncOperation)m_WaitOn).isDone;
                case Wait.Custom: return !((CustomYieldInstruction)m_WaitOn).keepWaiting;
                default: return false;
            }
        }

        internal bool WaitsForFixedUpdate { get { return !m_Done && m_Wait == Wait.Fixed; } }

        internal bool WaitsOn(Coroutine other) { return !m_Done && m_Wait == Wait.Routine && ReferenceEquals(m_WaitOn, other); }
    }
}
