// Stand-in for UnityEngine.AudioSource, AudioClip and UnityEngine.Audio mixers (Unity engine): nothing is heard;
// playing logs "[audio] play <clip> on <object>", playback time runs in real time, mixer snapshot transitions are logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>
		/// The stream flag is ignored and the clip keeps only its sizes, no sample data.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] private float _volume = 1f;
		private bool _playing;
		private bool _paused;
		private float _time;
		private float _delay;
		private float _oneShotLeft;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float pitch { get; set; } = 1f;
		[field: SerializeField] public bool mute { get; set; }
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;
		[field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }

		[SerializeField] private float _spatialBlend;

		public float volume { get { return _volume; } set { _volume = Math.Clamp(value, 0f, 1f); } }
		public float spatialBlend { get { return _spatialBlend; } set { _spatialBlend = Math.Clamp(value, 0f, 1f); } }
		public float time { get { return _time; } set { _time = Math.Max(0f, value); } }
		public bool isPlaying { get { return _playing && !_paused || _oneShotLeft > 0f; } }

		public void Play()
		{
			if (clip == null)
				return;
			_playing = true;
			_paused = false;
			_time = 0f;
			_delay = 0f;
			Log(clip);
		}

		public void PlayDelayed(float delay)
		{
			Play();
			_delay = Math.Max(0f, delay);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null)
				return;
			// volumeScale is ignored, and nothing is mixed or heard; the one-shot only counts down
			// its clip's length at the current pitch.
			_oneShotLeft = Math.Max(_oneShotLeft, clip.length / Math.Max(Math.Abs(pitch), 1e-3f));
			Log(clip);
		}

		public void Stop()
		{
			_playing = _paused = false;
			_time = _delay = _oneShotLeft = 0f;
		}

		public void Pause() { _paused = _playing; }
		public void UnPause() { _paused = false; }

		private void Log(AudioClip played)
		{
			Debug.Log("[audio] play " + played.name + " on " + gameObject.name);
		}

		private void OnEnable()
		{
			if (playOnAwake)
				Play();
		}

		private void OnDisable()
		{
			Stop();
		}

		// Sound runs in real time, like Unity's audio, which time scale does not slow.
		private void Update()
		{
			float dt = Time.unscaledDeltaTime;
			if (_oneShotLeft > 0f)
				_oneShotLeft -= dt;
			if (!_playing || _paused)
				return;
			if (_delay > 0f)
			{
				_delay -= dt;
				return;
			}
			_time += dt * pitch;
			float length = clip != null ? clip.length : 0f;
			if (_time >= length)
			{
				if (loop && length > 0f)
					_time %= length;
				else
					Stop();
			}
		}
	}
}

namespace UnityEngine.Audio
{
	// A mixer asset stand-in: its groups and snapshots exist once asked for by name, exposed parameters once set.
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
		private readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();
		private readonly Dictionary<string, AudioMixerGroup> _groups = new Dictionary<string, AudioMixerGroup>();

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot snapshot;
			if (!_snapshots.TryGetValue(name, out snapshot))
				_snapshots[name] = snapshot = new AudioMixerSnapshot { name = name, audioMixer = this };
			return snapshot;
		}

		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			AudioMixerGroup group;
			if (!_groups.TryGetValue(subPath, out group))
				_groups[subPath] = group = new AudioMixerGroup { name = subPath, audioMixer = this };
			return new[] { group };
		}

		/// <summary>
		/// Always returns true, unlike Unity, which returns false when the mixer exposes no
		/// parameter of that name.
		/// </summary>
		public bool SetFloat(string name, float value)
		{
			_parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return _parameters.TryGetValue(name, out value);
		}

		public bool ClearFloat(string name)
		{
			return _parameters.Remove(name);
		}

		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			// Only logs the request; no mixer parameter is blended towards the snapshots.
			string targets = string.Join(", ", snapshots.Select((s, i) => s.name + " " + weights[i].ToString(CultureInfo.InvariantCulture)));
			Debug.Log("[audio] mixer " + name + " to " + targets + " in " + timeToReach.ToString(CultureInfo.InvariantCulture) + " s");
		}
	}

	public class AudioMixerGroup : Object
	{
		internal AudioMixerGroup()
		{
		}

		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixerSnapshot : Object
	{
		internal AudioMixerSnapshot()
		{
		}

		public AudioMixer audioMixer { get; internal set; }

		public void TransitionTo(float timeToReach)
		{
			// Only logs; unlike Unity, no mixer parameter moves towards this snapshot.
			Debug.Log("[audio] mixer " + audioMixer.name + " to " + name + " in " + timeToReach.ToString(CultureInfo.InvariantCulture) + " s");
		}
	}
}
