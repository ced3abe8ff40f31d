// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions and the UI ones):
// tweens on transforms, canvas groups, graphics, images and sprite renderers, with the component
// as the tween's target. The X/Y and fade variants write only their own axis or alpha, so other
// changes to the value during the tween are kept.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public static class ShortcutExtensions {
        static TweenerCore<Vector3, Vector3, VectorOptions> V3(Transform target, Func<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
            return DOTween.Make<Vector3, Vector3, VectorOptions>(target, setter, getter, endValue, DOTween.Lerp, duration);
        }

        static TweenerCore<Color, Color, ColorOptions> Alpha(object target, Func<Color> getter, DOSetter<Color> setter, float endValue, float duration) {
            Color end = getter();
            end.a = endValue;
            DOSetter<Color> alphaOnly = c => { Color now = getter(); now.a = c.a; setter(now); };
            return DOTween.Make<Color, Color, ColorOptions>(target, alphaOnly, getter, end, DOTween.Lerp, duration);
        }

        // Rotations move Euler angles the shortest way round on each axis (RotateMode.Fast).
        static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(Transform target, DOSetter<Quaternion> setter, Func<Vector3> euler, Vector3 endValue, float duration, RotateMode mode) {
            return DOTween.Make<Quaternion, Vector3, QuaternionOptions>(target, setter, euler, endValue, (a, b, t) => {
                if (t >= 1) return Quaternion.Euler(b);
                return Quaternion.Euler(new Vector3(Angle(a.x, b.x, t), Angle(a.y, b.y, t), Angle(a.z, b.z, t)));
            }, duration);
        }

        static float Angle(float a, float b, float t) {
            float d = (b - a) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return a + d * t;
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) {
            return DOTween.Make<float, float, FloatOptions>(target, x => target.alpha = x, () => target.alpha, endValue, DOTween.Lerp, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) {
            return Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) {
            return Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>
        /// Sets the colour outright, unlike DOTween, where several DOBlendableColor tweens on one
        /// graphic add their changes together; here two running at once overwrite each other in
        /// turn.
        /// </summary>
        public static Tweener DOBlendableColor(this Graphic target, Color endValue, float duration) {
            return DOTween.Make<Color, Color, ColorOptions>(target, c => target.color = c, () => target.color, endValue, DOTween.Lerp, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration) {
            return DOTween.Make<float, float, FloatOptions>(target, x => target.fillAmount = x, () => target.fillAmount, endValue, DOTween.Lerp, duration);
        }

        /// <summary>
        /// The snapping argument is ignored here, unlike DOTween, which rounds the tweened value to
        /// whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) {
            DOSetter<Vector2> setter = v => { Vector2 p = target.anchoredPosition; p.y = v.y; target.anchoredPosition = p; };
            return DOTween.Make<Vector2, Vector2, VectorOptions>(target, setter, () => target.anchoredPosition, new Vector2(0, endValue), DOTween.Lerp, duration);
        }

        /// <summary>
        /// Snapping is ignored in this and the other move shortcuts below, where DOTween would
        /// round each written position to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return V3(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
            return V3(target, () => target.position, v => { Vector3 p = target.position; p.x = v.x; target.position = p; }, new Vector3(endValue, 0, 0), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
            return V3(target, () => target.position, v => { Vector3 p = target.position; p.y = v.y; target.position = p; }, new Vector3(0, endValue, 0), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
            return V3(target, () => target.localPosition, v => { Vector3 p = target.localPosition; p.x = v.x; target.localPosition = p; }, new Vector3(endValue, 0, 0), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
            return V3(target, () => target.localPosition, v => { Vector3 p = target.localPosition; p.y = v.y; target.localPosition = p; }, new Vector3(0, endValue, 0), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            return Rotate(target, q => target.rotation = q, () => target.eulerAngles, endValue, duration, mode);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            return Rotate(target, q => target.localRotation = q, () => target.localEulerAngles, endValue, duration, mode);
        }

        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration) {
            return DOTween.Make<Quaternion, Quaternion, NoOptions>(target, q => target.rotation = q, () => target.rotation, endValue,
                (a, b, t) => t >= 1 ? b : Quaternion.Lerp(a, b, t), duration);
        }
    }
}
