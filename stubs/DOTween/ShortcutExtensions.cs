// Stand-in for DOTween's shortcut tweens (DG.Tweening.ShortcutExtensions and the UI/sprite/TMP modules): each
// really moves the property it names. Punch and shake swing around the start value and end on it.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static readonly Func<float, float, float, float> LerpFloat = (a, b, t) => a + (b - a) * t;
        private static readonly Func<Vector2, Vector2, float, Vector2> LerpVector2 = (a, b, t) => a + (b - a) * t;
        private static readonly Func<Vector3, Vector3, float, Vector3> LerpVector3 = DOTween.LerpVector;
        private static readonly Func<Color, Color, float, Color> LerpColor = DOTween.LerpColor;

        private static Tweener<T> Make<T>(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue,
            float duration, Func<T, T, float, T> lerp)
        {
            var tween = DOTween.Add(new Tweener<T>(getter, setter, endValue, duration, lerp));
            tween.target = target;
            return tween;
        }

        // A progress tween from 0 to 1; the getter reads the start state when the tween starts.
        private static Tweener<float> Progress(UnityEngine.Object target, Action start, DOSetter<float> setter, float duration)
        {
            return Make(target, () => { start(); return 0f; }, setter, 1f, duration, LerpFloat);
        }

        // A swing that dies out over the tween: vibrato half-waves, zero at both ends.
        private static float Swing(float progress, int vibrato)
        {
            return Mathf.Sin(progress * vibrato * Mathf.PI) * (1f - progress);
        }

        private static Color WithAlpha(Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        // Transform. Snapping (rounding to whole units) is never asked for by the callers and is not applied.

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.position, v => target.position = v, endValue, duration, LerpVector3);
        }

        public static Tweener<float> DOMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.x, v =>
            {
                var p = target.position;
                target.position = new Vector3(v, p.y, p.z);
            }, endValue, duration, LerpFloat);
        }

        public static Tweener<float> DOMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.y, v =>
            {
                var p = target.position;
                target.position = new Vector3(p.x, v, p.z);
            }, endValue, duration, LerpFloat);
        }

        public static Tweener<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, LerpVector3);
        }

        public static Tweener<float> DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.x, v =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(v, p.y, p.z);
            }, endValue, duration, LerpFloat);
        }

        public static Tweener<float> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition.y, v =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(p.x, v, p.z);
            }, endValue, duration, LerpFloat);
        }

        // Rotations go through the Euler angles (both modes turn by the plain difference of the angles).
        public static Tweener<Vector3> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, LerpVector3);
        }

        public static Tweener<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, LerpVector3);
        }

        public static Tweener<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, LerpVector3);
        }

        public static Tweener<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Elasticity only shapes how far a real punch swings back; the swing here dies out evenly.
        public static Tweener<float> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var start = Vector3.zero;
            return Progress(target, () => start = target.localScale,
                p => target.localScale = start + punch * Swing(p, Math.Max(1, vibrato)), duration);
        }

        public static Tweener<float> DOShakePosition(this Transform target, float duration, Vector3 strength)
        {
            var start = Vector3.zero;
            return Progress(target, () => start = target.position,
                p => target.position = start + strength * Swing(p, 10), duration);
        }

        // Moves through the way points in straight segments of equal time, starting from where the target is.
        public static Tweener<float> DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            var points = new Vector3[path.Length + 1];
            Array.Copy(path, 0, points, 1, path.Length);
            return Progress(target, () => points[0] = target.position, p =>
            {
                var segment = Math.Min((int)(p * path.Length), path.Length - 1);
                if (segment < 0)
                {
                    return;
                }
                var t = p * path.Length - segment;
                target.position = LerpVector3(points[segment], points[segment + 1], t);
            }, duration);
        }

        // RectTransform.

        public static Tweener<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, LerpVector2);
        }

        public static Tweener<float> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition.x,
                v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration, LerpFloat);
        }

        public static Tweener<float> DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition.y,
                v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration, LerpFloat);
        }

        // UI, sprites, materials, camera.

        public static Tweener<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, LerpFloat);
        }

        public static Tweener<float> DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration, LerpFloat);
        }

        public static Tweener<Color> DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, v => target.color = v, endValue, duration, LerpColor);
        }

        public static Tweener<float> DOFillAmount(this Image target, float endValue, float duration)
        {
            return Make(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration, LerpFloat);
        }

        public static Tweener<float> DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return Make(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v,
                endValue, duration, LerpFloat);
        }

        public static Tweener<Vector3> DOScale(this TMP_Text target, float endValue, float duration)
        {
            var tween = target.transform.DOScale(endValue, duration);
            tween.target = target;
            return tween;
        }

        public static Tweener<float> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration, LerpFloat);
        }

        public static Tweener<Color> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Make(target, () => target.color, v => target.color = v, endValue, duration, LerpColor);
        }

        public static Tweener<float> DOFade(this Material target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration, LerpFloat);
        }

        public static Tweener<Color> DOColor(this Material target, Color endValue, string property, float duration)
        {
            return Make(target, () => target.GetColor(property), v => target.SetColor(property, v), endValue, duration, LerpColor);
        }

        public static Tweener<float> DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Make(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, LerpFloat);
        }
    }
}
