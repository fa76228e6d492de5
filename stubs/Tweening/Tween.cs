// Stand-in for the tweening asset's core (DG.Tweening): its set-up calls, and tweens that
// move a value linearly over the simulated frames. Each tween runs on the frame driver
// (Engine.OnFrame): on its first frame it reads the start value, then advances by Time.deltaTime;
// at the end it sets the final value exactly and runs OnComplete. A tween whose target has been
// destroyed is dropped silently; a tween of 0 duration completes on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        /// <summary>Nothing to set up: tweens run on the frame driver from their creation.</summary>
        public static void Init()
        {
        }

        /// <summary>Nothing to reserve: tweens are plain objects here.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }
    }

    public abstract class Tween
    {
        private static readonly List<Tween> s_Running = new List<Tween>();
        private readonly Object m_Target;
        private readonly float m_Duration;
        private float m_Elapsed;
        private bool m_Started;
        private bool m_Active;
        private TweenCallback m_OnComplete;

        internal Tween(Object target, float duration)
        {
            m_Target = target;
            m_Duration = Math.Max(0f, duration);
            m_Active = true;
            s_Running.Add(this);
            Engine.OnFrame += Step;
        }

        public Tween OnComplete(TweenCallback action)
        {
            m_OnComplete = action;
            return this;
        }

        /// <summary>Stops the running tweens of that target without completing them; gives how many.</summary>
        internal static int Kill(Object target)
        {
            List<Tween> killed = s_Running.FindAll(t => ReferenceEquals(t.m_Target, target));
            killed.ForEach(t => t.Stop());
            return killed.Count;
        }

        /// <summary>Reads the start value, on the tween's first frame.</summary>
        protected abstract void Begin();

        /// <summary>Sets the value at the given part (0..1) of the way; 1 sets the end value exactly.</summary>
        protected abstract void Apply(float part);

        private void Step()
        {
            if (!m_Active)
            {
                return;
            }
            if (m_Target == null)
            {
                Stop();
                return;
            }
            try
            {
                if (!m_Started)
                {
                    m_Started = true;
                    Begin();
                }
                m_Elapsed += Time.deltaTime;
                if (m_Elapsed < m_Duration)
                {
                    Apply(m_Elapsed / m_Duration);
                    return;
                }
                Stop();
                Apply(1f);
                m_OnComplete?.Invoke();
            }
            catch (Exception e)
            {
                // As DOTween's safe mode does: the error is logged and the other tweens go on.
                Stop();
                Debug.LogException(e);
            }
        }

        private void Stop()
        {
            m_Active = false;
            s_Running.Remove(this);
            Engine.OnFrame -= Step;
        }
    }

    public class Tweener : Tween
    {
        private readonly Action m_Begin;
        private readonly Action<float> m_Apply;

        internal Tweener(Object target, float duration, Action begin, Action<float> apply)
            : base(target, duration)
        {
            m_Begin = begin;
            m_Apply = apply;
        }

        protected override void Begin()
        {
            m_Begin();
        }

        protected override void Apply(float part)
        {
            m_Apply(part);
        }
    }
}
