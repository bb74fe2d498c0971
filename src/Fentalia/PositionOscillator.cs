using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Idle motion: sways the local position around the one it had in Awake, each axis a sine of
	/// its amplitude, from a random phase.
	/// </summary>
	public class PositionOscillator : MonoBehaviour
	{
		[SerializeField]
		private Vector3 _amplitude = new Vector3(0f, 0.005f, 0f);
		[SerializeField]
		private float _frequency = 0.5f;

		private Vector3 _origin;
		private float _phase;

		private void Awake()
		{
			_origin = transform.localPosition;
			_phase = Random.Range(0f, 1f);
		}

		private void Update()
		{
			float wave = Mathf.Sin(2f * Mathf.PI * (_frequency * Time.time + _phase));
			transform.localPosition = _origin + _amplitude * wave;
		}
	}
}
