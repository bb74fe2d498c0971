// Stand-in for UnityEngine physics (Unity engine): Rigidbody (forces change velocity, gravity, drag and velocity move
// the transform each fixed step; no collisions), ForceMode, Physics.gravity, colliders and WindZone.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
	}

	public class Rigidbody : Component
	{
		private const float Rad2Deg = 57.29578f;

		[field: SerializeField] public float mass { get; set; } = 1f;
		[field: SerializeField] public float drag { get; set; }
		[field: SerializeField] public float angularDrag { get; set; } = 0.05f;
		[field: SerializeField] public bool useGravity { get; set; } = true;
		[field: SerializeField] public bool isKinematic { get; set; }

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
				velocity += Change(force, mode);
		}

		// The inertia of a body is taken as its mass.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
				angularVelocity += Change(torque, mode);
		}

		// The force falls off linearly to zero at the radius (radius 0: full force at any distance); the upwards
		// modifier moves the explosion's centre down.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
			float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 offset = position - (explosionPosition - new Vector3(0f, upwardsModifier, 0f));
			float distance = offset.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
				return;
			float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 direction = distance > 1e-6f ? offset / distance : new Vector3(0f, 1f, 0f);
			AddForce(direction * (explosionForce * scale), mode);
		}

		private Vector3 Change(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return force * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
				case ForceMode.Impulse: return force / mass;
				default: return force;
			}
		}

		private void FixedUpdate()
		{
			if (isKinematic)
				return;
			float dt = Time.fixedDeltaTime;
			if (useGravity)
				velocity += Physics.gravity * dt;
			velocity *= 1f / (1f + drag * dt);
			angularVelocity *= 1f / (1f + angularDrag * dt);
			transform.position += velocity * dt;
			if (angularVelocity != Vector3.zero)
				transform.rotation = Quaternion.Euler(angularVelocity * (dt * Rad2Deg)) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
	}

	public class SphereCollider : Collider
	{
	}

	public class MeshCollider : Collider
	{
		[field: SerializeField] public Mesh sharedMesh { get; set; }
	}

	// Directional wind along the zone's forward axis, pushing particle systems whose external forces are on.
	public class WindZone : Component
	{
		[SerializeField] internal float _windMain = 1f;
	}
}
