// Stand-in for the tweening asset's shortcut extensions (DG.Tweening): DOFade on a CanvasGroup's
// alpha and on a SpriteRenderer's colour alpha, DOLocalMove on a Transform's local position,
// DOLocalRotate (to Euler angles, along the shortest way) and DOLocalRotateQuaternion on its
// local rotation, and DOKill. See Tween.cs for how the tweens run.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Stops the running tweens of that target where they are, without completing them.</summary>
        public static int DOKill(this Component target)
        {
            return Tween.Kill(target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration,
                () => start = target.alpha,
                part => target.alpha = part >= 1f ? endValue : start + (endValue - start) * part);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration,
                () => start = target.color.a,
                part =>
                {
                    Color c = target.color;
                    c.a = part >= 1f ? endValue : start + (endValue - start) * part;
                    target.color = c;
                });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration,
                () => start = target.localPosition,
                part => target.localPosition = part >= 1f ? endValue : Vector3.LerpUnclamped(start, endValue, part));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            Vector3 change = Vector3.zero;
            return new Tweener(target, duration,
                () =>
                {
                    start = target.localRotation.eulerAngles;
                    change = new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
                },
                part => target.localRotation = Quaternion.Euler(part >= 1f ? endValue : start + change * part));
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion start = Quaternion.identity;
            return new Tweener(target, duration,
                () => start = target.localRotation,
                part => target.localRotation = part >= 1f ? endValue : Quaternion.Slerp(start, endValue, part));
        }
    }
}
