/*
 * Effect that drives every particle system under its object, inactive ones included: Enable and
 * Disable toggle emission, and Float0 sets the alpha of each start color.
 */
using UnityEngine;

namespace Fentalia {
	public class ParticleSystemEffect : BaseEffectBehaviour, IEffect {
		private ParticleSystem[] _particleSystems;

		public float Float0 {
			// The getter reads only the first system and throws if there are none.
			get { return _particleSystems[0].startColor.a; }

			set {
				foreach ( var ps in _particleSystems ) {
					var psc = ps.startColor;
					psc.a = value;
					ps.startColor = psc;
				}
			}
		}

		public void Enable() {
			int i = _particleSystems.Length;

			while ( --i >= 0 ) {
				var emm = _particleSystems[i].emission;
				emm.enabled = true;
			}
		}

		public void Disable() {
			int i = _particleSystems.Length;

			while ( --i >= 0 ) {
				var emm = _particleSystems[i].emission;
				emm.enabled = false;
			}
		}

		private void Awake() {
			_particleSystems = GetComponentsInChildren<ParticleSystem>( true );
		}
	}
}
