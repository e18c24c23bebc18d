// Stand-in for DOTween's shortcut extensions (DG.Tweening ShortcutExtensions, DOTweenModuleUI): the tweens the
// game starts on Transform, Material and Image, and DOKill on their targets (complete first applies the end
// value and OnComplete).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut builds its tween through To, as a getter and setter over float components; the
    /// punch, look-at and quaternion shortcuts use Progress and compute their own value from 0..1.
    /// The option types in the return values are empty structs here and carry no settings.
    /// </summary>
    public static class ShortcutExtensions
    {
        internal static TweenerCore<T1, T2, TO> To<T1, T2, TO>(object target, float duration, Func<float[]> getter, Action<float[]> setter, float[] endValue)
        {
            var t = new TweenerCore<T1, T2, TO> { target = target, duration = duration, getter = getter, setter = setter, endValue = endValue };
            t.Add();
            return t;
        }

        // A tween of progress 0..1; begin runs as it starts and set maps the progress to the value.
        static TweenerCore<T1, T2, TO> Progress<T1, T2, TO>(object target, float duration, Action begin, Action<float> set)
        {
            return To<T1, T2, TO>(target, duration, () => { begin(); return new float[] { 0f }; }, v => set(v[0]), new float[] { 1f });
        }

        internal static float[] F(Vector3 v) { return new float[] { v.x, v.y, v.z }; }
        internal static Vector3 V(float[] f) { return new Vector3(f[0], f[1], f[2]); }
        internal static float[] F(Color c) { return new float[] { c.r, c.g, c.b, c.a }; }
        internal static Color C(float[] f) { return new Color(f[0], f[1], f[2], f[3]); }

        public static int DOKill(this Component target, bool complete = false)
        {
            return Tween.Kill(target, complete);
        }

        public static int DOKill(this Material target, bool complete = false)
        {
            return Tween.Kill(target, complete);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
        {
            return To<Color, Color, ColorOptions>(target, duration, () => F(target.color), v => target.color = C(v), F(endValue));
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
        {
            return To<Color, Color, ColorOptions>(target, duration, () => new float[] { target.color.a },
                v => { Color c = target.color; c.a = v[0]; target.color = c; }, new float[] { endValue });
        }

        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
        {
            return To<float, float, FloatOptions>(target, duration, () => new float[] { target.GetFloat(property) },
                v => target.SetFloat(property, v[0]), new float[] { endValue });
        }

        /// <summary>
        /// snapping is ignored in this stub, unlike DOTween, where true rounds the moved values to
        /// whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To<Vector3, Vector3, VectorOptions>(target, duration, () => F(target.position), v => target.position = V(v), F(endValue));
        }

        /// <summary>
        /// snapping is ignored here too, unlike DOTween, which would round to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To<Vector3, Vector3, VectorOptions>(target, duration, () => F(target.localPosition), v => target.localPosition = V(v), F(endValue));
        }

        /// <summary>
        /// snapping is ignored here as well.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To<Vector3, Vector3, VectorOptions>(target, duration, () => new float[] { target.localPosition.y },
                v => { Vector3 p = target.localPosition; p.y = v[0]; target.localPosition = p; }, new float[] { endValue });
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To<Vector3, Vector3, VectorOptions>(target, duration, () => F(target.localScale), v => target.localScale = V(v), F(endValue));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Euler angles move component by component; Fast takes the shorter way round unless relative.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = To<Quaternion, Vector3, QuaternionOptions>(target, duration, () => F(target.localEulerAngles),
                v => target.localRotation = Quaternion.Euler(V(v)), F(endValue));
            t.wrapAngles = mode == RotateMode.Fast;
            return t;
        }

        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            return Progress<Quaternion, Quaternion, NoOptions>(target, duration, () => from = target.rotation,
                p => target.rotation = Quaternion.Slerp(from, endValue, p));
        }

        // With AxisConstraint.Y only the yaw turns (the direction is flattened to the ground plane).
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.identity;
            return Progress<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                from = target.rotation;
                Vector3 direction = towards - target.position;
                if (axisConstraint == AxisConstraint.Y) direction.y = 0f;
                to = direction.sqrMagnitude > 0f ? Quaternion.LookRotation(direction, up ?? Vector3.up) : from;
            }, p => target.rotation = Quaternion.Slerp(from, to, p));
        }

        /// <summary>
        /// elasticity is ignored in this stub: the swing always fades linearly from full size to
        /// zero. In DOTween, elasticity sets how far the vector swings back past its start.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = Vector3.zero;
            return Progress<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localScale,
                p => target.localScale = from + punch * Punch(p, vibrato));
        }

        /// <summary>
        /// elasticity is ignored here too, unlike DOTween.
        /// </summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = Vector3.zero;
            return Progress<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localEulerAngles,
                p => target.localRotation = Quaternion.Euler(from + punch * Punch(p, vibrato)));
        }

        // vibrato swings that fade out, back at the start value at the end.
        static float Punch(float progress, int vibrato)
        {
            return Mathf.Sin(progress * vibrato * Mathf.PI) * (1f - progress);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return ShortcutExtensions.To<Color, Color, ColorOptions>(target, duration, () => ShortcutExtensions.F(target.color),
                v => target.color = ShortcutExtensions.C(v), ShortcutExtensions.F(endValue));
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.To<float, float, FloatOptions>(target, duration, () => new float[] { target.fillAmount },
                v => target.fillAmount = v[0], new float[] { endValue });
        }
    }
}
