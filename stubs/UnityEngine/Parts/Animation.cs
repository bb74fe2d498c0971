// Stand-in for UnityEngine.Animator and animation events (Unity engine): the Animator keeps parameters and the current
// state per layer; a state whose name matches a clip of its controller runs that clip's time and fires its events by
// method name on the object's scripts, as Unity does. Clips carry no curves: nothing moves. A controller's transitions
// "integer parameter equals value -> state" play their state when SetInteger gives that value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		public int intParameter { get; set; }
		public float floatParameter { get; set; }
		public string stringParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public AnimatorClipInfo animatorClipInfo { get; internal set; }
	}

	public struct AnimatorClipInfo
	{
		internal AnimatorClipInfo(AnimationClip clip, float weight)
		{
			this.clip = clip;
			this.weight = weight;
		}

		public AnimationClip clip { get; }
		public float weight { get; }
	}

	public sealed class AnimationClip : Object
	{
		private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

		public AnimationClip()
		{
		}

		// Host-side: a clip without curves, of the given length in seconds.
		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
		public WrapMode wrapMode { get; set; }

		public AnimationEvent[] events
		{
			get { return _events.ToArray(); }
			set
			{
				_events.Clear();
				_events.AddRange(value.OrderBy(e => e.time));
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			_events.Add(evt);
			_events.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public class RuntimeAnimatorController : Object
	{
		private readonly AnimationClip[] _clips;
		private readonly List<(int parameter, int value, string state)> _transitions = new List<(int, int, string)>();

		// Host-side: a controller whose states are its clips, named as the clips; the first is the default state.
		public RuntimeAnimatorController(params AnimationClip[] clips)
		{
			_clips = clips;
		}

		public AnimationClip[] animationClips { get { return (AnimationClip[])_clips.Clone(); } }

		// Host-side: an Any State transition to the state when the integer parameter equals the value.
		public void AddTransition(string parameter, int value, string state)
		{
			_transitions.Add((Animator.StringToHash(parameter), value, state));
		}

		internal string Transition(int parameter, int value)
		{
			return _transitions.FirstOrDefault(t => t.parameter == parameter && t.value == value).state;
		}

		internal AnimationClip Find(int hash)
		{
			return _clips.FirstOrDefault(c => Animator.StringToHash(c.name) == hash);
		}
	}

	public sealed class Animator : Behaviour
	{
		private sealed class LayerState
		{
			public int hash;
			public AnimationClip clip;
			public float time;
			public bool entered;
		}

		private readonly List<string> _layers = new List<string> { "Base Layer" };
		private readonly Dictionary<int, LayerState> _states = new Dictionary<int, LayerState>();
		private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
		[SerializeField] private RuntimeAnimatorController _controller;

		[field: SerializeField] public float speed { get; set; } = 1f;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set
			{
				_controller = value;
				EnterDefaultState();
			}
		}

		// CRC-32 of the UTF-8 name: stable for a name.
		public static int StringToHash(string name)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(name);
			return unchecked((int)Crc32.Compute(bytes, 0, bytes.Length));
		}

		// The controller asset is absent, so a layer exists once it is asked for.
		public int GetLayerIndex(string layerName)
		{
			int index = _layers.IndexOf(layerName);
			if (index < 0)
			{
				_layers.Add(layerName);
				index = _layers.Count - 1;
			}
			return index;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		// Without a normalized time, a state that is already current keeps running.
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			LayerState state;
			int index = Math.Max(layer, 0);
			if (!_states.TryGetValue(index, out state))
				_states[index] = state = new LayerState();
			bool restart = state.hash != stateNameHash || !float.IsNegativeInfinity(normalizedTime);
			if (!restart)
				return;
			state.hash = stateNameHash;
			state.clip = _controller != null ? _controller.Find(stateNameHash) : null;
			state.time = state.clip != null && !float.IsNegativeInfinity(normalizedTime) ? normalizedTime * state.clip.length : 0f;
			state.entered = false;
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { _parameters[id] = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { _parameters[id] = false; }
		public void SetBool(string name, bool value) { _parameters[StringToHash(name)] = value; }
		public bool GetBool(string name) { return Get(StringToHash(name), false); }
		public void SetInteger(string name, int value)
		{
			int id = StringToHash(name);
			_parameters[id] = value;
			string state = _controller != null ? _controller.Transition(id, value) : null;
			if (state != null)
				Play(state, 0);
		}
		public int GetInteger(string name) { return Get(StringToHash(name), 0); }
		public void SetFloat(string name, float value) { _parameters[StringToHash(name)] = value; }
		public float GetFloat(string name) { return Get(StringToHash(name), 0f); }

		private T Get<T>(int id, T fallback)
		{
			object value;
			return _parameters.TryGetValue(id, out value) && value is T ? (T)value : fallback;
		}

		private void EnterDefaultState()
		{
			_states.Clear();
			AnimationClip[] clips = _controller != null ? _controller.animationClips : null;
			if (clips != null && clips.Length > 0)
				Play(clips[0].name, 0, 0f);
		}

		private void OnEnable()
		{
			EnterDefaultState();
		}

		private void Update()
		{
			float dt = Time.deltaTime * speed;
			foreach (LayerState state in _states.Values.ToArray())
			{
				AnimationClip clip = state.clip;
				if (clip == null)
					continue;
				float length = clip.length;
				bool loop = clip.wrapMode == WrapMode.Loop && length > 0f;
				float to = state.time + dt;
				while (true)
				{
					float end = Math.Min(to, length);
					if (!Fire(state, clip, state.time, end))
						break;
					if (to < length || !loop)
					{
						state.time = end;
						break;
					}
					to -= length;
					state.time = 0f;
					state.entered = false;
				}
			}
		}

		// Fires the clip's events in (from, to], or [from, to] when the state has just been entered. Stops, returning
		// false, when an event's receiver changed this layer's state.
		private bool Fire(LayerState state, AnimationClip clip, float from, float to)
		{
			bool first = !state.entered;
			state.entered = true;
			foreach (AnimationEvent evt in clip.events)
			{
				if ((first ? evt.time < from : evt.time <= from) || evt.time > to)
					continue;
				evt.animatorClipInfo = new AnimatorClipInfo(clip, 1f);
				Send(evt, clip);
				if (state.clip != clip || !state.entered)
					return false;
			}
			return true;
		}

		private void Send(AnimationEvent evt, AnimationClip clip)
		{
			bool received = false;
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
			{
				MethodInfo method = FindMethod(script.GetType(), evt.functionName);
				if (method == null)
					continue;
				received = true;
				ParameterInfo[] parameters = method.GetParameters();
				method.Invoke(script, parameters.Length == 0 ? null : new[] { Argument(parameters[0].ParameterType, evt) });
			}
			if (!received)
				Debug.LogError("AnimationEvent '" + evt.functionName + "' on animation '" + clip.name + "' has no receiver!");
		}

		private static MethodInfo FindMethod(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (; type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				if (method != null)
					return method;
			}
			return null;
		}

		private static object Argument(Type type, AnimationEvent evt)
		{
			if (type == typeof(AnimationEvent))
				return evt;
			if (type == typeof(int))
				return evt.intParameter;
			if (type == typeof(float))
				return evt.floatParameter;
			if (type == typeof(string))
				return evt.stringParameter;
			return evt.objectReferenceParameter;
		}
	}
}
