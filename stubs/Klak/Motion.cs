// Stand-in for Klak Motion (Keijiro's procedural motion components): BrownianMotion and SmoothFollow.
using UnityEngine;

namespace Klak.Motion
{
	/// <summary>
	/// Moves and turns its transform each Update by fractal gradient noise around the pose it had at
	/// Start; frequency and amplitude may change while it runs.
	/// </summary>
	public class BrownianMotion : MonoBehaviour
	{
		private const int Octaves = 3;

		public float positionFrequency = 0.2f;
		public float positionAmplitude = 0.5f;
		public float rotationFrequency = 0.2f;
		public float rotationAmplitude = 10f;

		private Vector3 _initialPosition;
		private Quaternion _initialRotation;
		private float _positionTime;
		private float _rotationTime;
		private float[] _offsets;

		private void Start()
		{
			_initialPosition = transform.localPosition;
			_initialRotation = transform.localRotation;
			_offsets = new float[6];
			for (int i = 0; i < _offsets.Length; i++)
			{
				_offsets[i] = Random.Range(-1000f, 1000f);
			}
		}

		private void Update()
		{
			_positionTime += Time.deltaTime * positionFrequency;
			_rotationTime += Time.deltaTime * rotationFrequency;

			var p = new Vector3(Fbm(_positionTime + _offsets[0]), Fbm(_positionTime + _offsets[1]), Fbm(_positionTime + _offsets[2]));
			var r = new Vector3(Fbm(_rotationTime + _offsets[3]), Fbm(_rotationTime + _offsets[4]), Fbm(_rotationTime + _offsets[5]));

			transform.localPosition = _initialPosition + p * positionAmplitude;
			transform.localRotation = Quaternion.Euler(r * rotationAmplitude) * _initialRotation;
		}

		/// <summary>Sum of octaves of gradient noise, each at twice the rate and half the weight; about -1..1.</summary>
		private static float Fbm(float x)
		{
			float sum = 0f;
			float weight = 0.5f;
			for (int i = 0; i < Octaves; i++)
			{
				sum += Noise(x) * weight;
				x *= 2f;
				weight *= 0.5f;
			}
			return sum / 0.875f;
		}

		/// <summary>1D gradient noise: a hashed slope at each integer, blended with a quintic fade.</summary>
		private static float Noise(float x)
		{
			int i = (int)System.Math.Floor(x);
			float f = x - i;
			float a = Gradient(i) * f;
			float b = Gradient(i + 1) * (f - 1f);
			float u = f * f * f * (f * (f * 6f - 15f) + 10f);
			return (a + (b - a) * u) * 2f;
		}

		private static float Gradient(int i)
		{
			uint h = unchecked((uint)i * 0x9E3779B1u);
			h ^= h >> 15;
			h = unchecked(h * 0x85EBCA77u);
			h ^= h >> 13;
			return (h & 0xFFFF) / 32767.5f - 1f;
		}
	}

	/// <summary>Eases its transform toward the target's position and rotation each Update.</summary>
	public class SmoothFollow : MonoBehaviour
	{
		public Transform target;
		public float positionSpeed = 2f;
		public float rotationSpeed = 2f;

		private void Update()
		{
			if (target == null)
			{
				return;
			}

			float dt = Time.deltaTime;
			transform.position = Vector3.LerpUnclamped(transform.position, target.position, 1f - Mathf.Exp(-positionSpeed * dt));
			transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, 1f - Mathf.Exp(-rotationSpeed * dt));
		}
	}
}
