// Stand-in for DOTween (DG.Tweening): the DO* shortcuts on Transform, RectTransform and UI components, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Holds only some of DOTween's shortcuts; DOTween also has calls such as DOLocalMove and
    /// DOMoveZ, which do not compile against this stub.
    /// </summary>
    public static class ShortcutExtensions
    {
        static Tweener Make<T>(Component target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp)
        {
            var t = new TweenerCore<T>(getter, setter, endValue, duration, lerp) { target = target };
            return DOTween.Add(t);
        }

        static Tweener Float(Component target, Func<float> getter, Action<float> setter, float endValue, float duration,
            bool snapping = false)
        {
            return Make(target, getter, snapping ? v => setter((float)Math.Round(v)) : setter, endValue, duration,
                Mathf.LerpUnclamped);
        }

        static Tweener Vec3(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue,
            float duration, bool snapping = false)
        {
            Action<Vector3> set = snapping
                ? v => setter(new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)))
                : setter;
            return Make(target, getter, set, endValue, duration, Vector3.LerpUnclamped);
        }

        static Tweener Vec2(Component target, Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue,
            float duration, bool snapping = false)
        {
            Action<Vector2> set = snapping
                ? v => setter(new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)))
                : setter;
            return Make(target, getter, set, endValue, duration,
                (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t));
        }

        static Tweener Rotate(Component target, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue,
            float duration, RotateMode mode)
        {
            switch (mode)
            {
                case RotateMode.FastBeyond360:
                    // Euler angles run straight from the current ones to endValue, so -360 makes a full turn.
                    return Vec3(target, () => getter().eulerAngles, v => setter(Quaternion.Euler(v)), endValue, duration);
                case RotateMode.WorldAxisAdd:
                case RotateMode.LocalAxisAdd:
                    {
                        Quaternion start = Quaternion.identity;
                        bool world = mode == RotateMode.WorldAxisAdd;
                        return Vec3(target, () => { start = getter(); return Vector3.zero; },
                            v => setter(world ? Quaternion.Euler(v) * start : start * Quaternion.Euler(v)),
                            endValue, duration);
                    }
                default:
                    // Quaternion.Slerp clamps t to 0..1, so overshooting eases such as OutBack or
                    // OutElastic stop at the end rotation here, while DOTween's Fast mode tweens
                    // the Euler angles and passes it.
                    return Make(target, getter, setter, Quaternion.Euler(endValue), duration, Quaternion.Slerp);
            }
        }

        // Transform

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec3(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.position.x,
                v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.position.y,
                v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.x,
                v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y,
                v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Make(target, () => target.localRotation, q => target.localRotation = q, endValue, duration,
                Quaternion.Slerp);
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vec2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.x,
                v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.y,
                v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration, snapping);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vec2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);
        }

        // UI

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return Float(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, c => target.color = c, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.value, v => target.value = v, endValue, duration, snapping);
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vec2(target, () => new Vector2(target.preferredWidth, target.preferredHeight),
                v => { target.preferredWidth = v.x; target.preferredHeight = v.y; }, endValue, duration, snapping);
        }

        /// <summary>Kills the tweens started on this component; complete jumps them to their end first.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
