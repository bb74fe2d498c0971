using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Plays every particle system under this object from the start.
	/// </summary>
	public class ParticlesRunner : MonoBehaviour
	{
		public void Run()
		{
			gameObject.SetActive(true);
			foreach (var particles in GetComponentsInChildren<ParticleSystem>(true))
			{
				particles.Stop(false);
				particles.Play(false);
			}
		}

		/// <summary>
		/// Emission time plus the lifetime of the last particles emitted.
		/// </summary>
		public static float GetParticlesDuration(ParticleSystem particles)
		{
			return particles.main.duration + particles.startLifetime;
		}
	}
}
