using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Fentalia
{
	/// <summary>
	/// Plays sounds by id, music by index and one looped effect at a time, as Settings describes.
	/// Music and looped effects cross-fade: the new source rises along PlayingVolumeCurve over
	/// PlayingVolumeTime, the old one falls along FadingVolumeCurve over FadingVolumeTime (both
	/// curves over 0..1 of their time).
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		private const string VolumeParameter = "Volume";
		private const string PitchParameter = "Pitch";
		private const float MutedVolume = -80f;

		public SoundManagerSettings Settings;

		[SerializeField]
		private float _snapshotTransitionTime = 1f;

		private class Channel
		{
			public readonly AudioSource[] Sources = new AudioSource[2];
			public int Current;
			public int Index = -1;
			public float Time;
			public float PreviousVolume;
		}

		private Dictionary<string, Sound> _sounds;
		private Channel _music;
		private Channel _loopedSfx;
		private LoopedSfxMode _loopedSfxMode;
		private float _loopedSfxVolume = 1f;
		private bool _isSoundEnabled = true;

		/// <summary>
		/// Picks the clip of Varied sounds.
		/// </summary>
		public int VariantNumber { get; set; }

		public void PlaySound(string id, GameObject owner = null, GameObject audioPlayer = null, float destroyDelay = 0f)
		{
			if (!_isSoundEnabled)
			{
				return;
			}
			if (_sounds == null)
			{
				_sounds = new Dictionary<string, Sound>();
				foreach (var entry in Settings.Sounds)
				{
					_sounds[entry.Id] = entry;
				}
			}
			Sound sound;
			if (!_sounds.TryGetValue(id, out sound))
			{
				Debug.LogWarning("SoundManager: no sound \"" + id + "\"");
				return;
			}

			var clip = sound.GetClip(VariantNumber);
			AudioSource source;
			if (audioPlayer != null)
			{
				// The player object brings its own source settings and lives for destroyDelay.
				source = audioPlayer.GetComponent<AudioSource>();
				Destroy(audioPlayer, destroyDelay);
			}
			else
			{
				// Placed at the owner (3D) or played flat, and removed when the clip ends.
				source = CreateSource("Sound " + id, Settings.SfxAudioGroup);
				source.spatialBlend = owner != null ? 1f : 0f;
				if (owner != null)
				{
					source.transform.position = owner.transform.position;
				}
				Destroy(source.gameObject, clip != null ? clip.length : 0f);
			}
			source.clip = clip;
			source.volume = sound.Volume;
			source.Play();
		}

		public void PlayMusic(int index)
		{
			if (_music.Index == index)
			{
				return;
			}
			_music.Index = index;
			Switch(_music, Settings.Music[index], Settings.MusicAudioGroup);
		}

		/// <summary>
		/// A negative index fades the looped effect out. The source sits at source (or here) and is
		/// 3D when spatialize is set.
		/// </summary>
		public void PlayLoopedSfx(int index, Transform source, bool spatialize)
		{
			if (_loopedSfx.Index != index)
			{
				_loopedSfx.Index = index;
				Switch(_loopedSfx, index >= 0 ? Settings.LoopedSFXs[index].Clip : null, Settings.SfxAudioGroup);
			}
			var audioSource = _loopedSfx.Sources[_loopedSfx.Current];
			audioSource.transform.position = source != null ? source.position : transform.position;
			audioSource.spatialBlend = spatialize ? 1f : 0f;
		}

		public void SetLoopedSfxMode(LoopedSfxMode mode)
		{
			_loopedSfxMode = mode;
		}

		/// <summary>
		/// Multiplies the looped effect's own volume.
		/// </summary>
		public void SetLoopedSfxVolume(float volume)
		{
			_loopedSfxVolume = volume;
		}

		/// <summary>
		/// Moves mixer AudioMixers[mixerIndex] to its snapshot of that name, if it has one.
		/// </summary>
		public void TransitSnapshot(int mixerIndex, string snapshotName)
		{
			var snapshot = Settings.AudioMixers[mixerIndex].FindSnapshot(snapshotName);
			if (snapshot != null)
			{
				snapshot.TransitionTo(_snapshotTransitionTime);
			}
		}

		public void SetPitch(float pitch)
		{
			foreach (var mixer in Settings.PitchingAudioMixers)
			{
				mixer.SetFloat(PitchParameter, pitch);
			}
		}

		public void SetSoundEnabled(bool isEnabled)
		{
			_isSoundEnabled = isEnabled;
			foreach (var mixer in Settings.SoundMixers)
			{
				mixer.SetFloat(VolumeParameter, isEnabled ? 0f : MutedVolume);
			}
		}

		public void SetMusicEnabled(bool isEnabled)
		{
			Settings.MusicMixer.SetFloat(VolumeParameter, isEnabled ? 0f : MutedVolume);
		}

		private void Awake()
		{
			_music = CreateChannel("Music");
			_loopedSfx = CreateChannel("LoopedSfx");
		}

		private void Update()
		{
			UpdateChannel(_music, 1f);
			float loopedVolume = _loopedSfx.Index >= 0 ? Settings.LoopedSFXs[_loopedSfx.Index].GetVolume(_loopedSfxMode) * _loopedSfxVolume : 0f;
			UpdateChannel(_loopedSfx, loopedVolume);
		}

		private Channel CreateChannel(string name)
		{
			var channel = new Channel();
			for (int i = 0; i < channel.Sources.Length; i++)
			{
				channel.Sources[i] = CreateSource(name + " " + i, null);
				channel.Sources[i].loop = true;
			}
			return channel;
		}

		private AudioSource CreateSource(string name, AudioMixerGroup group)
		{
			var go = new GameObject(name);
			go.transform.SetParent(transform, false);
			var source = go.AddComponent<AudioSource>();
			source.outputAudioMixerGroup = group;
			return source;
		}

		private void Switch(Channel channel, AudioClip clip, AudioMixerGroup group)
		{
			channel.PreviousVolume = channel.Sources[channel.Current].volume;
			channel.Current = 1 - channel.Current;
			channel.Time = 0f;

			var source = channel.Sources[channel.Current];
			source.Stop();
			source.outputAudioMixerGroup = group;
			source.clip = clip;
			source.volume = 0f;
			if (clip != null)
			{
				source.Play();
			}
		}

		private void UpdateChannel(Channel channel, float volume)
		{
			channel.Time += Time.unscaledDeltaTime;
			channel.Sources[channel.Current].volume = volume * Evaluate(Settings.PlayingVolumeCurve, Settings.PlayingVolumeTime, channel.Time, true);

			var previous = channel.Sources[1 - channel.Current];
			if (previous.clip == null)
			{
				return;
			}
			previous.volume = channel.PreviousVolume * Evaluate(Settings.FadingVolumeCurve, Settings.FadingVolumeTime, channel.Time, false);
			if (channel.Time >= Settings.FadingVolumeTime)
			{
				previous.Stop();
				previous.clip = null;
			}
		}

		/// <summary>
		/// A curve without keys counts as a straight rise or fall.
		/// </summary>
		private static float Evaluate(AnimationCurve curve, float duration, float time, bool isRising)
		{
			float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
			if (curve == null || curve.length == 0)
			{
				return isRising ? t : 1f - t;
			}
			return curve.Evaluate(t);
		}
	}
}
