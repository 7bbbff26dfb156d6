/*
 * Plays the match-3 board's visual effects through static calls. Most methods either instantiate a
 * named prefab from the enabled FxManager's assets or take an existing GameObject. They then queue
 * a chain of timed effects on that object's EffectProc, which GetEffectProc fetches or adds. The
 * only shared state is the static current instance, set in OnEnable and cleared in OnDisable, and
 * lastDestroyPos, which ShowStar, Damage and ReqFlyTo use as a start point. Methods that read
 * current.assets need an enabled FxManager. Several board effects walk GameField cells and move
 * neighbours by their distance from a centre or a line.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Match3;

namespace Fx
{
    /// <summary>
    /// Component whose enabled instance supplies the asset lookup; every other member is static, so
    /// the component holds no per-effect state of its own.
    /// </summary>
    public class FxManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the last instance to run OnEnable and cleared by OnDisable. Every static method
        /// that uses current.assets dereferences it without a check, so those calls need an enabled
        /// FxManager in the scene.
        /// </summary>
        static FxManager current = null;

        /// <summary>
        /// Prefab source looked up by name, such as a BonusType name, "JewelExplos" or "totemLaser"
        /// plus an index. AddBonus, ShowFx, ShowBonusFx and DiagonalSelectFX check the result for
        /// null; the other methods instantiate it directly.
        /// </summary>
        public Assets assets = null;
        /// <summary>
        /// World position that ShowStar, Damage and ReqFlyTo use as their starting point. This
        /// class only reads it, so a caller must assign it before those calls.
        /// </summary>
        public static Vector3 lastDestroyPos;

        void OnEnable()
        {
            // Static methods reach assets through this reference, so effects that load prefabs can
            // only be spawned while an instance is enabled.
            current = this;
        }

        void OnDisable()
        {
            // Clears the reference whatever instance it holds. Until another instance is enabled,
            // calls that use current.assets throw.
            current = null;
        }

        /// <summary>
        /// Pop-in: the scale goes from zero to one over 0.2 s with an ease-out curve. Nothing on
        /// the proc is finished or cleared before this effect is added.
        /// </summary>
        public static void ShowLadybug(GameObject go)
        {
            EffectProc ef = GetEffectProc(go);
            ef.AddEffect(new Fx.FxScale(go, 0.2f)
            {
                from = Vector3.zero,
                to = Vector3.one,
                transitionFunction = Transitions.easeOut
            });
        }

        /// <summary>
        /// Attaches the glow prefab named after the jewel's bonus type as a child centred on the
        /// jewel. The name is the enum name, so BonusType.Bomb looks up "Bomb". A missing prefab
        /// only logs a warning and leaves the jewel unchanged.
        /// </summary>
        public static void AddBonus(Jewel jewel)
        {
            BonusType bonusType = jewel.bonusType;
            GameObject glowPref = current.assets.GetPrefab(bonusType.ToString());
            if (glowPref == null)
            {
                Debug.LogWarning("Bonus not found: " + bonusType.ToString());
                return;
            }

            GameObject go = GameObject.Instantiate(glowPref);
            // SetParent with false keeps the clone's local values, and localPosition is then
            // zeroed so the glow sits exactly on the jewel's origin.
            go.transform.SetParent(jewel.transform, false);
            go.transform.localPosition = Vector3.zero;
            GameObject goGraphics = jewel.GetGraphics();
            // The proc belongs to the jewel's graphics object, not the jewel. Both pulses below
            // are queued on that one component, even though the second one targets the glow.
            EffectProc ef = GetEffectProc(goGraphics);

            // Only bomb types animate. The graphics ping-pong between 0.85 and 1 over 2 s, and the
            // glow between 0.85 and 0.8 over 4 s, so the two pulses drift in and out of step. Line
            // and cross bonuses keep only the static glow.
            switch (bonusType)
            {
                case BonusType.Bomb:
                case BonusType.Bomb2:
                    ef.AddEffect(new Fx.FxScale(goGraphics, 2f)
                    {
                        loopType = LoopType.PingPong,
                        from = Vector2.one * 0.85f,
                        to = Vector3.one,
                        isNext = true
                    });
                    ef.AddEffect(new Fx.FxScale(go, 4)
                    {
                        loopType = LoopType.PingPong,
                        from = Vector2.one * 0.85f,
                        to = Vector3.one * 0.8f,
                        isNext = true
                    });
                    break;
                case BonusType.HLine:
                case BonusType.VLine:
                case BonusType.Cross:
                    break;
            }
        }

        /// <summary>
        /// Queues the parent's "born" animation, then spawns the TwisterBorn prefab at the parent's
        /// local origin. Returns that instance, or null when the prefab is absent.
        /// </summary>
        public static GameObject AddBonusBorn(Transform parent)
        {            
            EffectProc ef = GetEffectProc(parent.gameObject);
            ef.AddEffect(new FxPlayAnim(parent.gameObject, 0f, "born"));
            // UpdateEffects is run once with zero elapsed time right after the animation effect is
            // queued, before the twister is spawned.
            ef.UpdateEffects(0);

            return ShowFx("TwisterBorn", Vector3.zero, parent);
        }

        /// <summary>
        /// Wrapper over ShowFx with the fixed prefab name "BonusBornCircle"; position is local to
        /// parent.
        /// </summary>
        public static GameObject ShowBonusBornCircle(Vector3 position, Transform parent)
        {
            return ShowFx("BonusBornCircle", position, parent);
        }

        /// <summary>
        /// Looks the prefab up by name, parents the clone without keeping its world position and
        /// places it at the given local position. A missing prefab returns null with no warning, so
        /// callers must check the result before using it.
        /// </summary>
        public static GameObject ShowFx(string fxName, Vector3 position, Transform parent)
        {
            GameObject glowPref = current.assets.GetPrefab(fxName);
            if (glowPref != null)
            {
                GameObject go = GameObject.Instantiate(glowPref);
                go.transform.SetParent(parent, false);
                go.transform.localPosition = position;

                return go;
            }

            return null;
        }

        /// <summary>
        /// Finishes the jewel's running effects and shrinks it to zero over 0.2 s. It then drops
        /// two explosion prefabs at the jewel's world position, parented to the manager rather than
        /// the jewel. Finally the jewel is released and flagged as destroyed.
        /// </summary>
        public static void OnJewelDestroy(Jewel jewel)
        {
            EffectProc ef = GetEffectProc(jewel.gameObject);
            ef.DoneEffects();
            ef.AddEffect(new Fx.FxScaleTo(jewel.gameObject, 0.2f)
            {
                to = Vector3.zero
            });

            GameObject partPref = current.assets.GetPrefab("JewelExplos");
            GameObject go = GameObject.Instantiate(partPref);

            // This SetParent overload keeps world position, and the explicit position assignment
            // then places the burst on the jewel.
            go.transform.SetParent(current.transform);
            go.transform.position = jewel.transform.position;

            partPref = current.assets.GetPrefab("JewelExplosPS");
            go = GameObject.Instantiate(partPref);

            go.transform.SetParent(current.transform);
            go.transform.position = jewel.transform.position;
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            // Tints the particles with the jewel colour but keeps the prefab's own start alpha.
            // For example, a jewel colour of (1,0,0,1) with a prefab alpha of 0.5 gives
            // (1,0,0,0.5).
            Color color = jewel.color;
            color.a = ps.startColor.a;
            ps.startColor = color;

            // Every read of the jewel's transform and colour above happens before Release is
            // called.
            jewel.Release();
            jewel.isDestroy = true;
        }

        /// <summary>
        /// Adds the "special" prefab as a child of the jewel. Its local position is zeroed, and
        /// SetParent with false keeps that, so it sits on the jewel's origin.
        /// </summary>
        public static void AddSpecial(Jewel jewel)
        {
            GameObject partPref = current.assets.GetPrefab("special");
            GameObject go = GameObject.Instantiate(partPref);
            go.transform.localPosition = Vector3.zero;
            go.transform.SetParent(jewel.transform, false);
        }

        /// <summary>
        /// Shrink-only variant of OnJewelDestroy. It sets the flag first, spawns no particles, does
        /// not call Release and does not finish earlier effects before queueing the 0.2 s shrink.
        /// </summary>
        public static void DestroyJewelDown(Jewel jewel)
        {
            jewel.isDestroy = true;
            EffectProc ef = GetEffectProc(jewel.gameObject);
            ef.AddEffect(new Fx.FxScaleTo(jewel.gameObject, 0.2f)
            {
               to = Vector3.zero 
            });
        }

        /// <summary>
        /// Hint pulse. It moves the object's children to the "JewelUp" sorting layer and scales to
        /// 1.3 and back twice, in four 0.4 s steps totalling 1.6 s. It then returns them to the
        /// "Jewel" layer. DoneEffects is called before the chain is queued, as in the other hint
        /// methods.
        /// </summary>
        public static void ShowHintScale(GameObject go)
        {
            EffectProc ef = GetEffectProc(go);
            ef.DoneEffects();
            ef.AddEffect(new FxChangeSortingLayerChilds(go, 0, "JewelUp") { isNext = true });
            ef.AddEffect(new Fx.FxScaleTo(go, 0.4f)
            {
                to = Vector2.one * 1.3f,
                transitionFunction = Transitions.easeOut
            });            
            ef.AddEffect(new Fx.FxScaleTo(go, 0.4f)
            {
                to = Vector2.one,
                transitionFunction = Transitions.easeIn
            });
            ef.AddEffect(new Fx.FxScaleTo(go, 0.4f)
            {
                to = Vector2.one * 1.3f,
                transitionFunction = Transitions.easeOut
            });
            ef.AddEffect(new Fx.FxScaleTo(go, 0.4f)
            {
                to = Vector2.one,
                transitionFunction = Transitions.easeIn
            });
            ef.AddEffect(new FxChangeSortingLayerChilds(go, 0, "Jewel"));
        }

        /// <summary>
        /// Nudges two jewels toward each other by a fifth of the gap between them. With go1 at
        /// (0,0) and go2 at (1,0), go1 gets (0.2,0) and go2 gets (−0.2,0).
        /// </summary>
        public static void ShowHintMove(GameObject go1, GameObject go2)
        {
            _HintMove(go1, (go2.transform.position - go1.transform.position) * 0.2f);
            _HintMove(go2, (go1.transform.position - go2.transform.position) * 0.2f);
        }

        /// <summary>
        /// Two identical double-taps separated by a 0.7 s empty Effect, 2.7 s in all. Each tap goes
        /// out to pos + dir, back to pos + 0.1·dir, out again and home to pos, in 0.25 s steps.
        /// Every target comes from the local position captured at the start.
        /// </summary>
        static void _HintMove(GameObject go, Vector2 dir)
        {
            Vector2 pos = go.transform.localPosition;
            EffectProc ep = GetEffectProc(go);
            ep.DoneEffects();            
            ep.AddEffect(new Fx.FxMoveTo(go, 0.25f)
            {
                to = pos + dir,
                transitionFunction = Transitions.easeIn,
                isLocal = true
            });
            ep.AddEffect(new Fx.FxMoveTo(go, 0.25f)
            {
                to = pos + dir * 0.1f,
                transitionFunction = Transitions.easeOut,
                isLocal = true
            });
            ep.AddEffect(new Fx.FxMoveTo(go, 0.25f)
            {
                to = pos + dir,
                transitionFunction = Transitions.easeIn,
                isLocal = true
            });
            ep.AddEffect(new Fx.FxMoveTo(go, 0.25f)
            {
                to = pos,
                transitionFunction = Transitions.easeOut,
                isLocal = true
            });

            ep.AddEffect(new Fx.Effect(go, 0.7f));

            ep.AddEffect(new Fx.FxMoveTo(go, 0.25f)
            {
                to = pos + dir,
                transitionFunction = Transitions.easeIn,
                isLocal = true
            });
            ep.AddEffect(new Fx.FxMoveTo(go, 0.25f)
            {
                to = pos + dir * 0.1f,
                transitionFunction = Transitions.easeOut,
                isLocal = true
            });
            ep.AddEffect(new Fx.FxMoveTo(go, 0.25f)
            {
                to = pos + dir,
                transitionFunction = Transitions.easeIn,
                isLocal = true
            });
            ep.AddEffect(new Fx.FxMoveTo(go, 0.25f)
            {
                to = pos,
                transitionFunction = Transitions.easeOut,
                isLocal = true
            });
        }

        /// <summary>
        /// Hint wiggle, run twice with a 0.7 s gap. Each round queues a 1 s sin00 scale to 1.05
        /// flagged isNext, then four 0.25 s rotations to 7°, 0°, −7° and 360°. The last target is
        /// the same orientation as 0°.
        /// </summary>
        public static void ShowHintRotate(GameObject go)
        {
            EffectProc ef = GetEffectProc(go);
            ef.DoneEffects();
            ef.AddEffect(new Fx.FxScaleTo(go, 1f)
            {
               to = Vector3.one * 1.05f,
               isLocal = true,
               isNext = true,
               transitionFunction = Transitions.sin00
            });

            ef.AddEffect(new Fx.FxRotateTo(go, 0.25f) { to = Vector3.forward * 7, isLocal = true });
            ef.AddEffect(new Fx.FxRotateTo(go, 0.25f) { to = Vector3.zero, isLocal = true });
            ef.AddEffect(new Fx.FxRotateTo(go, 0.25f) { to = Vector3.forward * -7, isLocal = true });
            ef.AddEffect(new Fx.FxRotateTo(go, 0.25f) { to = Vector3.forward * 360, isLocal = true });

            ef.AddEffect(new Fx.Effect(go, 0.7f));

            ef.AddEffect(new Fx.FxScaleTo(go, 1f)
            {
                to = Vector3.one * 1.05f,
                isLocal = true,
                isNext = true,
                transitionFunction = Transitions.sin00
            });
            ef.AddEffect(new Fx.FxRotateTo(go, 0.25f) { to = Vector3.forward * 7, isLocal = true });
            ef.AddEffect(new Fx.FxRotateTo(go, 0.25f) { to = Vector3.zero, isLocal = true });
            ef.AddEffect(new Fx.FxRotateTo(go, 0.25f) { to = Vector3.forward * -7, isLocal = true });
            ef.AddEffect(new Fx.FxRotateTo(go, 0.25f) { to = Vector3.forward * 360, isLocal = true });
        }

        /// <summary>
        /// Small hop scaled by distance from y = 3.06. With localPosition.y = 0, delta is 3.06 and
        /// coeff is Lerp(0.2, 1, 0.5) = 0.6. The object then dips 0.03 in 0.04 s, rises to 0.09
        /// above its start in 0.15 s and returns in 0.15 s. Lerp clamps, so coeff is 1 at 6.12 or
        /// more from 3.06 and 0.2 at y = 3.06.
        /// </summary>
        public static void Jump(GameObject go, float coeff = 1)
        {
            var delta = Mathf.Abs(go.transform.localPosition.y - 3.06f);
            coeff = Mathf.Lerp(0.2f, 1, delta / 6.12f);
            EffectProc ef = GetEffectProc(go);
            ef.DoneEffects();

            // All three targets are computed now from the current local position, so the hop ends
            // where the object stood when this method ran.
            ef.AddEffect(new Fx.FxMoveTo(go, 0.04f)
            {
               to = go.transform.localPosition - Vector3.up * 0.05f * coeff,
               transitionFunction = Transitions.linear,
               isLocal = true
            });

            ef.AddEffect(new Fx.FxMoveTo(go, 0.15f)
            {
                to = go.transform.localPosition + Vector3.up * 0.15f * coeff,
                transitionFunction = Transitions.linear,
                isLocal = true
            });

            ef.AddEffect(new Fx.FxMoveTo(go, 0.15f)
            {
                to = go.transform.localPosition,
                transitionFunction = Transitions.linear,
                isLocal = true
            });
        }

        /// <summary>
        /// Arrow bounce in world space: it drops 0.1 in 0.05 s, then bounces back to the original
        /// position over 0.3 s. Both positions are taken at call time, after DoneEffects.
        /// </summary>
        public static void JumpArrow(GameObject go)
        {
            EffectProc ef = GetEffectProc(go);
            ef.DoneEffects();
            ef.AddEffect(new Fx.FxMoveTo(go, 0.05f)
            {
                to = go.transform.position + Vector3.down * 0.1f,
            });

            ef.AddEffect(new Fx.FxMove(go, 0.3f)
            {
                from = go.transform.position + Vector3.down * 0.1f,
                to = go.transform.position,
                transitionFunction = Transitions.easeOutBounce
            });
        }

        /// <summary>
        /// UI bump: anchoredPosition rises 5 units in 0.05 s and comes back in 0.05 s. Both targets
        /// come from the anchored position at call time.
        /// </summary>
        public static void OnChangeReq(GameObject go)
        {
            EffectProc ef = GetEffectProc(go);
            RectTransform rt = go.transform as RectTransform;
            ef.DoneEffects();
            ef.AddEffect(new Fx.UIMoveToFx(go, 0.05f)
            {
                to = rt.anchoredPosition + Vector2.up * 5f,
            });

            ef.AddEffect(new Fx.UIMoveToFx(go, 0.05f)
            {
                to = rt.anchoredPosition
            });
        }

        /// <summary>
        /// Lazy accessor used by every effect method. It returns the object's EffectProc, adding
        /// one on first use, so repeated calls for the same object queue onto the same component.
        /// </summary>
        public static EffectProc GetEffectProc(GameObject go)
        {
            EffectProc ep = go.GetComponent<EffectProc>();
            if (ep == null)
            {
                ep = go.AddComponent<EffectProc>();
            }

            return ep;
        }

        /// <summary>
        /// Unlike GetEffectProc, ClearFx and DoneFx never add a component; an object without a proc
        /// is left alone.
        /// </summary>
        public static void ClearFx(GameObject go)
        {
            EffectProc ep = go.GetComponent<EffectProc>();
            if (ep != null)
            {
                ep.ClearEffects();
            }
        }

        public static void DoneFx(GameObject go)
        {
            EffectProc ep = go.GetComponent<EffectProc>();
            if (ep != null)
            {
                ep.DoneEffects();
            }
        }

        /// <summary>
        /// Star flight from lastDestroyPos. The "shine" child spins to 360° over 2 s, and the star
        /// scales from 0 to 3 in 0.3 s, then holds 0.3 s. A 0.5 s scale back to 1 flagged isNext
        /// and a 0.75 s ease-in move to toPos follow. Then shine is turned off and the star pulses
        /// to 1.2 and back in two 0.1 s steps.
        /// </summary>
        public static void ShowStar(Transform star, Vector3 toPos)
        {
            EffectProc ef = GetEffectProc(star.gameObject);
            // The star is placed at the last destroy point before any effect is queued, so
            // lastDestroyPos must be set beforehand.
            star.position = lastDestroyPos;
            GameObject go = star.gameObject;
            ef.AddEffect(new Fx.FxRotateTo(go, 2f)
            {
                isNext = true,
                targetName = "shine",
                to = Vector3.forward * 360
            });

            ef.AddEffect(new Fx.FxScale(go, 0.3f)
            {
                from = Vector2.zero,
                to = Vector2.one * 3,
                transitionFunction = Transitions.easeOut
            });

            ef.AddEffect(new Fx.Effect(go, 0.3f));

            ef.AddEffect(new Fx.FxScaleTo(go, 0.5f)
            {
                to = Vector2.one * 1,
                isNext = true
            });

            ef.AddEffect(new Fx.FxMoveTo(go, 0.75f)
            {
                to = toPos,
                transitionFunction = Transitions.easeIn
            });

            ef.AddEffect(new Fx.FxTurnActive(go, 0f)
            {
                targetName = "shine",
                active = false,
                isNext = true
            });

            ef.AddEffect(new Fx.FxScaleTo(go, 0.1f)
            {
                to = Vector2.one * 1.2f

            });

            ef.AddEffect(new Fx.FxScaleTo(go, 0.1f)
            {
                to = Vector2.one * 1f

            });
        }

        /// <summary>
        /// Damage projectile from lastDestroyPos to the position of
        /// UICharEnemyAnims.inst.hartAnimator. It follows a randomised spline over 1 s, then its
        /// particles get a 0.5 s FxPartSysTurn with false and the object is destroyed.
        /// </summary>
        public static void Damage()
        {
            GameObject partPref = current.assets.GetPrefab("damage");
            GameObject go = GameObject.Instantiate(partPref);
            go.transform.position = lastDestroyPos;

            EffectProc ef = GetEffectProc(go);
            Vector3 start = lastDestroyPos;
            Vector3 end = UICharEnemyAnims.inst.hartAnimator.transform.position;
            Vector3 diff = end - start;
            // (−y, x) is diff rotated by 90°, normalised into a sideways unit vector. A coin flip
            // picks which side the path bows toward.
            Vector3 dir = new Vector3(-diff.y, diff.x).normalized;
            if(UnityEngine.Random.value > 0.5f)
            {
                dir *= -1;
            }

            // Control points sit at 30, 45, 60 and 75% of the way, pushed sideways by an integer
            // step times 0.12. The integer Random.Range excludes its maximum, so Range(1,5) gives
            // 0.12–0.48 and Range(2,6) gives 0.24–0.60. With diff = (10,0), the second point is 3
            // along x and 0.12–0.48 off the line.
            Vector3[] path = new Vector3[]
            {
                start,
                start + diff * 0.3f + (dir.normalized * UnityEngine.Random.Range(1,5) * 0.12f),
                start + diff * 0.45f + (dir.normalized * UnityEngine.Random.Range(2,6) * 0.12f),
                start + diff * 0.6f + (dir.normalized * UnityEngine.Random.Range(2,6) * 0.12f),
                start + diff * 0.75f + (dir.normalized * UnityEngine.Random.Range(1,5) * 0.12f),
                end
            };

            ef.AddEffect(new Fx.FxMoveSpline(go, 1f)
            {
                points = path,
                transitionFunction = Transitions.easeInOut
            });

            ef.AddEffect(new Fx.FxPartSysTurn(go, 0.5f, false));
            ef.AddEffect(new Fx.FxDestroy(go, 0f));
        }

        /// <summary>
        /// Flying bonus spark. Two FxPlaySound effects with times 0 and 0.45 are queued, the second
        /// defaulting to "bonus_place_bonus_at_field". The prefab then travels to the target in 0.7
        /// s, gets a 0.5 s FxPartSysTurn with false and is destroyed. The parameters run
        /// destination first, source second.
        /// </summary>
        public static void StepToBonus(Vector3 to, Vector3 from, string sfxAtField = "bonus_place_bonus_at_field")
        {
            GameObject partPref = current.assets.GetPrefab("stepToBonus");
            GameObject go = GameObject.Instantiate(partPref);
            EffectProc ef = GetEffectProc(go);
            go.transform.position = from;

            ef.AddEffect(new FxPlaySound(0, "level_complete_rays")
            {
                isNext = true
            });

            ef.AddEffect(new FxPlaySound(0.45f, sfxAtField)
            {
                isNext = true
            });

            ef.AddEffect(new Fx.FxMoveTo(go, 0.7f)
            {
                to = to,
                transitionFunction = Transitions.easeInOut
            });

            ef.AddEffect(new Fx.FxPartSysTurn(go, 0.5f, false));
            ef.AddEffect(new Fx.FxDestroy(go, 0f));
        }

        /// <summary>
        /// Same flight as StepToBonus without sound, using prefab "totemLaser" plus index, so index
        /// 2 looks up "totemLaser2". onComplete is attached to the final FxDestroy effect, so it
        /// belongs to the end of the chain rather than to this call.
        /// </summary>
        public static void TotemLaser(int index, Vector3 start, Vector3 end, Action onComplete)
        {
            GameObject partPref = current.assets.GetPrefab("totemLaser" + index);
            GameObject go = GameObject.Instantiate(partPref);
            EffectProc ef = GetEffectProc(go);
            go.transform.position = start;

            ef.AddEffect(new Fx.FxMoveTo(go, 0.7f)
            {
                to = end,
                transitionFunction = Transitions.easeInOut
            });

            ef.AddEffect(new Fx.FxPartSysTurn(go, 0.5f, false));
            ef.AddEffect(new Fx.FxDestroy(go, 0f)
            {
                onComplete = onComplete
            });
        }

        /// <summary>
        /// Enemy attack. The "grannyAttack" prefab follows a three-point spline through the fixed
        /// world point (−2.4, 2.5). It then gets a 0.5 s particle turn, sends a "Damage" message to
        /// controller, and ends with an FxDestroy of duration 4.
        /// </summary>
        public static void EnemyStep(GameObject controller, Vector2 start, Vector2 end)
        {
            GameObject partPref = current.assets.GetPrefab("grannyAttack");
            GameObject go = GameObject.Instantiate(partPref);
            EffectProc ef = GetEffectProc(go);
            go.transform.position = start;

            // start and end are Vector2, so converting them to Vector3 puts z = 0 in the spline.
            Vector3[] path = new Vector3[] { start, new Vector3(-2.4f, 2.5f), end };

            ef.AddEffect(new Fx.FxMoveSpline(go, 0.7f)
            {
                points = path,
            });

            ef.AddEffect(new Fx.FxPartSysTurn(go, 0.5f, false));
            ef.AddEffect(new Fx.FxMessage(controller, 0, "Damage"));
            ef.AddEffect(new Fx.FxDestroy(go, 4));
        }

        /// <summary>
        /// Same as EnemyStep but with prefab "IndiaManAttack". It adds a 0.5 s empty Effect with no
        /// target at the front and ends with a zero-length FxDestroy.
        /// </summary>
        public static void IndeaManStep(GameObject controller, Vector2 start, Vector2 end)
        {
            GameObject partPref = current.assets.GetPrefab("IndiaManAttack");
            GameObject go = GameObject.Instantiate(partPref);
            EffectProc ef = GetEffectProc(go);
            go.transform.position = start;

            Vector3[] path = new Vector3[] { start, new Vector3(-2.4f, 2.5f), end };

            ef.AddEffect(new Fx.Effect(null, 0.5f));

            ef.AddEffect(new Fx.FxMoveSpline(go, 0.7f)
            {
                points = path,
            });

            ef.AddEffect(new Fx.FxPartSysTurn(go, 0.5f, false));
            ef.AddEffect(new Fx.FxMessage(controller, 0, "Damage"));
            ef.AddEffect(new Fx.FxDestroy(go, 0));
        }

        /// <summary>
        /// Bonus activation visuals. The particle prefab is "bombPS" for Bomb, "bomb2PS" for Bomb2
        /// and "linePS" for every other type. If that prefab is missing nothing is shown, twister
        /// lines included. Lines get a twister, two particles flying to the outermost cells the
        /// algorithm returns, and a ripple through neighbouring rows or columns.
        /// </summary>
        public static void ShowBonusFx(GameField gf, Match3.BonusType bonusType, Match3.Index index)
        {
            GameObject partPrefab = null;

            if (bonusType == BonusType.Bomb)
            {
                partPrefab = current.assets.GetPrefab("bombPS");
            }
            else if (bonusType == BonusType.Bomb2)
            {
                partPrefab = current.assets.GetPrefab("bomb2PS");
            }
            else
            {
                partPrefab = current.assets.GetPrefab("linePS");
            }

            if (partPrefab == null)
            {
                Debug.LogWarning("Bonus not found: " + bonusType.ToString());
                return;
            }

            // IndexToWorldPoint results are used as local positions under gf.transform throughout
            // this method.
            Vector2 start = gf.IndexToWorldPoint(index);

            switch (bonusType)
            {
                case Match3.BonusType.HLine:
                    AddTwisterLine(gf.transform, start, true);
                    CreatePartBonus(partPrefab, gf.transform, start, gf.IndexToWorldPoint(gf.algorithm.GetExtLeftIndex(index)));
                    CreatePartBonus(partPrefab, gf.transform, start, gf.IndexToWorldPoint(gf.algorithm.GetExtRightIndex(index)));
                    AddLineFx(gf, index, Match3.BonusType.HLine);
                    break;
                case Match3.BonusType.VLine:
                    AddTwisterLine(gf.transform, start, false);
                    CreatePartBonus(partPrefab, gf.transform, start, gf.IndexToWorldPoint(gf.algorithm.GetExtDownIndex(index)));
                    CreatePartBonus(partPrefab, gf.transform, start, gf.IndexToWorldPoint(gf.algorithm.GetExtUpIndex(index)));
                    AddLineFx(gf, index, Match3.BonusType.VLine);
                    break;
                case Match3.BonusType.Cross:
                    // Cross combines both lines: an unrotated and a rotated twister, all four edge
                    // particles, and both ripples. The VLine ripple runs first, so cells inside
                    // both bands get AddWaveFx twice, with HLine second.
                    AddTwisterLine(gf.transform, start, false);
                    AddTwisterLine(gf.transform, start, true);

                    CreatePartBonus(partPrefab, gf.transform, start, gf.IndexToWorldPoint(gf.algorithm.GetExtLeftIndex(index)));
                    CreatePartBonus(partPrefab, gf.transform, start, gf.IndexToWorldPoint(gf.algorithm.GetExtRightIndex(index)));

                    AddLineFx(gf, index, Match3.BonusType.VLine);

                    CreatePartBonus(partPrefab, gf.transform, start, gf.IndexToWorldPoint(gf.algorithm.GetExtDownIndex(index)));
                    CreatePartBonus(partPrefab, gf.transform, start, gf.IndexToWorldPoint(gf.algorithm.GetExtUpIndex(index)));

                    AddLineFx(gf, index, Match3.BonusType.HLine);
                    break;
                // Bombs show only the particle prefab at the cell, kept for a 2 s empty Effect and
                // then destroyed. Jewel movement for bombs comes from AddBombFx.
                case BonusType.Bomb:
                case BonusType.Bomb2:
                    GameObject go = GameObject.Instantiate(partPrefab);
                    go.transform.SetParent(gf.transform, false);
                    go.transform.localPosition = start;
                    EffectProc ep = GetEffectProc(go);
                    ep.AddEffect(new Fx.Effect(go, 2f));
                    ep.AddEffect(new Fx.FxDestroy(go, 0f));
                    break;
            }
        }

        /// <summary>
        /// Spawns a "TwisterLine" through Spawner at pos in container space, turned 90° about z
        /// when canRot is true. HLine passes true and VLine false. It lives 1 s and is removed with
        /// FxDestroySpawner, matching how it was created.
        /// </summary>
        static void AddTwisterLine(Transform container, Vector3 pos, bool canRot)
        {
            GameObject go = Spawner.Instantiate("TwisterLine", container);
            go.transform.SetParent(container, false);
            go.transform.localPosition = pos;
            if (canRot) go.transform.localEulerAngles = new Vector3(0, 0, 90);

            EffectProc ep = GetEffectProc(go);
            ep.AddEffect(new Effect(go, 1f));
            ep.AddEffect(new FxDestroySpawner(go, 0f));
        }

        /// <summary>
        /// Ripple around a cleared line. For HLine, rows j−1 and j−2 get a push along Vector3.up,
        /// and rows j+1 and j+2 along Vector3.down. Any other type works on columns i−1 and i−2
        /// (left) and i+1 and i+2 (right). Bands stop at the field edge, and only matchable cells
        /// are touched.
        /// </summary>
        static void AddLineFx(GameField gf, Match3.Index index, BonusType bonusType)
        {
            float waveCoeff = 0;
            float offsetTime = 0.1f;
            int maxAtr = 2;
            Match3.Index curIndex = new Match3.Index();

            Vector2 dir = Vector3.zero;

            if (bonusType == BonusType.HLine)
            {
                waveCoeff = maxAtr;

                curIndex.j = index.j - 1;
                // The loop stops after maxAtr rows or at row 0, whichever comes first; with
                // index.j = 1 only row 0 is visited.
                while (curIndex.j >= 0 && curIndex.j >= index.j - maxAtr)
                {
                    for (curIndex.i = 0; curIndex.i < gf.field.cols; curIndex.i++)
                    {
                        if (gf.field.CanMatchCell(curIndex))
                        {
                            int curItr = gf.field.IndexToItr(curIndex);
                            // waveCoeff is a float, so waveCoeff / maxAtr is 2/2 = 1 for the
                            // nearest row and 1/2 = 0.5 for the next. That gives pushes of 0.1 and
                            // 0.05.
                            dir = Vector3.up * offsetTime * (waveCoeff / maxAtr);
                            AddWaveFx(gf.GetJewel(curItr).gameObject, dir);
                        }
                    }

                    curIndex.j--;
                    waveCoeff--;
                }

                waveCoeff = maxAtr;
                curIndex.j = index.j + 1;
                while (curIndex.j < gf.field.rows && curIndex.j <= index.j + maxAtr)
                {
                    for (curIndex.i = 0; curIndex.i < gf.field.cols; curIndex.i++)
                    {
                        if (gf.field.CanMatchCell(curIndex))
                        {
                            int curItr = gf.field.IndexToItr(curIndex);
                            dir = Vector3.down * offsetTime * (waveCoeff / maxAtr);
                            AddWaveFx(gf.GetJewel(curItr).gameObject, dir);
                        }
                    }

                    curIndex.j++;
                    waveCoeff--;
                }
            }
            else
            {
                // Column mirror of the row case, with the same 0.1 then 0.05 push magnitudes.
                waveCoeff = maxAtr;
                curIndex.i = index.i - 1;
                while (curIndex.i >= 0 && curIndex.i >= index.i - maxAtr)
                {
                    for (curIndex.j = 0; curIndex.j < gf.field.rows; curIndex.j++)
                    {
                        if (gf.field.CanMatchCell(curIndex))
                        {
                            int curItr = gf.field.IndexToItr(curIndex);
                            dir = Vector3.left * offsetTime * (waveCoeff / maxAtr);
                            AddWaveFx(gf.GetJewel(curItr).gameObject, dir);
                        }
                    }

                    curIndex.i--;
                    waveCoeff--;
                }

                waveCoeff = maxAtr;
                curIndex.i = index.i + 1;
                while (curIndex.i < gf.field.cols  && curIndex.i <= index.i + maxAtr)
                {
                    for (curIndex.j = 0; curIndex.j < gf.field.rows; curIndex.j++)
                    {
                        if (gf.field.CanMatchCell(curIndex))
                        {
                            int curItr = gf.field.IndexToItr(curIndex);
                            dir = Vector3.right * offsetTime * (waveCoeff / maxAtr);
                            AddWaveFx(gf.GetJewel(curItr).gameObject, dir);
                        }
                    }

                    curIndex.i++;
                    waveCoeff--;
                }
            }
        }

        /// <summary>
        /// Bomb shockwave over every cell within √6.84 ≈ 2.615 of the centre. Each jewel swells and
        /// is pushed outward. Jewels in the GetNextQuad set that the algorithm can destroy then
        /// collapse into the centre. The others spring back past their cell and then settle on it.
        /// </summary>
        public static void AddBombFx(GameField gf, Match3.Index index, float time, int count = 3)
        {
            List<int> iters = gf.field.GetNextQuad(index, count, -1, null);
            float maxDistance = Mathf.Sqrt(6.84f);
            int centerItr = gf.field.IndexToItr(index);
            Vector2 centerPos = gf.IndexToWorldPoint(index);
            Match3.Index curIndex = null;

            for(int i = 0; i < gf.field.numCells; i++)
            {
                // The centre cell is kept even when it cannot match; other unmatchable cells are
                // skipped.
                if (!gf.field.CanMatchCell(i) && i != centerItr) continue;

                Vector2 pos = gf.IndexToWorldPoint(gf.field.ItrToIndex(i, curIndex));
                Vector2 diff = pos - centerPos;
                if(diff.magnitude > maxDistance) continue;

                // For a cell 1.3075 away, coeffDistance is 0.5, so it is pushed 0.25 outward and
                // scaled to 1 + cos(π/4)·0.6 ≈ 1.42. At the edge of the radius, both the push and
                // the extra scale fall to zero.
                float coeffDistance = Mathf.Clamp01(diff.magnitude / maxDistance);
                Vector2 dir = diff.normalized * (1 - coeffDistance) * 0.5f;
                float coeffScale = 1 + Mathf.Cos(1.5707964f * coeffDistance) * 0.6f;

                // The centre's diff is zero, so its push is zero and its scale is fixed at 1.75.
                if (centerItr == i) coeffScale = 1.75f;

                var jewel = gf.GetJewel(i);

                // Unity's bool conversion also skips jewels whose object has been destroyed, and
                // jewels already flagged isDestroy are left alone.
                if (!jewel || jewel.isDestroy) continue;

                GameObject go = jewel.gameObject;
                EffectProc ef = GetEffectProc(go);
                ef.ClearEffects();
                ef.AddEffect(new Fx.FxScaleTo(go, time)
                {
                    to = Vector3.one * coeffScale,
                    transitionFunction = Transitions.sin00,
                    isNext = true
                });

                ef.AddEffect(new Fx.FxMoveTo(go, time)
                {
                    to = pos + dir,
                    transitionFunction = Transitions.sin00,
                    isLocal = true
                });

                // Jewels to be destroyed shrink to zero while moving to centerPos, both over
                // 0.6·time. Survivors overshoot to pos − dir/2 and settle on pos in two 0.3·time
                // steps. Those targets are cell positions, so each survivor ends on its grid cell.
                if (iters.Contains(i) && gf.algorithm.CanDestroyJewel(i))
                {
                    ef.AddEffect(new Fx.FxScaleTo(go, time * 0.6f)
                    {
                        to = Vector3.zero,
                        isNext = true
                    });

                    ef.AddEffect(new Fx.FxMoveTo(go, time * 0.6f)
                    {
                        to = centerPos,
                        isLocal = true
                    });
                }
                else
                {
                    ef.AddEffect(new Fx.FxMoveTo(go, time * 0.3f)
                    {
                        to = pos - dir * 0.5f,
                        isLocal = true,
                        transitionFunction = Transitions.easeOut
                    });

                    ef.AddEffect(new Fx.FxMoveTo(go, time * 0.3f)
                    {
                        to = pos,
                        isLocal = true
                    });
                }
            }
        }

        /// <summary>
        /// Push-and-return used by AddLineFx. It queues a sin00 scale to scale (1 by default)
        /// flagged isNext and a move to start + force over time. Then come a recoil to start −
        /// force/2 and a return to start, each in 0.3·time. start is read after DoneEffects, so the
        /// jewel ends where it stood then.
        /// </summary>
        static void AddWaveFx(GameObject go, Vector2 force, float scale = 1, float time = 0.5f)
        {
            EffectProc ep = GetEffectProc(go);
            ep.DoneEffects();

            ep.AddEffect(new Fx.FxScaleTo(go, time)
            {
                to = Vector3.one * scale,
                transitionFunction = Transitions.sin00,
                isNext = true
            });

            Vector2 start = go.transform.localPosition;

            ep.AddEffect(new Fx.FxMoveTo(go, time)
            {
                to = start + force,
                transitionFunction = Transitions.sin00,
                isLocal = true
            });

            ep.AddEffect(new Fx.FxMoveTo(go, time * 0.3f)
            {
                to = start - force * 0.5f,
                isLocal = true,
                transitionFunction = Transitions.easeOut
            });

            ep.AddEffect(new Fx.FxMoveTo(go, time * 0.3f)
            {
                to = start,
                isLocal = true
            });
        }

        /// <summary>
        /// Flying line particle. time = distance / 4 × 0.3, so a 4-unit flight takes 0.3 s and a
        /// 2-unit one 0.15 s, a steady 13.3 units per second. It then pauses 0.05 s, gets a 0.7 s
        /// FxPartSysTurn with false and is destroyed. The instance is returned, but ShowBonusFx
        /// does not use it.
        /// </summary>
        static GameObject CreatePartBonus(GameObject Prefab, Transform parent, Vector2 pos, Vector2 end)
        {
            GameObject go = GameObject.Instantiate(Prefab);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = pos;
            float time = (Vector2.Distance(pos, end) / 4f) * 0.3f;

            EffectProc ep = GetEffectProc(go);
            ep.AddEffect(new Fx.FxMoveTo(go, time)
            {
                to = end,
                isLocal = true
            });

            ep.AddEffect(new Fx.Effect(go, 0.05f));
            ep.AddEffect(new Fx.FxPartSysTurn(go, 0.7f, false));
            ep.AddEffect(new Fx.FxDestroy(go, 0f));

            return go;
        }

        /// <summary>
        /// Moves the "firework" prefab straight up from start to y = 2.3 in 1 s with ease-in,
        /// keeping x and setting z to 0. It then applies FxTurnActive to the "sprite" target, waits
        /// 1 s and destroys the object. Returns that burst point.
        /// </summary>
        public static Vector3 Firework(Vector3 start)
        {
            GameObject partPref = current.assets.GetPrefab("firework");
            GameObject go = GameObject.Instantiate(partPref);
            EffectProc ef = GetEffectProc(go);
            go.transform.position = start;

            Vector3 end = new Vector3(start.x, 2.3f, 0);
            ef.AddEffect(new Fx.FxMove(go, 1f)
            {
                from = start,
                to = end,
                transitionFunction = Transitions.easeIn
            });

            ef.AddEffect(new Fx.FxTurnActive(go, 0)
            {
                targetName = "sprite"
            });

            ef.AddEffect(new Fx.Effect(go, 1));
            ef.AddEffect(new Fx.FxDestroy(go, 0f));

            return end;
        }

        /// <summary>
        /// Spark flying from start to end along a wavy spline over timeMove, then a 0.5 s particle
        /// turn and destruction.
        /// </summary>
        public static void FireworkPart(Vector3 start, Vector3 end, float timeMove)
        {
            GameObject partPref = current.assets.GetPrefab("fireworkPart");
            GameObject go = GameObject.Instantiate(partPref);
            EffectProc ef = GetEffectProc(go);
            go.transform.position = start;

            Vector3 startToEnd = end - start;
            Vector3 dir = new Vector3(-startToEnd.y, startToEnd.x).normalized;
            Vector3 dir2 = new Vector3(startToEnd.y, -startToEnd.x).normalized;

            int minParts = 1;
            // One interior point per 0.3 units, then randomised. A 1.6-unit flight gives 5, and
            // the integer Random.Range(1, 5) picks 1–4. Below 0.3 units numParts is 0, Range(0, 1)
            // returns 0, and the path is a straight two-point line.
            int numParts = (int)((startToEnd.magnitude) / 0.3f);
            numParts = UnityEngine.Random.Range(Mathf.Min(minParts, numParts), Mathf.Max(minParts, numParts));

            Vector3[] path = new Vector3[numParts + 2];
            path[0] = start;
            path[numParts + 1] = end;

            // Interior points sit at t = i/(n+1) on the straight line, offset sideways by
            // (1−t)·0.1. The offset alternates dir2 on odd i and dir on even i, so the wiggle
            // shrinks toward the end. For n = 3 the offsets are 0.075, 0.05 and 0.025.
            for (int i = 1; i < numParts + 1; i++)
            {
                float t = (float)i / (numParts + 1);
                path[i] = start + startToEnd * t + (i % 2 == 0 ? dir : dir2) * (1 - t) * 0.1f;
            }

            ef.AddEffect(new Fx.FxMoveSpline(go, timeMove)
            {
                points = path,
            });

            ef.AddEffect(new Fx.FxPartSysTurn(go, 0.5f, false));
            ef.AddEffect(new Fx.FxDestroy(go, 0));
        }

        /// <summary>
        /// Partial damage on a tile made of child pieces. The sound always plays, but only Backing
        /// and Freeze2 animate. One random child falls away, while every other child gets a small
        /// rotation and a 0.02 shift.
        /// </summary>
        public static void DamageTile(GameObject go, CellFlag type)
        {
            GameSfx.DamageTile(type);

            EffectProc ef = GetEffectProc(go);
            float time = 3f;
            

            switch (type)
            {
                case CellFlag.Backing:
                case CellFlag.Freeze2:
                    // With no children, Range(0, 0) returns 0 and the loop below does nothing.
                    int rand = UnityEngine.Random.Range(0, go.transform.childCount);
                    int idx = 0;

                    foreach(Transform ch in go.transform)
                    {
                        // A child that has any child of its own counts as having a shadow. It gets
                        // an FxTurnActive on the "shadow" target, and its first child's sorting
                        // order is set to 0 while the piece's is set to 1.
                        bool hasShadow = ch.gameObject.transform.childCount > 0;

                        if (idx == rand)
                        {
                            if (hasShadow)
                            {
                                ef.AddEffect(new Fx.FxTurnActive(ch.gameObject, 0)
                                {
                                    active = true,
                                    targetName = "shadow",
                                    isNext = true
                                });
                            }

                            // The falling piece spins to a random angle within ±180° and moves to
                            // the "Fx" sorting layer. It falls under FxGravity with x force in
                            // −1..1 and y in 1..2, and ends with an FxDestroy of 3 s.
                            ef.AddEffect(new Fx.FxRotateTo(ch.gameObject, time)
                            {
                                to = Vector3.forward * UnityEngine.Random.Range(-180f, 180f),
                                isNext = true
                            });

                            ef.AddEffect(new Fx.FxChangeSortingLayerChilds(ch.gameObject, 0, "Fx")
                            {
                                isNext = true
                            });

                            ef.AddEffect(new Fx.FxGravity(ch.gameObject, time)
                            {
                                force = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(1f, 2f)),
                                isNext = true
                            });

                            ef.AddEffect(new Fx.FxChangeSortingOrder(ch.gameObject, 0, 1)
                            {
                                isNext = true
                            });

                            if (hasShadow)
                            {
                                ef.AddEffect(new Fx.FxChangeSortingOrder(ch.gameObject.transform.GetChild(0).gameObject, 0, 0)
                                {
                                    isNext = true
                                });
                            }

                            ef.AddEffect(new Fx.FxDestroy(ch.gameObject, time)
                            {
                                isNext = true
                            });
                        }
                        else
                        {
                            if (hasShadow)
                            {
                                ef.AddEffect(new Fx.FxTurnActive(ch.gameObject, 0)
                                {
                                    active = true,
                                    targetName = "shadow",
                                    isNext = true
                                });
                            }

                            ef.AddEffect(new Fx.FxRotateTo(ch.gameObject, 0.1f)
                            {
                                to = Vector3.forward * UnityEngine.Random.Range(-7f, 7f),
                                isNext = true
                            });

                            // Nudge direction by the child's place in iteration order: 0 is
                            // (−1,1), 1 is (1,1), 2 is (1,−1) and 3 is (−1,−1). Any later child
                            // keeps (−1,1). After normalising and scaling by 0.02, each axis moves
                            // about 0.0141.
                            Vector3 dir = new Vector3(-1, 1, 0);
                            switch (idx)
                            {
                                case 1:
                                    dir = new Vector3(1, 1, 0);
                                    break;
                                case 2:
                                    dir = new Vector3(1, -1, 0);
                                    break;
                                case 3:
                                    dir = new Vector3(-1, -1, 0);
                                    break;
                            }

                            dir.Normalize();
                            dir *= 0.02f;

                            ef.AddEffect(new Fx.FxMoveTo(ch.gameObject, 0.1f)
                            {
                                to = ch.transform.localPosition + dir,
                                isLocal = true,
                                isNext = true
                            });
                        }

                        idx++;
                    }

                    // All these effects sit on the tile's proc, not on the children's, and the
                    // zero-time update runs once before the method returns.
                    ef.UpdateEffects(0);
                    break;
            }
        }

        /// <summary>
        /// Brick hit. A clone of the jewel is made under the same parent and set to the current hp
        /// through TurnCurr. The clone moves to the "Fx" layer, spins, falls and is destroyed; the
        /// original is not changed here. Only hp == 3 gets a random upward force; other values use
        /// FxGravity's default.
        /// </summary>
        public static void DamageBrick(Jewel jewel)
        {
            int hp = jewel.GetComponent<Match3.HPTile>().hp;
            Jewel  copy = GameObject.Instantiate(jewel);
            copy.transform.SetParent(jewel.transform.parent, false);

            copy.GetComponent<Match3.HPTile>().TurnCurr(hp);

            GameObject go = copy.gameObject;

            EffectProc ef = GetEffectProc(go);

            ef.AddEffect(new Fx.FxChangeSortingLayerChilds(go, 0, "Fx")
            {
                isNext = true
            });

            ef.AddEffect(new Fx.FxRotateTo(go, 3)
            {
                to = Vector3.forward * UnityEngine.Random.Range(-180f, 180f),
                isNext = true
            });

            if (hp == 3)
            {
                ef.AddEffect(new Fx.FxGravity(go, 3)
                {
                    force = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(1f, 2f))
                });
            }
            else
            {
                ef.AddEffect(new Fx.FxGravity(go, 3));
            }

            ef.AddEffect(new Fx.FxDestroy(go, 0f));
            GameSfx.DestroyTile(CellFlag.Brick);
        }

        /// <summary>
        /// Final destruction of a tile's visual, always playing the sound first. Backing, Backing2
        /// and Freeze2 scatter every child piece the way DamageTile scatters one, then queue a 3 s
        /// FxDestroy on the whole tile. Freeze and Stone spin and drop as one piece before being
        /// destroyed. Any other type is destroyed at once.
        /// </summary>
        public static void DestroyTile(GameObject go, CellFlag type)
        {
            GameSfx.DestroyTile(type);

            EffectProc ef = GetEffectProc(go);
            float time = 3f;

            switch (type)
            {
                case CellFlag.Backing:
                case CellFlag.Backing2:
                case CellFlag.Freeze2:
                    // ClearEffects runs on the tile's proc, the same proc DamageTile queues onto,
                    // before the scatter chain is added.
                    ef.ClearEffects();

                    foreach(Transform ch in go.transform)
                    {
                        bool hasShadow = ch.gameObject.transform.childCount > 0;

                        if(hasShadow)
                        {
                            ef.AddEffect(new Fx.FxTurnActive(ch.gameObject, 0)
                            {
                                active = true,
                                targetName = "shadow",
                                isNext = true
                            });
                        }

                        

                        ef.AddEffect(new Fx.FxRotateTo(ch.gameObject, time)
                        {
                            to = Vector3.forward * UnityEngine.Random.Range(-180f, 180f),
                            isNext = true
                        });

                        ef.AddEffect(new Fx.FxChangeSortingLayerChilds(ch.gameObject, 0, "Fx")
                        {
                            isNext = true
                        });

                        ef.AddEffect(new Fx.FxGravity(ch.gameObject, time)
                        {
                            force = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(1f, 2f)),
                            isNext = true
                        });

                        ef.AddEffect(new Fx.FxChangeSortingOrder(ch.gameObject, 0, 1)
                        {
                            isNext = true
                        });

                        if (hasShadow)
                        {
                            ef.AddEffect(new Fx.FxChangeSortingOrder(ch.gameObject.transform.GetChild(0).gameObject, 0, 0)
                            {
                                isNext = true
                            });
                        }
                    }

                    ef.AddEffect(new Fx.FxDestroy(go, time)
                    {
                        isNext = true
                    });
                    break;
                case CellFlag.Freeze:
                case CellFlag.Stone:
                    ef.AddEffect(new Fx.FxRotateTo(go, time)
                    {
                        to = Vector3.forward * UnityEngine.Random.Range(-180f, 180f),
                        isNext = true
                    });

                    ef.AddEffect(new Fx.FxChangeSortingLayerChilds(go, 0, "Fx")
                    {
                        isNext = true
                    });

                    ef.AddEffect(new Fx.FxGravity(go, time)
                    {
                        force = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(1f, 2f))
                    });

                    ef.AddEffect(new Fx.FxDestroy(go, 0f));
                    break;
                default:
                    GameObject.Destroy(go);
                    break;
            }
        }

        /// <summary>
        /// Sweeping highlight along the board's anti-diagonals. It uses the "endSelect" prefab as
        /// the template, or the field's jewelSelect object when that prefab is missing.
        /// </summary>
        public static void DiagonalSelectFX(GameField gf)
        {
            GameObject Prefab = current.assets.GetPrefab("endSelect");
            if (Prefab == null) Prefab = gf.jewelSelect.gameObject;

            float start = 0;
            float part = 0.05f;

            Match3.Index fxIndex = new Match3.Index();
            Match3.Index curIndex = new Match3.Index();

            // The first pass walks along row 0 over columns 0…cols−1. The second pass walks down the
            // last column from row 1. Together they give every anti-diagonal one start cell, and
            // each is delayed 0.05 s after the one before.
            for(fxIndex.i = 0; fxIndex.i < gf.field.cols; fxIndex.i++)
            {
                // _SelectFX advances the Index it is given, so it gets a copy and fxIndex keeps
                // the sweep position.
                curIndex.CopyFrom(fxIndex);
                _SelectFX(gf, Prefab, start, curIndex);
                start += part;

                fxIndex.j = 0;
            }

            fxIndex.j = 1;
            fxIndex.i = gf.field.cols - 1;
            for(; fxIndex.j < gf.field.rows; fxIndex.j++)
            {
                curIndex.CopyFrom(fxIndex);
                _SelectFX(gf, Prefab, start, curIndex);
                start += part;

                fxIndex.i = gf.field.cols - 1;
            }
        }

        /// <summary>
        /// Walks one anti-diagonal by i−1, j+1 until it leaves the field, skipping box cells and
        /// cells of negative type. Skipped cells still advance the walk, and all cells on a
        /// diagonal share one delay. On a 3×3 field the start cells are (0,0), (1,0), (2,0), (2,1)
        /// and (2,2), at 0 to 0.2 s. The diagonal from (2,0) covers (2,0), (1,1) and (0,2).
        /// </summary>
        static void _SelectFX(GameField gf, GameObject Prefab, float timeFX, Match3.Index fxIndex)
        {
            while (fxIndex.i >= 0 && fxIndex.j < gf.field.rows)
            {
                if (gf.field.IsBox(fxIndex) || gf.field.GetType(fxIndex) < 0)
                {
                    fxIndex.i--;
                    fxIndex.j++;
                    continue;
                }

                GameObject go = GameObject.Instantiate(Prefab);
                // Instantiate copies the template's active state, so the clone is activated
                // explicitly whatever the template's state is.
                go.SetActive(true);
                go.transform.SetParent(gf.transform, false);
                go.transform.localPosition = gf.IndexToWorldPoint(fxIndex);
                EffectProc ef = GetEffectProc(go);
                // Each highlight queues FxSpriteFade with 0 s and false, waits timeFX, fades 0.1 s
                // with true and 0.1 s with false, then is destroyed. The zero-time update runs
                // once right after queueing.
                ef.AddEffect(new Fx.FxSpriteFade(go, 0, false));
                ef.AddEffect(new Fx.Effect(go, timeFX));
                ef.AddEffect(new Fx.FxSpriteFade(go, 0.1f, true));
                ef.AddEffect(new Fx.FxSpriteFade(go, 0.1f, false));
                ef.AddEffect(new Fx.FxDestroy(go, 0f));
                ef.UpdateEffects(0);

                fxIndex.i--;
                fxIndex.j++;
            }
        }

        /// <summary>
        /// Collect flight for an existing object. It is activated, spins to 360° in 0.3 s, shrinks
        /// from 1.5 to 1 in 0.5 s, and moves from pos to its current position in 1 s with ease-out.
        /// A "partFly" trail is attached as a child.
        /// </summary>
        public static void PartFlyTo(GameObject go, Vector3 pos)
        {
            go.SetActive(true);
            EffectProc ef = GetEffectProc(go);
            ef.AddEffect(new Fx.FxRotateTo(go, 0.3f)
            {
                to = Vector3.forward * 360,
            });

            ef.AddEffect(new Fx.FxScale(go, 0.5f)
            {
                from = Vector3.one * 1.5f,
                to = Vector3.one,
                isNext = true
            });

            // The destination is read from transform.position while this effect is built, before
            // the object is moved to pos below. Reversing these steps would make the flight start
            // and end at pos.
            ef.AddEffect(new Fx.FxMove(go, 1f)
            {
                from = pos,
                to = go.transform.position,
                transitionFunction = Transitions.easeOut
            });
            
            // Scale and position are set to the effects' starting values of 1.5 and pos.
            go.transform.localScale = Vector3.one * 1.5f;
            go.transform.position = pos;

            GameObject pref = current.assets.GetPrefab("partFly");
            GameObject bgo = GameObject.Instantiate(pref);
            bgo.transform.position = Vector3.zero;
            bgo.transform.SetParent(go.transform, false);
        }

        /// <summary>
        /// Pushes matchable cells away from the nearest collected cell. For each cell not in iters,
        /// it finds the closest iters cell. Within √6.84 ≈ 2.615, coeffDistance is 1 − d/2.615,
        /// giving a sin00 swell to 1 + 0.2·coeffDistance, a push of 0.2·coeffDistance, a recoil and
        /// a return. At d = 1.3075 that is a 1.1 swell and a 0.1 push.
        /// </summary>
        public static void CollectBonusJewel(List<int> iters, GameField gf)
        {
            float coeff = 0.2f;
            float time = 0.5f;
            float maxDistance = Mathf.Sqrt(6.84f);
            Match3.Index curIndex = new Match3.Index();

            for (int i = 0; i < gf.field.numCells; i++)
            {
                if (iters.Contains(i)) continue;
                if (!gf.field.CanMatchCell(i)) continue;

                Vector2 pos = gf.IndexToWorldPoint(gf.field.ItrToIndex(i, curIndex));
                Vector2 target = Vector2.zero;
                // With an empty iters, target stays at Vector2.zero, so distances are measured
                // from that point.
                float targetDist = float.MaxValue;

                foreach (int targetIndex in iters)
                {
                    Vector2 targetPos = gf.IndexToWorldPoint(gf.field.ItrToIndex(targetIndex, curIndex));
                    float tDist = Vector2.Distance(targetPos, pos);
                    if (targetDist > tDist)
                    {
                        target = targetPos;
                        targetDist = tDist;
                    }
                }

                float dist = Vector2.Distance(target, pos);
                if (dist > maxDistance)
                {
                    continue;
                }

                Vector2 diff = pos - target;
                float coeffDistance = 1 - Mathf.Clamp01(diff.magnitude / maxDistance);
                if (gf.GetJewel(i) != null)
                {
                    GameObject go = gf.GetJewel(i).gameObject;
                    EffectProc ef = GetEffectProc(go);
                    ef.DoneEffects();

                    Vector2 dir = diff.normalized * coeffDistance * coeff;
                    // From here pos is the jewel's actual local position, so the bounce is
                    // relative to where the jewel is, not to its cell.
                    pos = go.transform.localPosition;

                    ef.AddEffect(new Fx.FxScaleTo(go, time)
                    {
                        to = Vector2.one * (1 + coeffDistance * coeff),
                        transitionFunction = Transitions.sin00,
                        isNext = true
                    });

                    ef.AddEffect(new Fx.FxMoveTo(go, time)
                    {
                        to = pos + dir,
                        transitionFunction = Transitions.sin00,
                        isLocal = true
                    });

                    ef.AddEffect(new Fx.FxMoveTo(go, time * 0.3f)
                    {
                        to = pos - dir * 0.5f,
                        isLocal = true,
                        transitionFunction = Transitions.easeOut
                    });

                    ef.AddEffect(new Fx.FxMoveTo(go, time * 0.3f)
                    {
                        to = pos,
                        isLocal = true
                    });
                }
            }
        }
        /// <summary>
        /// Selection feedback. The chosen jewel scales to 1.25, 0.95 and 1 in three 0.2 s steps.
        /// Matchable neighbours within maxDistance ripple outward and back, nearer ones further.
        /// </summary>
        public static void SelectJewel(int curItr, GameField gf)
        {
            GameObject go = gf.GetJewel(curItr).gameObject;
            EffectProc ef = GetEffectProc(go);
            ef.DoneEffects();
            ef.AddEffect(new Fx.FxScaleTo(go, 0.2f)
            {
                to = Vector3.one * 1.25f,
                transitionFunction = Transitions.easeOut
            });

            ef.AddEffect(new Fx.FxScaleTo(go, 0.2f)
            {
                to = Vector3.one * 0.95f,
                transitionFunction = Transitions.linear
            });

            ef.AddEffect(new Fx.FxScaleTo(go, 0.2f)
            {
                to = Vector3.one,
                transitionFunction = Transitions.easeIn
            });

            float moveMaxOffset = 0.1275f;
            // time is 0.175 s, so the ripple steps last 0.1225 s outward, 0.2275 s to the opposite
            // side and 0.105 s home.
            float time = 0.35f / 2f;
            // The radius grows with the square root of QUAD_SIZE times the column count.
            float maxDistance = Mathf.Sqrt(GameField.QUAD_SIZE * gf.field.cols * 4) / 3f;
            Match3.Index centerIndex = gf.field.ItrToIndex(curItr);
            Vector2 centerPos = gf.IndexToWorldPoint(centerIndex);
            Match3.Index curIndex = centerIndex;

            for (int i = 0; i < gf.field.numCells; i++)
            {
                if (curItr == i || !gf.field.CanMatchCell(i))
                {
                    continue;
                }

                Vector2 pos = gf.IndexToWorldPoint(gf.field.ItrToIndex(i, curIndex));
                if (Vector2.Distance(pos, centerPos) > maxDistance)
                {
                    continue;
                }

                Vector2 diff = pos - centerPos;
                // At half the radius, coeffDistance is 0.5, giving an outward offset of 0.06375.
                // The jewel then swings to 0.03825 on the other side of its position.
                float coeffDistance = 1 - Mathf.Clamp01(diff.magnitude / maxDistance);
                go = gf.GetJewel(i).gameObject;
                ef = GetEffectProc(go);
                ef.DoneEffects();

                Vector2 dir = diff.normalized * coeffDistance * moveMaxOffset;
                pos = go.transform.localPosition;

                ef.AddEffect(new Fx.FxMoveTo(go, time * .7f)
                {
                    to = pos + dir,
                    isLocal = true,
                    transitionFunction = Transitions.easeOut
                });

                ef.AddEffect(new Fx.FxMoveTo(go, time * 1.3f)
                {
                    to = pos + dir * -0.6f,
                    isLocal = true,
                    transitionFunction = Transitions.linear
                });

                ef.AddEffect(new Fx.FxMoveTo(go, time * 0.6f)
                {
                    to = pos,
                    isLocal = true,
                    transitionFunction = Transitions.linear
                });
            }
        }

        /// <summary>
        /// Flies an existing object from lastDestroyPos to its current position, then destroys it.
        /// Duration is the planar distance over 6, capped at 1 s: 3 units take 0.5 s and 9 units
        /// take 1 s.
        /// </summary>
        public static void ReqFlyTo(GameObject go)
        {
            go.SetActive(true);
            EffectProc ef = GetEffectProc(go);
            Vector3 from = lastDestroyPos;
            Vector3 to = go.transform.position;

            ef.AddEffect(new Fx.FxMove(go, Mathf.Min(Vector2.Distance(from, to) / 6f, 1f))
            {
                from = from,
                to = to,
                transitionFunction = Transitions.easeIn
            });
            
            ef.AddEffect(new Fx.FxDestroy(go, 0f));
            // The object is moved only after to was captured above, so the destination stays its
            // original position.
            go.transform.position = lastDestroyPos;
        }

        /// <summary>
        /// Key pickup flight with the "Jewel7" prefab. Only the first SpriteRenderer found in its
        /// hierarchy goes on the "UI_over" layer. It spins to 360° in 0.3 s, shrinks from 1 to 0.5
        /// in 0.5 s, moves from start to end in 1 s with ease-out and is destroyed. A "partFly"
        /// trail is parented to it.
        /// </summary>
        public static void KeyFlyTo(Vector3 start, Vector3 end)
        {
            GameObject pref = current.assets.GetPrefab("Jewel7");
            GameObject go = GameObject.Instantiate(pref);
            go.transform.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "UI_over";
            go.transform.position = start;
            EffectProc ef = GetEffectProc(go);
            ef.AddEffect(new Fx.FxRotateTo(go, 0.3f)
            {
                to = Vector3.forward * 360,
            });

            ef.AddEffect(new Fx.FxScale(go, 0.5f)
            {
                from = Vector3.one,
                to = Vector3.one * 0.5f,
                isNext = true
            });

            ef.AddEffect(new Fx.FxMove(go, 1f)
            {
                from = start,
                to = end,
                transitionFunction = Transitions.easeOut
            });
            
            ef.AddEffect(new Fx.FxDestroy(go, 0f));

            pref = current.assets.GetPrefab("partFly");
            GameObject bgo = GameObject.Instantiate(pref);
            
            bgo.transform.position = Vector3.zero;
            bgo.transform.SetParent(go.transform, false);
        }

        /// <summary>
        /// Throws an object off the board. After ClearEffects, it rotates to a random angle in
        /// ±180° and scales to a random 0.7–1.3 over timeFX, both flagged isNext. Then FxGravity
        /// applies an x force in −3..3 and y in 1..5. bounsX is 3 in Portrait, 4 in iPadPortrait
        /// and 0 in any other orientation.
        /// </summary>
        public static void Spill(GameObject go, float timeFX)
        {
            EffectProc ef = GetEffectProc(go);
            ef.ClearEffects();
            ef.AddEffect(new Fx.FxRotateTo(go, timeFX) { to = Vector3.forward * UnityEngine.Random.Range(-180f, 180f), isNext = true, isLocal = true });
            ef.AddEffect(new Fx.FxScaleTo(go, timeFX) { to = Vector2.one * UnityEngine.Random.Range(0.7f, 1.3f), isNext = true, isLocal = true });
            float offset = 0f;
            switch(ScreenOrientationsController.curScreenOrientation)
            {
                case ScreenOrient.Portrait:
                    offset = 3f;
                    break;
                case ScreenOrient.iPadPortrait:
                    offset = 4f;
                    break;
            }

            ef.AddEffect(new Fx.FxGravity(go, timeFX) {
                force = new Vector2(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(1f, 5f)),
                bounsX = offset
                });
        }
    }
}
