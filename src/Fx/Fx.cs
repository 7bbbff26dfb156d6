/*
 * Effect subclasses that animate their target. Most of them mix a from/to value by the base
 * class's coef and write the result each Update to a transform, renderer, material, audio source
 * or animator. Others act once, in Start or in OnComplete. The "To" variants read the target's
 * current value into from at Start, so the caller only sets to. FxContainer resets its child
 * effects and queues them on the EffectProc of its own GameObject, once or again on each cycle, as
 * its loopType selects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Fx {
    public class FxFromToInt: Effect {
        public int from = 0;
        public int to = 0;

        public FxFromToInt(GameObject go, float time) : base(go, time) {
        }

        public int curValue {
            // The cast truncates toward zero. From 0 to 10 at coef 0.55 gives 5.5, which becomes
            // 5. From 0 to -10 gives -5.5, which becomes -5.
            get { return (int)(from + (to - from) * coef); }
        }

    }

    public class FxFromToFloat: Effect {
        public float from = 0.0f;
        public float to = 0.0f;

        public FxFromToFloat(GameObject go, float time) : base(go, time) {
        }

        public float curValue {
            get { return from + (to - from) * coef; }
        }
    }

    public class FxFromToVector3: Effect {
        public Vector3 from = Vector3.zero;
        public Vector3 to = Vector3.zero;

        public FxFromToVector3(GameObject go, float time) : base(go, time) {
        }

        public Vector3 curValue {
            get { return from + (to - from) * coef; }
        }
    }

    public class FxTransform: FxFromToVector3 {
        public Transform targetTransform {
            get;
            private set;
        }

        public bool isLocal = false;

        public FxTransform(GameObject go, float time) : base(go, time) {
        }

        /// <summary>
        /// targetTransform stays null when there is no target. Subclasses check for that before
        /// they write.
        /// </summary>
        override protected void Start() {
            base.Start();

            if (target != null)
                targetTransform = target.transform;
        }
    }

    public class FxMove: FxTransform {
        public FxMove(GameObject go, float time) : base(go, time) {
        }

        override public void Update(float dt) {
            base.Update(dt);

            if (targetTransform == null)
                return;

            if (isLocal)
                targetTransform.localPosition = curValue;
            else
                targetTransform.position = curValue;
        }
    }

    public class FxMoveTo: FxMove {
        public FxMoveTo(GameObject go, float time) : base(go, time) {
        }

        /// <summary>
        /// from is taken at Start, not at construction, so the move begins wherever the object
        /// stands when the effect starts running.
        /// </summary>
        override protected void Start() {
            base.Start();
            if (targetTransform) {
                if (isLocal)
                    from = targetTransform.localPosition;
                else
                    from = targetTransform.position;
            }
        }
    }

    public class FxScale: FxTransform {
        /// <summary>
        /// Both ends start at unit scale. The value always goes to localScale, whatever isLocal
        /// says.
        /// </summary>
        public FxScale(GameObject go, float time) : base(go, time) {
            from = Vector3.one;
            to = Vector3.one;
        }

        override public void Update(float dt) {
            base.Update(dt);
            if (targetTransform) {
                targetTransform.localScale = curValue;
            }
        }
    }

    public class FxScaleTo: FxScale {
        public FxScaleTo(GameObject go, float time) : base(go, time) {
        }

        override protected void Start() {
            base.Start();
            if (targetTransform) {
                from = targetTransform.localScale;
            }
        }
    }

    public class FxRotate: FxTransform {

        public FxRotate(GameObject go, float time) : base(go, time) {
        }

        /// <summary>
        /// Euler angles are mixed component by component. From (0,350,0) to (0,10,0) turns 340
        /// degrees backward rather than 20 forward.
        /// </summary>
        override public void Update(float dt) {
            base.Update(dt);

            if (targetTransform == null)
                return;

            if (isLocal)
                targetTransform.localEulerAngles = curValue;
            else
                targetTransform.eulerAngles = curValue;
        }
    }

    public class FxRotateTo: FxRotate {
        public FxRotateTo(GameObject go, float time) : base(go, time) {
        }

        /// <summary>
        /// Unity returns Euler angles in the 0 to 360 range, so a rotation set to -10 is read back
        /// here as 350.
        /// </summary>
        override protected void Start() {
            base.Start();
            if (targetTransform) {
                if (isLocal)
                    from = targetTransform.localEulerAngles;
                else
                    from = targetTransform.eulerAngles;
            }
        }
    }

	public class FxDestroy: Effect {

		public FxDestroy(GameObject go, float time) : base(go, time) {
		}

		override protected void OnComplete() {
			base.OnComplete();
			// The target is destroyed when the effect completes, not when it starts.
			GameObject.Destroy(target);
		}
	}

	public class FxDestroySpawner: Effect {

		public FxDestroySpawner(GameObject go, float time) : base(go, time) {
		}

		override protected void OnComplete() {
			base.OnComplete();
			// Disposal goes to Spawner.Destroy instead of GameObject.Destroy.
			Spawner.Destroy(target);
		}
	}


	public class FxMessage: Effect {
		protected string message;

		public FxMessage(GameObject go, float time, string msg) : base(go, time) {
			message = msg;
		}

		override protected void Start() {
			base.Start();
			// With DontRequireReceiver, a target that has no matching method raises no error.
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class FxPartSysTurn: Effect {
		bool _active;

		public FxPartSysTurn(GameObject go, float time, bool active) : base(go, time) {
			_active = active;
		}

		override protected void Start() {
			base.Start();
			// Only the first ParticleSystem found on the target or its children is played or
			// stopped.
			ParticleSystem particleSystem = target.GetComponentInChildren<ParticleSystem>();
			if (particleSystem != null) {
				if (_active)
					particleSystem.Play();
				else
					particleSystem.Stop();
			}
		}
	}

	public class FxPlayAnim: Effect {
		string _anim;

		public FxPlayAnim(GameObject go, float time, string anim) : base(go, time) {
			_anim = anim;
		}

		override protected void Start() {
			base.Start();
			Animator anim = target.GetComponentInChildren<Animator>();
			if (anim) {
				// anim is passed as the state name to Animator.Play.
				anim.Play(_anim);
			}
		}
	}

	public class FxMoveSpline: FxTransform {
		Vector3[] pts;
		
		public float bendOffset = 0;
		public Vector3[] points = null;


		public FxMoveSpline(GameObject go, float time) : base(go, time) {
		}

		/// <summary>
		/// The local points shadows the field. When the field is null, a three-point bent path from
		/// the current position to to is built instead.
		/// </summary>
		override protected void Start() {
			base.Start();

			Vector3[] points;
			if (this.points != null) {
				points = this.points;
			} else {
				if (isLocal)
					from = targetTransform.localPosition;
				else
					from = targetTransform.position;
				
				Vector3 vec = to - from;
				// These are the two perpendiculars of vec in the XY plane. z is dropped, so any
				// bend stays in XY.
				Vector3 left = new Vector3(-vec.y, vec.x);
				Vector3 right = new Vector3(vec.y, -vec.x);
				Vector3 p = UnityEngine.Random.value > 0.5f ? left : right;
				// The middle point sits bendOffset off the midpoint: from (0,0) to (4,0) with bendOffset
				// 1 gives (2,1) or (2,-1).
				points = new Vector3[3] { from, from + vec * 0.5f + p.normalized * bendOffset, to };
			}

			int extraPoints = 2;
			pts = new Vector3[points.Length + extraPoints];
			Array.Copy(points, 0, pts, 1, points.Length);

			// Phantom end points mirror their neighbours so the curve passes through the first and
			// last real points. For (0,0),(2,1),(4,0), pts becomes
			// (-2,-1),(0,0),(2,1),(4,0),(6,-1).
			pts[0] = pts[1] + (pts[1] - pts[2]);
			pts[pts.Length - 1] = pts[pts.Length - 2] + (pts[pts.Length - 2] - pts[pts.Length - 3]);
		}

		override public void Update(float dt) {
			base.Update(dt);
			if (isLocal)
				targetTransform.localPosition = Interp(coef);
			else
				targetTransform.position = Interp(coef);
		}

		Vector3 Interp(float t) {
			// The clamp puts t = 1 at u = 1 on the last segment instead
			// of past the array. With three points, t 0.75 gives segment 1 and u 0.5.
			int segmentCount = pts.Length - 3;
			int currPt = Mathf.Min(Mathf.FloorToInt(t * segmentCount), segmentCount - 1);
			float u = t * segmentCount - currPt;

			Vector3 a = pts[currPt];
			Vector3 b = pts[currPt + 1];
			Vector3 c = pts[currPt + 2];
			Vector3 d = pts[currPt + 3];

			// This is uniform Catmull-Rom between b and c: it gives b at u 0 and c at u 1, with a
			// and d shaping the tangents.
			Vector3 res = 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
						+ (2f * a - 5f * b + 4f * c - d) * (u * u)
						+ (-a + c) * u
						+ 2f * b);

			return res;
		}
	}

	public class FxContainer: Effect {
		public List<Effect> list = new List<Effect>();
		private EffectProc fxp;

		public FxContainer(GameObject go, float time) : base(go, time) {
			// The EffectProc is looked up once, here, on the container's own GameObject. Every
			// child is queued there.
			fxp = go.GetComponent<EffectProc>();
		}

		override protected void Start() {
			base.Start();
			SimpleFill();
		}

		override public void Update(float dt) {
			// This is read before base.Update runs. It is true when this dt carries the container
			// past totalLifeTime: lifeTime 0.9, dt 0.2 and total 1.0 give true.
			bool startRepeat = (lifeTime + dt) > totalLifeTime;
			
			base.Update(dt);
			if (startRepeat) {
				switch (loopType) {
					// Once queued its children at Start: the cycle that ends here is its only one.
					case LoopType.Once:
						break;
					case LoopType.Loop:
						SimpleFill();
						break;
					case LoopType.PingPong:
						// On even repeats the children are queued last-to-first. Only the queue
						// order flips: each child is reset and still runs its own from to to.
						if (repeat % 2 == 0) {
							for (int i = list.Count - 1; i >= 0; i--) {
								list[i].Reset();
								fxp.AddEffect(list[i]);
							}
						} else {
							SimpleFill();
						}
						break;
				}
			}
		}
		
		private void SimpleFill() {
			// Each child is Reset and then appended behind whatever is already queued, in list
			// order.
			foreach (Effect fx in list) {
				fx.Reset();
				fxp.AddEffect(fx);
			}
		}
	}


	public class FxFromToColor: Effect {
		public Color from;
		public Color to;

		public FxFromToColor(GameObject go, float time) : base(go, time) {
		}

		public Color curValue {
			// Unclamped, so a coef outside 0 to 1 gives colours beyond the two ends.
			get { return Color.LerpUnclamped(from, to, coef); }
		}
	}

	public class FxFade: FxFromToColor {
		public bool fadeIn = false;

		public FxFade(GameObject go, float time) : base(go, time) {
		}

		private Material mat;

		override protected void Start() {
			base.Start();
			Renderer renderer = target.GetComponentInChildren<Renderer>();
			if (renderer) {
				// Reading Renderer.material gives this renderer its own material instance, so
				// other objects sharing the material do not fade.
				mat = renderer.material;
				to = from = mat.color;
				// RGB is kept from the current colour and only alpha moves. fadeIn must be set
				// before Start to have an effect.
				from.a = fadeIn ? 0 : 1;
				to.a = fadeIn ? 1 : 0;
			}
		}

		override public void Update(float dt) {
			base.Update(dt);
			if (mat) {
				mat.color = curValue;
			}
		}
	}

	public class FxChangeSortingLayer: Effect {
		public string changingLayer;
		
		public FxChangeSortingLayer(GameObject go, float time, string layer) : base(go, time) {
			changingLayer = layer;
		}

		override protected void OnComplete() {
			base.OnComplete();
			// Only the first Renderer found is changed, and only once the effect completes.
			if (target) {
				Renderer renderer = target.GetComponentInChildren<Renderer>();
				if (renderer) {
					renderer.sortingLayerName = changingLayer;
				}
			}
		}
	}

	public class FxChangeSortingOrder : Effect {
		public int sortingOrder;
		
		public FxChangeSortingOrder(GameObject go, float time, int sortingOrder) : base(go, time) {
			this.sortingOrder = sortingOrder;
		}

		override protected void OnComplete() {
			base.OnComplete();
			if (target) {
				Renderer renderer = target.GetComponentInChildren<Renderer>();
				if (renderer) {
					renderer.sortingOrder = sortingOrder;
				}
			}
		}
	}

	public class FxChangeSortingLayerChilds: Effect {
		public string changingLayer;
		
		public FxChangeSortingLayerChilds(GameObject go, float time, string layer) : base(go, time) {
			changingLayer = layer;
		}

		override protected void OnComplete() {
			base.OnComplete();
			if (target) {
				// Every Renderer under the target gets the new layer.
				Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
                foreach (var r in renderers) {
					r.sortingLayerName = changingLayer;
                }
			}
		}
	}
        public class FxSpriteFade : FxFromToColor {
		bool fadeIn = true;

		public FxSpriteFade(GameObject go, float time, bool isIn) : base(go, time) {
			fadeIn = isIn;
		}

		SpriteRenderer renderer;

		override protected void Start() {
			base.Start();
			if (target) {
				renderer = target.GetComponentInChildren<SpriteRenderer>();
				if (renderer) {
					// Same as FxFade, but it writes SpriteRenderer.color without copying a
					// material. The direction comes from the constructor.
					to = from = renderer.color;
					from.a = fadeIn ? 0 : 1;
					to.a = fadeIn ? 1 : 0;
				}
			}
		}

		override public void Update(float dt) {
			base.Update(dt);
			if (renderer) {
				renderer.color = curValue;
			}
		}
	}

	public class FxGravity: Effect {
		public float bounsX = 0;
		public Vector3 gravity = Vector3.down * 9.8f;
		public Vector3 force = Vector3.zero;

		public FxGravity(GameObject go, float time) : base(go, time) {
		}

		override public void Update(float dt) {
			base.Update(dt);
			// Explicit Euler steps: force acts as a velocity and is applied before gravity is
			// added. With dt 0.1 and force zero, the first step leaves the object in place and
			// sets force to (0,-0.98,0).
			Vector3 pos = target.transform.localPosition;
			pos += force * dt;
			force += gravity * dt;
			target.transform.localPosition = pos;

			if (bounsX != 0) {
				// The move is in local space, but the bound is checked against world x. A bounsX
				// of 0 turns the check off.
				if (Mathf.Abs(target.transform.position.x) > bounsX) {
					force.x *= -1;
				}
			}
		}
	}

	public class FxAudioVolume: FxFromToFloat {
		AudioSource audioSource;

		public FxAudioVolume(GameObject go, float time) : base(go, time) {
		}

		override protected void Start() {
			base.Start();
			if (target) {
                // Only an AudioSource on the target itself is found, not one on its children.
                audioSource = target.GetComponent<AudioSource>();
			}
		}

		override public void Update(float dt) {
			base.Update(dt);
			if (audioSource) {
				audioSource.volume = curValue;
			}
		}
	}

	public class FxShiver: FxMove {
		Vector3 start;

		public FxShiver(GameObject go, float time) : base(go, time) {
			isLocal = true;
		}
		
		override protected void Start() {
			base.Start();
			start = targetTransform.localPosition;
			// start is the resting local position that each random leg is measured from.
			Restart();
		}

		override public void Update(float dt) {
			base.Update(dt);
			if (isComplete) {
				Restart();
			}
		}

		private void Restart() {
			lifeTime = 0;
			// Each leg lasts 0.1 s, whatever time the constructor got. It ends at a random point
			// within 0.0304 of start.
			totalLifeTime = 0.1f;
			from = targetTransform.localPosition;
			to = start + (Vector3)(UnityEngine.Random.insideUnitCircle * 0.76f * 0.04f);// 38.0f/50.0f;
		}

		public override void Done() {
			// to is pointed back at the resting position captured in Start before base.Done runs.
			to = start;
			base.Done();
		}
	}

}
