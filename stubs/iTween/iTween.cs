// Stand-in for iTween (Unity tweening library): ValueTo/MoveTo/MoveBy/RotateTo tweens over scaled game time, eased, with callbacks sent by name.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each tween is one iTween component on the tweened object: it waits out "delay", captures the
/// start, runs for "time" (or distance / "speed") seconds of Time.deltaTime, applies the eased
/// value each Update, sends onstart/onupdate/oncomplete by method name and then destroys itself.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		linear
	}

	private enum Kind { Value, Move, MoveBy, Rotate }

	public string _name;

	private Kind _kind;
	private Hashtable _args;
	private EaseType _ease;
	private float _time;
	private float _delay;
	private float _elapsed;
	private bool _isLocal;
	private bool _running;
	private bool _halted;
	private float _fromValue;
	private float _toValue;
	private Vector3 _from;
	private Vector3 _to;
	private float _moved;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveBy);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate);
	}

	/// <summary>Stops every tween on the object.</summary>
	public static void Stop(GameObject target)
	{
		foreach (var tween in target.GetComponents<iTween>())
		{
			tween.Halt();
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (var tween in target.GetComponents<iTween>())
		{
			if (tween._name == name)
			{
				tween.Halt();
			}
		}
	}

	private static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		// The table is copied: callers reuse and edit one table for several tweens.
		var copy = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			copy[entry.Key is string key ? key.ToLowerInvariant() : entry.Key] = entry.Value;
		}

		var tween = target.AddComponent<iTween>();
		tween._kind = kind;
		tween._args = copy;
		tween._name = copy["name"] as string;
		tween._isLocal = copy["islocal"] is bool isLocal && isLocal;
		tween._delay = GetFloat(copy, "delay", 0f);
		tween._ease = EaseType.easeOutExpo;
		if (copy["easetype"] is EaseType ease)
		{
			tween._ease = ease;
		}
		else if (copy["easetype"] is string easeName)
		{
			tween._ease = (EaseType)Enum.Parse(typeof(EaseType), easeName, true);
		}
	}

	private void Halt()
	{
		_halted = true;
		Destroy(this);
	}

	private void Update()
	{
		if (_halted)
		{
			return;
		}

		_elapsed += Time.deltaTime;
		if (_elapsed < _delay)
		{
			return;
		}

		if (!_running)
		{
			Begin();
			if (_halted)
			{
				return;
			}
		}

		float percent = _time > 0f ? Math.Min((_elapsed - _delay) / _time, 1f) : 1f;
		Apply(percent >= 1f ? 1f : Ease(_ease, percent));

		if (percent >= 1f && !_halted)
		{
			_halted = true;
			Destroy(this);
			Callback("oncomplete", null);
		}
	}

	/// <summary>Captures the start values once the delay is over and turns "speed" into a time.</summary>
	private void Begin()
	{
		_running = true;
		float distance;
		Transform t = transform;

		switch (_kind)
		{
			case Kind.Value:
				_fromValue = GetFloat(_args, "from", 0f);
				_toValue = GetFloat(_args, "to", 0f);
				distance = Math.Abs(_toValue - _fromValue);
				break;
			case Kind.Move:
				_from = _isLocal ? t.localPosition : t.position;
				_to = _args["position"] is Vector3 position ? position : _from;
				_to = new Vector3(GetFloat(_args, "x", _to.x), GetFloat(_args, "y", _to.y), GetFloat(_args, "z", _to.z));
				distance = Vector3.Distance(_from, _to);
				break;
			case Kind.MoveBy:
				// The amount is in the object's own axes; Apply translates by each step's share.
				var amount = _args["amount"] is Vector3 a ? a : Vector3.zero;
				_to = new Vector3(GetFloat(_args, "x", amount.x), GetFloat(_args, "y", amount.y), GetFloat(_args, "z", amount.z));
				distance = _to.magnitude;
				break;
			default:
				_from = _isLocal ? t.localEulerAngles : t.eulerAngles;
				var euler = _args["rotation"] is Vector3 rotation ? rotation : _from;
				euler = new Vector3(GetFloat(_args, "x", euler.x), GetFloat(_args, "y", euler.y), GetFloat(_args, "z", euler.z));
				// Each angle turns the short way round, as for a clamped lerp of angles.
				_to = new Vector3(_from.x + DeltaAngle(_from.x, euler.x), _from.y + DeltaAngle(_from.y, euler.y), _from.z + DeltaAngle(_from.z, euler.z));
				distance = (_to - _from).magnitude;
				break;
		}

		_time = _args.ContainsKey("speed") ? distance / GetFloat(_args, "speed", 1f) : GetFloat(_args, "time", 1f);

		// A newer move or rotation of the same object takes over from a running one.
		if (_kind != Kind.Value)
		{
			foreach (var other in GetComponents<iTween>())
			{
				if (other != this && other._running && !other._halted && other.IsRotation == IsRotation && other._kind != Kind.Value)
				{
					other.Halt();
				}
			}
		}

		Callback("onstart", null);
	}

	private bool IsRotation => _kind == Kind.Rotate;

	private void Apply(float eased)
	{
		Transform t = transform;
		switch (_kind)
		{
			case Kind.Value:
				float value = _fromValue + (_toValue - _fromValue) * eased;
				Callback("onupdate", value);
				return;
			case Kind.MoveBy:
				var step = _to * (eased - _moved);
				_moved = eased;
				t.Translate(step.x, step.y, step.z);
				break;
			case Kind.Move:
				var position = Vector3.LerpUnclamped(_from, _to, eased);
				if (_isLocal)
				{
					t.localPosition = position;
				}
				else
				{
					t.position = position;
				}
				break;
			default:
				var euler = Vector3.LerpUnclamped(_from, _to, eased);
				if (_isLocal)
				{
					t.localEulerAngles = euler;
				}
				else
				{
					t.eulerAngles = euler;
				}
				break;
		}
		Callback("onupdate", null);
	}

	/// <summary>
	/// Sends the method named by args[key] to args[key + "target"] (default: the tweened object) with
	/// the given value, else with args[key + "params"] when present, else with no argument.
	/// </summary>
	private void Callback(string key, object value)
	{
		if (!(_args[key] is string method))
		{
			return;
		}

		GameObject target = _args.ContainsKey(key + "target") ? _args[key + "target"] as GameObject : gameObject;
		if (target == null)
		{
			return;
		}

		if (value != null)
		{
			target.SendMessage(method, value);
		}
		else if (_args.ContainsKey(key + "params"))
		{
			target.SendMessage(method, _args[key + "params"]);
		}
		else
		{
			target.SendMessage(method);
		}
	}

	private static float GetFloat(Hashtable args, string key, float fallback)
	{
		object value = args[key];
		return value == null ? fallback : Convert.ToSingle(value);
	}

	private static float DeltaAngle(float from, float to)
	{
		return ((to - from) % 360f + 540f) % 360f - 180f;
	}

	private static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
			case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo: return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
			default: return t;
		}
	}
}
