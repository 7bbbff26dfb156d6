// Stands in for Unity's AudioClip, AudioSource, ParticleSystem, Animation, Animator, AnimatorStateInfo and
// RuntimeAnimatorController: no sound or pictures, what plays is written to Engine.happened.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A placeholder clip: only its name.</summary>
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public void Play()
		{
			if (!clip || !isActiveAndEnabled)
				return;
			if (volume > 0f)
				Engine.happened.Add((loop ? "music " : "sound ") + clip.name);
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip && isActiveAndEnabled && volume > 0f)
				Engine.happened.Add("sound " + clip.name);
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startDelay;

		public void Play()
		{
			Engine.happened.Add("particles " + name);
		}

		public void Stop() { }
	}

	public class Animation : Behaviour
	{
		public bool Play(string animation)
		{
			Engine.happened.Add("anim " + name + " " + animation);
			return true;
		}
	}

	/// <summary>
	/// A small animator controller, declared by the scene: states with how each is entered, its length and the
	/// animation event sent when its time ends. The first state declared is the default (entry) state.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		internal class AnimState
		{
			public string name, trigger, boolName, endEvent;
			public bool boolValue;
			public float length;
		}

		internal readonly List<AnimState> states = new List<AnimState>();

		/// <summary>
		/// Declares a state. It is entered by SetTrigger(trigger), or by SetBool(boolName, boolValue), or (always) by
		/// Play(name); after length seconds endEvent (if any) is sent with SendMessage to the Animator's object.
		/// </summary>
		public RuntimeAnimatorController State(string name, string trigger = null, string boolName = null, bool boolValue = true,
			float length = 0f, string endEvent = null)
		{
			states.Add(new AnimState { name = name, trigger = trigger, boolName = boolName, boolValue = boolValue, length = length, endEvent = endEvent });
			return this;
		}

		internal AnimState Find(string name) { return states.Find(s => s.name == name); }
	}

	public struct AnimatorStateInfo
	{
		internal float _length, _normalizedTime;

		public float length { get { return _length; } }

		public float normalizedTime { get { return _normalizedTime; } }
	}

	public enum AnimatorUpdateMode
	{
		Normal,
		AnimatePhysics,
		UnscaledTime
	}

	public class Animator : Behaviour
	{
		[SerializeField]
		RuntimeAnimatorController _controller;

		/// <summary>UnscaledTime keeps the animator running while Time.timeScale is 0 (paused game).</summary>
		public AnimatorUpdateMode updateMode;

		// The current state is kept as plain values (not a reference into the controller), so Instantiate copies it.
		string _state;
		float _length;
		string _endEvent;
		float _time;
		bool _ended;
		readonly List<string> _boolsOn = new List<string>();

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set
			{
				_controller = value;
				Rebind();
			}
		}

		public bool GetBool(string name) { return _boolsOn.Contains(name); }

		public void SetBool(string name, bool value)
		{
			if (!gameObject.activeInHierarchy)
				return;
			_boolsOn.Remove(name);
			if (value)
				_boolsOn.Add(name);
			var s = _controller ? _controller.states.Find(x => x.boolName == name && x.boolValue == value) : null;
			if (s != null && s.name != _state)
				Enter(s.name, s.length, s.endEvent, true);
		}

		public void SetTrigger(string name)
		{
			if (!gameObject.activeInHierarchy)
				return;
			var s = _controller ? _controller.states.Find(x => x.trigger == name) : null;
			if (s != null)
				Enter(s.name, s.length, s.endEvent, true);
		}

		/// <summary>Enters the named state; a name the controller lacks is a missing clip: a blank state of length 0.</summary>
		public void Play(string stateName)
		{
			if (!gameObject.activeInHierarchy)
				return;
			var s = _controller ? _controller.Find(stateName) : null;
			if (s != null)
				Enter(s.name, s.length, s.endEvent, true);
			else
				Enter(stateName, 0f, null, true);
		}

		/// <summary>Back to the default state with every parameter reset.</summary>
		public void Rebind()
		{
			_boolsOn.Clear();
			var s = _controller && _controller.states.Count > 0 ? _controller.states[0] : null;
			if (s != null)
				Enter(s.name, s.length, s.endEvent, false);
			else
				Enter(null, 0f, null, false);
		}

		void Enter(string state, float length, string endEvent, bool record)
		{
			_state = state;
			_length = length;
			_endEvent = endEvent;
			_time = 0f;
			_ended = false;
			if (record)
				Engine.happened.Add("anim " + name + " " + state);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (_state == null)
				return new AnimatorStateInfo();
			return new AnimatorStateInfo { _length = _length, _normalizedTime = _length > 0f ? _time / _length : 1f };
		}

		/// <summary>Advances the current state by deltaTime; when its time ends its event is sent once.</summary>
		public void Update(float deltaTime)
		{
			if (_state == null)
				return;
			_time += deltaTime;
			if (_ended || _time < _length)
				return;
			_ended = true;
			if (!string.IsNullOrEmpty(_endEvent))
				gameObject.SendMessage(_endEvent, SendMessageOptions.DontRequireReceiver);
		}

		void Update() { Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime); }

		// As Unity: an animator that is switched off and on again starts over from its default state.
		void OnEnable() { Rebind(); }
	}
}
