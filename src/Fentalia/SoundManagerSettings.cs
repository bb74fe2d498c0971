/*
 * ScriptableObject asset holding audio configuration: mixers and mixer groups, volume curves with
 * durations for playing and for fading, and the lists of sounds, music clips and looped effects.
 */
using UnityEngine;
using UnityEngine.Audio;


namespace Fentalia
{
	public class SoundManagerSettings : ScriptableObject
	{
		public AudioMixer[]			AudioMixers;				
		public AudioMixer[]			PitchingAudioMixers;
		public AudioMixerGroup		SfxAudioGroup;
		public AudioMixerGroup		MusicAudioGroup;

		[Space (10)]public AudioMixer[] SoundMixers;
		public AudioMixer MusicMixer;

		[Space (10)]public AnimationCurve	PlayingVolumeCurve;
		public float						PlayingVolumeTime;

		public AnimationCurve	FadingVolumeCurve;
		public float			FadingVolumeTime;

		public Sound[]			Sounds;
		public AudioClip[]		Music;
		public LoopedSFX[]		LoopedSFXs;
	}
}
