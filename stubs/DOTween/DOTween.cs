// Stand-in for DOTween (DG.Tweening, not served by a registry): the shortcuts the project calls,
// as real tweens that the engine loop advances by scaled time in its Update phase. A tween takes
// its start value at its first update, and one whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InCubic, OutCubic, OutCirc, Flash }

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Duration, m_Elapsed;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_Started, m_Killed;
        internal Action<float> m_Apply;
        internal Action m_Begin;

        internal bool TargetGone => m_Target is UnityEngine.Object o && o == null;

        /// <summary>Advances by dt; true once the tween has reached its end.</summary>
        internal bool Advance(float dt)
        {
            if (!m_Started)
            {
                m_Started = true;
                m_Begin();
            }
            else m_Elapsed += dt;
            float t = m_Duration <= 0f ? 1f : Math.Min(1f, m_Elapsed / m_Duration);
            m_Apply(Evaluate(m_Ease, t));
            return t >= 1f;
        }

        /// <summary>The eased share of the way (0..1) at the share of time t; Flash alternates between start and end, ending at the end.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                case Ease.OutCirc: { float u = t - 1f; return (float)Math.Sqrt(Math.Max(0f, 1f - u * u)); }
                // Flash has a fixed shape here: the eased value follows t in the first and third
                // quarters of the time and is 0 in the second and fourth, so t = 0.3 gives
                // (int)1.2 = 1, odd, and 0. DOTween's Flash is instead shaped by the tween's
                // overshoot, the number of flashes, and its period.
                case Ease.Flash: return t >= 1f ? 1f : ((int)(t * 4f) % 2 == 0 ? t : 0f);
                default: { float u = 1f - t; return 1f - u * u; }
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        internal static Tweener To(object target, float duration, Action begin, Action<float> apply)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.FrameUpdate += Update;
            }
            var t = new Tweener { m_Target = target, m_Duration = duration, m_Begin = begin, m_Apply = apply };
            s_Tweens.Add(t);
            return t;
        }

        static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.m_Killed || t.TargetGone || t.Advance(Time.deltaTime)) s_Tweens.Remove(t);
            }
        }

        /// <summary>Kills the tweens on that target, first taking them to their end when complete.</summary>
        public static int Kill(object target, bool complete = false)
        {
            Tween[] killed = s_Tweens.Where(t => ReferenceEquals(t.m_Target, target)).ToArray();
            foreach (Tween t in killed)
            {
                if (complete && !t.TargetGone)
                {
                    if (!t.m_Started) { t.m_Started = true; t.m_Begin(); }
                    t.m_Apply(1f);
                }
                t.m_Killed = true;
                s_Tweens.Remove(t);
            }
            return killed.Length;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return DOTween.To(target, duration, () => from = target.position, k =>
            {
                Vector3 v = Vector3.LerpUnclamped(from, endValue, k);
                target.position = new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping));
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return DOTween.To(target, duration, () => from = target.position.y, k =>
            {
                Vector3 p = target.position;
                p.y = Snap(from + (endValue - from) * k, snapping);
                target.position = p;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return DOTween.To(target, duration, () => from = target.localPosition.y, k =>
            {
                Vector3 p = target.localPosition;
                p.y = Snap(from + (endValue - from) * k, snapping);
                target.localPosition = p;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.To(target, duration, () => from = target.localScale, k => target.localScale = Vector3.LerpUnclamped(from, endValue, k));
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.To(target, duration, () => from = target.localScale.x, k =>
            {
                Vector3 s = target.localScale;
                s.x = from + (endValue - from) * k;
                target.localScale = s;
            });
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            Color from = Color.white;
            return DOTween.To(target, duration, () => from = target.color, k => target.color = LerpColor(from, endValue, k));
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            float from = 0f;
            return DOTween.To(target, duration, () => from = target.GetFloat(property), k => target.SetFloat(property, from + (endValue - from) * k));
        }

        static Color LerpColor(Color a, Color b, float k) =>
            new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
    }
}
