using UnityEngine;

namespace Fentalia
{
	public class SpeechGenerator : MonoBehaviour
	{
		public string SoundId;

		[SerializeField]
		private SoundManager _soundManager;


		[SerializeField]
		private GameObject _audioSourcePrefab;


		[SerializeField]
		private RangeFloat _interval;

		[SerializeField]
		private float _destroyDelay = 10f;

		private bool _isPlaying = false;


		public void Play()
		{
			_isPlaying = true;

			// A call scheduled by an earlier Play is dropped, so only one chain runs.
			CancelInvoke("DoPlay");
			DoPlay();
		}

		/// <summary>
		/// Reschedules itself through Invoke after each play; Stop cancels the scheduled call.
		/// </summary>
		private void DoPlay()
		{
			if (!_isPlaying)
			{
				return;
			}

			GameObject audioPlayer = Instantiate(_audioSourcePrefab);
			audioPlayer.transform.SetParent(transform, false);
			_soundManager.PlaySound(SoundId, gameObject, audioPlayer, _destroyDelay);

			// Each gap is a fresh random value between Left and Right.
			Invoke("DoPlay", Random.Range(_interval.Left, _interval.Right));
		}

		public void Stop()
		{
			_isPlaying = false;
			CancelInvoke("DoPlay");
		}

	}
}
