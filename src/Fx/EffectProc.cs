/*
 * Keeps a queue of effects and advances it each frame, updating entries in order and removing each
 * one that completes. A running effect blocks every entry behind it unless its isNext is set,
 * which lets the next entry run alongside it. An effect finishing mid-loop lets the following one
 * update in the same call with the same dt.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fx {
    public class EffectProc : MonoBehaviour {
        List<Effect> effects = new List<Effect>();

        public bool unscaled = false;

        public bool haveFx {
            get { return effects.Count > 0; }
        }

        /// <summary>
        /// Sums totalLifeTime over every queued effect, so 0.5 and 1.5 give 2.0.
        /// </summary>
        public float timeAllFx {
            get {
                float total = 0;
                foreach (Effect effect in effects) {
                    total += effect.totalLifeTime;
                }
                return total;
            }
        }

        void Reset() {
            ClearEffects();
        }

        public void AddEffect(Effect fx) {
            effects.Add(fx);
        }

        public void ClearEffects() {
            effects.Clear();
        }

        public void DoneEffects() {
            if (this.gameObject == null) {
                ClearEffects();
                return;
            }

            // By index: Done can start a container, which queues its children here; they are done too.
            for (int i = 0; i < effects.Count; i++) {
                effects[i].Done();
            }
            ClearEffects();
        }

        public void UpdateEffects(float dt) {
            if (!haveFx || this.gameObject == null)
                return;
            Effect e = null;
            for (int i = 0; i < effects.Count; i++) {
                e = effects[i];
                e.Update(dt);
                if (e.isComplete) {
                    if (i < effects.Count) {
                        // The i-- makes the next pass read the entry that slid into this slot.
                        effects.RemoveAt(i--);
                    }
                } else {
                    if (!e.isNext)
	                    break;
                }
            }
        }

        void Update() {
            UpdateEffects(unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }
}
