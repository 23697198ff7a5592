// Stand-in for DOTween (namespace DG.Tweening), written for this project: not the library. Tweens run in EngineHost.Tick.
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public enum Ease { Linear, OutQuad, OutBack }
    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new Tweener(null, duration, () => { float s = getter(); return f => setter(s + (endValue - s) * f); });

        internal static void Add(Tween t) => running.Add(t);
        internal static void Remove(Tween t) => running.Remove(t);

        // 一フレーム分: このフレーム中に作られたトゥイーンは次のフレームから動く
        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in running.ToArray())
            {
                if (!t.dead) t.Step(t.unscaled ? unscaledDeltaTime : deltaTime);
            }
            running.RemoveAll(t => t.dead);
        }

        internal static void Kill(Object target)
        {
            foreach (Tween t in running)
            {
                if (t.target == target) t.dead = true;
            }
        }

        internal static void KillAll()
        {
            foreach (Tween t in running) t.dead = true;
            running.Clear();
        }
    }

    public abstract class Tween
    {
        internal Object target;
        internal float delay;
        internal bool unscaled, started, dead;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        internal Tween() { DOTween.Add(this); }

        internal abstract void Begin();
        // 進めた残り時間を返す (終わったとき), まだなら -1
        internal abstract float Advance(float dt);

        internal float Step(float dt)
        {
            if ((object)target != null && target == null) { dead = true; return -1; }
            if (delay > 0)
            {
                if ((delay -= dt) > 0) return -1;
                dt = -delay;
                delay = 0;
            }
            if (!started) { started = true; Begin(); }
            if ((dt = Advance(dt)) >= 0) { dead = true; onComplete?.Invoke(); }
            return dt;
        }

        public bool IsPlaying() => !dead;
        /// <summary>
        /// Only marks the tween dead for the next Tick to drop; unlike DOTween's Kill, this takes
        /// no complete flag and cannot jump the tween to its end first.
        /// </summary>
        public void Kill() => dead = true;
    }

    public class Tweener : Tween
    {
        readonly float dur;
        readonly Func<Action<float>> make;
        Action<float> apply;
        float time;
        int done;

        internal Tweener(Object target, float duration, Func<Action<float>> make)
        {
            this.target = target;
            dur = duration;
            this.make = make;
        }

        internal override void Begin() => apply = make();

        internal override float Advance(float dt)
        {
            time += dt;
            while (time >= dur)
            {
                if (loops >= 0 && done + 1 >= loops) { Set(1); return time - dur; }
                done++;
                time -= dur;
            }
            Set(time / dur);
            return -1;
        }

        void Set(float x)
        {
            if (loopType == LoopType.Yoyo && done % 2 == 1) x = 1 - x;
            if (ease == Ease.OutQuad) x = x * (2 - x);
            else if (ease == Ease.OutBack) { float s = 1.70158f, y = x - 1; x = y * y * ((s + 1) * y + s) + 1; }
            apply(x);
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> list = new List<Tween>();
        int i;

        internal Sequence() { }

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            list.Add(t);
            return this;
        }

        internal override void Begin() { }

        // 順番に一つずつ進める; 中のトゥイーンが消されたら全体も止まる
        internal override float Advance(float dt)
        {
            for (; i < list.Count; i++)
            {
                if ((dt = list[i].Step(dt)) < 0)
                {
                    dead = list[i].dead;
                    return -1;
                }
            }
            return dt;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        // 作ったときから動いている
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        // complete は使われていない: 止めるだけ
        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () => { Vector3 s = target.localScale; return f => target.localScale = s + (endValue - s) * f; });

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () => { Vector3 s = target.localPosition; return f => target.localPosition = s + (endValue - s) * f; });

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this TextMeshProUGUI target, float endValue, float duration)
            => Fade(target, () => target.color, c => target.color = c, endValue, duration);

        static Tweener Fade(Object target, Func<Color> get, Action<Color> set, float endValue, float duration)
            => new Tweener(target, duration, () =>
            {
                float s = get().a;
                return f => { Color c = get(); c.a = s + (endValue - s) * f; set(c); };
            });
    }
}
