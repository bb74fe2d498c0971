/*
 * Keeps one world-space particle parked on the rigidbody so particle forces such as wind push it.
 * Each physics step adds the particle's gained velocity to the body, then resets the particle.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]

public class RigidbodyParticleWind : MonoBehaviour
{
	public Transform 							obj;
	private ParticleSystem 						particlesSystem;
	private ParticleSystem.Particle[] 			particles;
	private Rigidbody 							myRigidbody;

    void Start()
    {
        particlesSystem = gameObject.GetComponent<ParticleSystem>();
        particles = new ParticleSystem.Particle[1];
        SetupParticleSystem();
		myRigidbody = gameObject.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        particlesSystem.GetParticles(particles);
        // The velocity the particle picked up since the last step is handed to the body.
        myRigidbody.velocity += particles[0].velocity;

        particles[0].position = myRigidbody.position;
        particles[0].velocity = Vector3.zero;
        particlesSystem.SetParticles(particles, 1);
    }

    void SetupParticleSystem()
    {
		// Infinite lifetime and a one-particle cap keep the same particle alive at index 0.
		particlesSystem.startLifetime = float.PositiveInfinity;
		particlesSystem.startSpeed = 0.0f;
		particlesSystem.simulationSpace = ParticleSystemSimulationSpace.World;
		particlesSystem.maxParticles = 1;
		particlesSystem.emissionRate = 1f;

		particlesSystem.Emit(1);
		particlesSystem.GetParticles(particles);
		particles[0].position = Vector3.zero;
		particlesSystem.SetParticles(particles, 1);
    }
}
