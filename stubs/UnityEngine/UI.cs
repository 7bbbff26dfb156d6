// Stands in for Unity's UnityEngine.UI types of these names: plain values, events raised only when a value really changes.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		[SerializeField]
		Image _image;

		/// <summary>The target graphic; when the scene sets none, the Image on the same object (as Unity's editor sets it).</summary>
		public Image image
		{
			get { return _image ? _image : GetComponent<Image>(); }
			set { _image = value; }
		}

		/// <summary>No event system here: selecting changes nothing that can be seen.</summary>
		public virtual void Select() { }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		/// <summary>
		/// Invoked here only when code calls Invoke, as nothing feeds clicks in; Unity invokes it
		/// on a pointer click or submit.
		/// </summary>
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		bool _isOn;

		[SerializeField]
		ToggleGroup _group;

		public ToggleGroup group
		{
			get { return _group; }
			set { SetToggleGroup(value, true); }
		}

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				// As Unity: in a group that may not be left empty, the last toggle on stays on (and still reports it).
				if (_group && isActiveAndEnabled && (_isOn || !_group.AnyTogglesOn() && !_group.allowSwitchOff))
				{
					_isOn = true;
					_group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(_isOn);
			}
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMember)
		{
			var old = _group;
			if (_group)
				_group.toggles.Remove(this);
			if (setMember)
				_group = newGroup;
			if (newGroup && isActiveAndEnabled && !newGroup.toggles.Contains(this))
				newGroup.toggles.Add(this);
			if (newGroup && newGroup != old && _isOn && isActiveAndEnabled)
				newGroup.NotifyToggleOn(this);
		}

		void OnEnable() { SetToggleGroup(_group, false); }

		void OnDisable() { SetToggleGroup(null, false); }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;

		internal List<Toggle> toggles = new List<Toggle>();

		public bool AnyTogglesOn() { return toggles.Exists(t => t && t.isOn); }

		internal void NotifyToggleOn(Toggle on)
		{
			foreach (var t in toggles.ToArray())
				if (t != on)
					t.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();

		[SerializeField]
		float _minValue;

		[SerializeField]
		float _maxValue = 1f;

		[SerializeField]
		bool _wholeNumbers;

		[SerializeField]
		float _value;

		public float minValue
		{
			get { return _minValue; }
			set { if (_minValue != value) { _minValue = value; Set(_value); } }
		}

		public float maxValue
		{
			get { return _maxValue; }
			set { if (_maxValue != value) { _maxValue = value; Set(_value); } }
		}

		public bool wholeNumbers
		{
			get { return _wholeNumbers; }
			set { if (_wholeNumbers != value) { _wholeNumbers = value; Set(_value); } }
		}

		public float value
		{
			get { return _wholeNumbers ? (float)System.Math.Round(_value) : _value; }
			set { Set(value); }
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, _minValue, _maxValue);
			if (_wholeNumbers)
				v = (float)System.Math.Round(v);
			if (_value == v)
				return;
			_value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;

			public OptionData() { }

			public OptionData(string text) { this.text = text; }
		}

		public class DropdownEvent : UnityEvent<int> { }

		public DropdownEvent onValueChanged = new DropdownEvent();

		public List<OptionData> options = new List<OptionData>();

		[SerializeField]
		int _value;

		public int value
		{
			get { return _value; }
			set
			{
				// As Unity: no change and no event when the value is the same or there are no options.
				if (value == _value || options.Count == 0)
					return;
				_value = Mathf.Clamp(value, 0, options.Count - 1);
				onValueChanged.Invoke(_value);
			}
		}

		public void AddOptions(List<OptionData> list) { options.AddRange(list); }

		public void AddOptions(List<string> list)
		{
			foreach (var s in list)
				options.Add(new OptionData(s));
		}

		public void ClearOptions()
		{
			options.Clear();
			_value = 0;
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }

		public class SubmitEvent : UnityEvent<string> { }

		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public SubmitEvent onEndEdit = new SubmitEvent();

		[SerializeField]
		string _text = "";

		public string text
		{
			get { return _text; }
			set
			{
				if (value == null)
					value = "";
				if (_text == value)
					return;
				_text = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		Color _color = Color.white;

		/// <summary>Whether the event system's raycast can hit it (the player's tap).</summary>
		public bool raycastTarget = true;

		public virtual Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField]
		string _text = "";

		public virtual string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;

		/// <summary>Sizes the RectTransform to the sprite's pixel size (100 pixels per unit on a reference canvas of 100).</summary>
		public void SetNativeSize()
		{
			if (sprite && rectTransform)
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class ScrollRect : UIBehaviour
	{
		/// <summary>
		/// A plain stored number here: setting it scrolls nothing and reading it gives back what
		/// was set, while Unity derives it from the content and viewport bounds and setting it
		/// moves the content.
		/// </summary>
		public float verticalNormalizedPosition;
	}

	public class Scrollbar : Selectable
	{
		[SerializeField]
		float _size = 0.2f;

		public float size
		{
			get { return _size; }
			set { _size = Mathf.Clamp01(value); }
		}
	}

	public class LayoutElement : UIBehaviour
	{
		public float minHeight = -1f;

		public float preferredHeight = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour { }

	/// <summary>
	/// Arranges nothing in this stub, so children keep the positions and sizes they were given; in
	/// Unity it lays its children out in a grid of cells.
	/// </summary>
	public class GridLayoutGroup : LayoutGroup { }

	/// <summary>
	/// Resizes nothing here, unlike Unity, where it sets the RectTransform's size from its layout's
	/// preferred or minimum size.
	/// </summary>
	public class ContentSizeFitter : UIBehaviour { }
}
