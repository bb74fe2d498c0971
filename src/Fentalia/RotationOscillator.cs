using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Idle motion: rocks the local rotation around the one it had in Awake, each axis a sine of
	/// its amplitude in degrees, from a random phase.
	/// </summary>
	public class RotationOscillator : MonoBehaviour
	{
		[SerializeField]
		private Vector3 _amplitude = new Vector3(0f, 0f, 3f);
		[SerializeField]
		private float _frequency = 0.3f;

		private Vector3 _origin;
		private float _phase;

		private void Awake()
		{
			_origin = transform.localEulerAngles;
			_phase = Random.Range(0f, 1f);
		}

		private void Update()
		{
			float wave = Mathf.Sin(2f * Mathf.PI * (_frequency * Time.time + _phase));
			transform.localEulerAngles = _origin + _amplitude * wave;
		}
	}
}
