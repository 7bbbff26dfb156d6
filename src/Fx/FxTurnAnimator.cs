/*
 * Enables or disables the target's own Animator when the effect starts. It does nothing when the
 * target or the Animator is missing.
 */
using UnityEngine;

namespace Fx {
    public class FxTurnAnimator: Effect {
        public bool enabled = false;

        public FxTurnAnimator(GameObject go, float time, bool enabled) : base(go, time) {
            this.enabled = enabled;
        }

        override protected void Start() {
            base.Start();

            if (target == null)
                return;

            Animator anim = target.GetComponent<Animator>();
            if (anim) {
                anim.enabled = enabled;
                //устаканим положение аниматора
                if (enabled) {
                    // Rebind and Update(0) evaluate the Animator at once, so its pose is set in
                    // this frame.
                    anim.Rebind();
                    anim.Update(0);
                }
            }
        }
    }
}
