/*
 * Holds UI effects built on the Effect base. Each subclass reads its starting value in Start after
 * base.Start. In Update, after base.Update has advanced the effect, it writes the base class's
 * interpolated curValue to a UI property. Effects here drive slider values, anchored positions,
 * image alpha and integer counters in a Text. UIGravityFx instead integrates a velocity every
 * frame. Where from is read in Start, the effect begins at whatever the element shows when it
 * starts, not when it was constructed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fx
{
    public class UISliderFx: FxFromToFloat
    {
        private Slider slider;
        public UISliderFx(Slider slider, float time, float to) : base(slider.gameObject, time)
        {
            this.slider = slider;
            this.to = to;
        }

        protected override void Start()
        {
            base.Start();
            // from is read when the effect starts, so the slide begins at the slider's value at
            // that moment.
            from = slider.value;
        }
        public override void Update(float dt)
        {
            base.Update(dt);
            slider.value = curValue;
        }
    }

    public class FxFromToVector2: Effect
    {
        public Vector2 from = Vector3.zero;
        public Vector2 to = Vector3.zero;

        public FxFromToVector2(GameObject go, float time) : base(go, time)
        {
        }
        /// <summary>
        /// Interpolates linearly: with from (0,0), to (100,50) and coef 0.5, curValue is (50,25).
        /// </summary>
        public Vector2 curValue { get { return from + (to - from) * coef; } }
    }
    public class UITransformFx : FxFromToVector2
    {
        public RectTransform transform { get; private set; }

        public UITransformFx(GameObject go, float time) : base(go, time)
        { }
        protected override void Start()
        {
            base.Start();
            // The RectTransform is looked up only in Start, so target must be a UI element and
            // transform stays null until then.
            transform = target.GetComponent<RectTransform>();
        }
    }

    public class UIMoveFx: UITransformFx
    {
        public UIMoveFx(GameObject go, float time) : base(go, time) { }
        public override void Update(float dt)
        {
            base.Update(dt);
            transform.anchoredPosition = curValue;
        }
    }

    public class UIMoveToFx : UIMoveFx
    {
        public UIMoveToFx(GameObject go, float time) : base(go, time) { }
        protected override void Start()
        {
            base.Start();
            // Only to needs setting by the caller; from is the anchored position at start time.
            from = transform.anchoredPosition;
        }
    }

    public class UIImageFadeFx : FxFromToColor
    {
        public bool fadeIn = false;
        public float alphaMin = 0;
        public float alphaMax = 1;
        private Image image;
        public UIImageFadeFx(GameObject go, float time) : base(go, time) { }
        protected override void Start()
        {
            base.Start();
            // Takes the first Image found on the target or its children; with none, Start and
            // Update leave everything untouched.
            image = target.GetComponentInChildren<Image>();
            if (image)
            {
                // Both ends keep the image's RGB and differ only in alpha, so with the defaults
                // and fadeIn false the alpha runs from 1 to 0.
                to = from = image.color;
                from.a = fadeIn ? alphaMin : alphaMax;
                to.a = fadeIn ? alphaMax : alphaMin;
            }
        }
        public override void Update(float dt)
        {
            base.Update(dt);
            if (image)
            {
                image.color = curValue;
            }
        }
    }

    public class UIGravityFx: UITransformFx
    {
        public Vector2 gravity = Vector2.down * 0.2f;
        public Vector2 velocity = Vector2.zero;
        public UIGravityFx(GameObject go, float time) : base(go, time) { }
        public override void Update(float dt)
        {
            base.Update(dt);
            velocity += gravity * dt;
            // Gravity is scaled by dt, but velocity is added to the position unscaled, so it is in
            // anchored units per frame. With gravity (0,-0.2) and dt 0.5, velocity becomes
            // (0,-0.1) and the element drops 0.1 that frame.
            transform.anchoredPosition += velocity;
        }

    }

    public class UICounterFx: FxFromToInt
    {
        private Text text;
        public UICounterFx(Text text, float time, int to) : base(text.gameObject, time)
        {
            this.text = text;
            this.to = to;
        }

        protected override void Start()
        {
            base.Start();
            // The text must hold an integer when the effect starts, because int.Parse throws
            // FormatException on any other content.
            from = int.Parse(text.text);
        }
        public override void Update(float dt)
        {
            base.Update(dt);
            text.text = curValue.ToString();
        }
    }

}
