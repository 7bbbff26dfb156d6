/*
 * Easing curves for effects, each mapping progress to a value; TransitionFunction lets a caller
 * take any of them as its curve.
 */
using UnityEngine;

namespace Fx {
    /// <summary>
    /// Easing curves for effects: each maps progress 0..1 to a value, 0 at the start and 1 at the end
    /// (sin00 goes 0 → 1 → 0 and ends where it started).
    /// </summary>
    public static class Transitions {
        public delegate float TransitionFunction(float t);

        public static float linear(float t) {
            return t;
        }

        public static float easeIn(float t) {
            return t * t;
        }

        public static float easeOut(float t) {
            return t * (2 - t);
        }

        public static float easeInOut(float t) {
            // The two quadratic halves meet at t = 0.5: 2·0.25 = 0.5 and −1 + 3·0.5 = 0.5.
            return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
        }

        public static float easeOutBack(float t) {
            const float s = 1.70158f;
            t -= 1;
            // Overshoots past 1 before settling: t = 0.8 gives about 1.046, while t = 1 gives
            // exactly 1.
            return t * t * ((s + 1) * t + s) + 1;
        }

        public static float easeOutBounce(float t) {
            if (t < 1 / 2.75f)
                return 7.5625f * t * t;
            if (t < 2 / 2.75f) {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f) {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            // The last of four rising parabola arcs: t = 1 gives 7.5625·(1/22)² + 0.984375 = 1.
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        public static float sin00(float t) {
            return Mathf.Sin(t * Mathf.PI);
        }
    }
}
