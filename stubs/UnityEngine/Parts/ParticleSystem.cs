// Stand-in for UnityEngine.ParticleSystem (Unity engine): main and emission modules writing through to the system,
// the legacy properties, and a simple simulation (emission by rate while playing, particles move by velocity and die;
// with external forces on, wind zones accelerate them).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
		Custom = 2
	}

	public enum ParticleSystemGradientMode
	{
		Color = 0,
		Gradient = 1,
		TwoColors = 2,
		TwoGradients = 3,
		RandomColor = 4
	}

	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] private float _duration = 5f;
		[SerializeField] private bool _loop = true;
		[SerializeField] private bool _playOnAwake = true;
		[SerializeField] private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
		[SerializeField] private MinMaxCurve _startLifetime = new MinMaxCurve(5f);
		[SerializeField] private MinMaxCurve _startSpeed = new MinMaxCurve(5f);
		[SerializeField] private ParticleSystemSimulationSpace _simulationSpace;
		[SerializeField] private int _maxParticles = 1000;
		[SerializeField] private float _simulationSpeed = 1f;
		[SerializeField] private bool _emissionEnabled = true;
		[SerializeField] private MinMaxCurve _rateOverTime = new MinMaxCurve(10f);
		[SerializeField] private bool _externalForces;

		private readonly List<Particle> _particles = new List<Particle>();
		private bool _playing;
		private bool _emitting;
		private float _time;
		private float _toEmit;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public bool isPlaying { get { return _playing; } }
		public int particleCount { get { return _particles.Count; } }

		public Color startColor { get { return _startColor.color; } set { _startColor = new MinMaxGradient(value); } }
		public float startLifetime { get { return _startLifetime.constant; } set { _startLifetime = value; } }
		public float startSpeed { get { return _startSpeed.constant; } set { _startSpeed = value; } }
		public ParticleSystemSimulationSpace simulationSpace { get { return _simulationSpace; } set { _simulationSpace = value; } }
		public int maxParticles { get { return _maxParticles; } set { _maxParticles = Math.Max(0, value); } }
		public float emissionRate { get { return _rateOverTime.constant; } set { _rateOverTime = value; } }
		public float playbackSpeed { get { return _simulationSpeed; } set { _simulationSpeed = value; } }

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (!system._emitting)
				{
					system._time = 0f;
					system._toEmit = 0f;
				}
				system._playing = system._emitting = true;
			}
		}

		// Stops emitting; particles already alive finish their lifetime.
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system._playing = system._emitting = false;
		}

		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system._particles.Clear();
		}

		public void Emit(int count)
		{
			// Custom simulation space is handled as local here; Unity simulates it in the frame of
			// the custom space's transform.
			bool world = _simulationSpace == ParticleSystemSimulationSpace.World;
			for (int i = 0; i < count && _particles.Count < _maxParticles; i++)
			{
				float lifetime = _startLifetime.Sample();
				// There is no shape module: every particle starts at the system's origin heading
				// straight along its forward axis, where Unity's default cone spreads them.
				Vector3 direction = world ? transform.rotation * Vector3.forward : Vector3.forward;
				_particles.Add(new Particle
				{
					position = world ? transform.position : Vector3.zero,
					velocity = direction * _startSpeed.Sample(),
					startColor = _startColor.Sample(_duration > 0f ? _time / _duration : 0f),
					startLifetime = lifetime,
					remainingLifetime = lifetime
				});
			}
		}

		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size = -1)
		{
			int count = Math.Min(size < 0 ? particles.Length : Math.Min(size, particles.Length), _maxParticles);
			_particles.Clear();
			for (int i = 0; i < count; i++)
				_particles.Add(particles[i]);
		}

		private IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		private void OnEnable()
		{
			if (_playOnAwake)
				Play(false);
		}

		private void OnDisable()
		{
			_playing = _emitting = false;
			_particles.Clear();
		}

		private void Update()
		{
			float dt = Time.deltaTime * _simulationSpeed;
			if (_emitting)
			{
				_time += dt;
				if (_emissionEnabled)
				{
					_toEmit += _rateOverTime.Sample() * dt;
					int count = (int)_toEmit;
					_toEmit -= count;
					Emit(count);
				}
				if (_time >= _duration)
				{
					if (_loop && _duration > 0f)
						_time %= _duration;
					else
						_emitting = false;
				}
			}
			Vector3 wind = Vector3.zero;
			if (_externalForces)
			{
				// Each zone pushes every particle along its forward axis at its main strength
				// wherever the particle is; Unity's spherical zones, turbulence and pulses have no
				// counterpart here.
				foreach (WindZone zone in FindObjectsOfType<WindZone>())
					wind += zone.transform.rotation * Vector3.forward * zone._windMain;
			}
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				Particle particle = _particles[i];
				particle.remainingLifetime -= dt;
				particle.velocity += wind * dt;
				if (particle.remainingLifetime <= 0f)
				{
					_particles.RemoveAt(i);
					continue;
				}
				particle.position += particle.velocity * dt;
				_particles[i] = particle;
			}
			// A system that has finished its duration stays playing until its last particle dies.
			if (_playing && !_emitting && _particles.Count == 0)
				_playing = false;
		}

		public struct MainModule
		{
			private readonly ParticleSystem _system;

			internal MainModule(ParticleSystem system) { _system = system; }

			public float duration { get { return _system._duration; } set { _system._duration = value; } }
			public bool loop { get { return _system._loop; } set { _system._loop = value; } }
			public bool playOnAwake { get { return _system._playOnAwake; } set { _system._playOnAwake = value; } }
			public MinMaxGradient startColor { get { return _system._startColor; } set { _system._startColor = value; } }
			public MinMaxCurve startLifetime { get { return _system._startLifetime; } set { _system._startLifetime = value; } }
			public MinMaxCurve startSpeed { get { return _system._startSpeed; } set { _system._startSpeed = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return _system._simulationSpace; } set { _system._simulationSpace = value; } }
			public int maxParticles { get { return _system.maxParticles; } set { _system.maxParticles = value; } }
			public float simulationSpeed { get { return _system._simulationSpeed; } set { _system._simulationSpeed = value; } }
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system) { _system = system; }

			public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return _system._rateOverTime; } set { _system._rateOverTime = value; } }
		}

		[Serializable]
		public struct MinMaxCurve
		{
			[SerializeField] private ParticleSystemCurveMode _mode;
			[SerializeField] private float _min;
			[SerializeField] private float _max;

			public MinMaxCurve(float constant)
			{
				_mode = ParticleSystemCurveMode.Constant;
				_min = 0f;
				_max = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				_mode = ParticleSystemCurveMode.TwoConstants;
				_min = min;
				_max = max;
			}

			public ParticleSystemCurveMode mode { get { return _mode; } set { _mode = value; } }
			public float constant { get { return _max; } set { _max = value; } }
			public float constantMin { get { return _min; } set { _min = value; } }
			public float constantMax { get { return _max; } set { _max = value; } }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }

			// Curve modes have no curves here and act as their constant.
			internal float Sample() { return _mode == ParticleSystemCurveMode.TwoConstants ? Random.Range(_min, _max) : _max; }
		}

		[Serializable]
		public struct MinMaxGradient
		{
			[SerializeField] private ParticleSystemGradientMode _mode;
			[SerializeField] private Color _color;
			[SerializeField] private Gradient _gradient;

			public MinMaxGradient(Color color)
			{
				_mode = ParticleSystemGradientMode.Color;
				_color = color;
				_gradient = null;
			}

			public MinMaxGradient(Gradient gradient)
			{
				_mode = ParticleSystemGradientMode.Gradient;
				_color = Color.white;
				_gradient = gradient;
			}

			public ParticleSystemGradientMode mode { get { return _mode; } set { _mode = value; } }
			public Color color { get { return _color; } set { _color = value; } }
			public Gradient gradient { get { return _gradient; } set { _gradient = value; } }

			// Gradient mode follows the system's time through its duration; random colour picks a point at random.
			internal Color Sample(float systemTime)
			{
				// Two-colour mode gives only the one colour here, where Unity picks at random
				// between its two colours; two-gradient mode samples one gradient at a random
				// point.
				if (_gradient == null || _mode == ParticleSystemGradientMode.Color || _mode == ParticleSystemGradientMode.TwoColors)
					return _color;
				bool random = _mode == ParticleSystemGradientMode.RandomColor || _mode == ParticleSystemGradientMode.TwoGradients;
				return _gradient.Evaluate(random ? Random.value : systemTime);
			}
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public Color startColor { get; set; }
			public float startLifetime { get; set; }
			public float remainingLifetime { get; set; }
		}
	}
}
