/*
 * Manages effect prefabs on a game object, each reachable by index or name, that can be spawned as
 * children, destroyed, and switched on or off through their IEffect component. Awake numbers the
 * contexts and builds the name map, and Start spawns effects according to StartMode. Every real
 * spawn, destroy, enable and disable raises the matching C# event. The public int-argument methods
 * suit UnityEvent hookups, and a cloned object calls SetupCloneFrom before Start to adopt the
 * copied children instead of spawning new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fentalia {
	public class GameObjectEffects : MonoBehaviour {
		public class EffectEventArgs : EventArgs {
			public readonly EffectContext EffectContext;

			public EffectEventArgs( EffectContext effectContext ) {
				EffectContext = effectContext;
			}
		}

		[Serializable]
		public class EffectContext {
			/// <summary>
			/// Key for the name map; null or empty names are left out.
			/// </summary>
			public string Name;
			public bool InstantiateAtStart;
			public GameObject Prefab;
			[NonSerialized]
			public int Index;
			[NonSerialized]
			public GameObject EffectObject;
			[NonSerialized]
			public IEffect Effect;
			/// <summary>
			/// When false, instantiating again destroys the existing instance and spawns a new one;
			/// when true, a second instantiate does nothing.
			/// </summary>
			public bool ReuseEffectInstance = true;
		}

		public enum StartMode {
			UseEffectSettings,
			InstantiateOneRandom,
			DoNothing
		}

		[SerializeField]
		private StartMode _startMode;
		public EffectContext[] EffectContexts;
		/// <summary>
		/// Built in Awake, so name lookups before Awake fail and an unknown name throws
		/// KeyNotFoundException; if two contexts share a name, the later one wins.
		/// </summary>
		private Dictionary<string, EffectContext> _map;
		/// <summary>
		/// Set by SetupCloneFrom so that Start skips its spawning.
		/// </summary>
		private bool _isCloning;

		public event EventHandler<EffectEventArgs> DidInstantiate;
		public event EventHandler<EffectEventArgs> WillDestroy;
		public event EventHandler<EffectEventArgs> DidEnable;
		public event EventHandler<EffectEventArgs> WillDisable;

		public void DestroyAllInstanciatedEffects() {
			int c = EffectContexts.Length;

			for ( int i = 0; i < c; i++ ) {
				var ec = EffectContexts[i];

				if ( ec.EffectObject != null ) {
					DestroyEffect( ec );
				}
			}
		}

		public void InstantiateEffect( int index ) {
			var ec = EffectContexts[index];
			InstantiateEffect( ec );
		}

		/// <summary>
		/// Destroys only when an instance exists, so WillDestroy is not raised for an empty
		/// context.
		/// </summary>
		public void DestroyEffectIfInstanciated( int index ) {
			var ec = EffectContexts[index];

			if ( ec.EffectObject != null ) {
				DestroyEffect( ec );
			}
		}

		public void EnableEffect( int index ) {
			var ec = EffectContexts[index];
			EnableEffect( ec );
		}

		public void DisableEffect( int index ) {
			var ec = EffectContexts[index];
			DisableEffect( ec );
		}

		/// <summary>
		/// Ignored when the effect is not spawned or its object has no effect component.
		/// </summary>
		public void SetFloat0( int index, float val ) {
			var ec = EffectContexts[index];

			if ( ec.Effect != null ) {
				ec.Effect.Float0 = val;
			}
		}
		 
		public void InstantiateByName( string name ) {
			var ec = _map[name];
			InstantiateEffect( ec );
		}

		public void DestroyByName( string name ) {
			var ec = _map[name];

			if ( ec.EffectObject != null ) {
				DestroyEffect( ec );
			}
		}

		public void EnableByName( string name ) {
			var ec = _map[name];
			EnableEffect( ec );
		}
 
		public void DisableByName( string name ) {
			var ec = _map[name];
			DisableEffect( ec );
		}
 
		public void SetFloat0ByNmae( string name, float val ) {
			var ec = _map[name];

			if ( ec.Effect != null ) {
				ec.Effect.Float0 = val;
			}
		}

		// act as On Event methods, so an event can be attached to a method with one argument - the index
		public void OnInstantiateEnabledEffectByIndex( int index ) {
			var ec = EffectContexts[index];
			InstantiateEffect( ec );
			EnableEffect( ec );
		}

		/// <summary>
		/// Spawns and then disables, leaving the object present but the effect off; if it is
		/// already spawned and reuse is on, only the disable happens.
		/// </summary>
		public void OnInstantiateDisabledEffectByIndex( int index ) {
			var ec = EffectContexts[index];
			InstantiateEffect( ec );
			DisableEffect( ec );
		}

		public void OnDestroyEffectByIndex( int index ) {
			var ec = EffectContexts[index];
			DestroyEffect( ec );
		}

		public void OnEnableEffectByIndex( int index ) {
			var ec = EffectContexts[index];
			EnableEffect( ec );
		}
 
		public void OnDisableEffectByIndex( int index ) {
			var ec = EffectContexts[index];
			DisableEffect( ec );
		}
 
		/// <summary>
		/// Maps each effect the source has spawned to this object's child at the same sibling
		/// index. This relies on the clone having the same children in the same order and at least
		/// as many contexts as this one.
		/// </summary>
		public void SetupCloneFrom( GameObjectEffects other ) {
			// Start is skipped on a clone so it doesn't spawn a second copy over the adopted
			// children.
			_isCloning = true;

			for ( int i = 0; i < EffectContexts.Length; i++ ) {
				var otherEc = other.EffectContexts[i];

				if ( otherEc.EffectObject == null ) {
					continue;
				}

				var ec = EffectContexts[i];
				var trform = transform.GetChild( otherEc.EffectObject.transform.GetSiblingIndex() );
				ec.EffectObject = trform.gameObject;
				ec.Effect = ec.EffectObject.GetComponent<BaseEffectBehaviour>();
			}
		}
 
		private void Awake() {
			_map = new Dictionary<string, EffectContext>( EffectContexts.Length );

			for ( int i = 0; i < EffectContexts.Length; i++ ) {
				var ec = EffectContexts[i];
				// Index records each context's position so that event handlers can tell which one
				// fired.
				ec.Index = i;

				if ( !string.IsNullOrEmpty( ec.Name ) ) {
					_map[ec.Name] = ec;
				}
			}
		}
 
		private void Start() {
			if ( _isCloning ) {
				return;
			}

			int count = EffectContexts.Length;
			// DoNothing matches no case, so nothing is spawned.
			switch ( _startMode ) {
				case StartMode.UseEffectSettings: {
					for ( int i = 0; i < count; i++ ) {
						var ec = EffectContexts[i];

						if ( ec.InstantiateAtStart ) {
							InstantiateEffect( ec );
							EnableEffect( ec );
						}
					}

					break;
				}

				case StartMode.InstantiateOneRandom: {
					// Integer Random.Range excludes the upper bound, so any of the count contexts
					// can be chosen; an empty array yields index 0 and throws.
					var ec = EffectContexts[UnityEngine.Random.Range( 0, count )];
					InstantiateEffect( ec );
					EnableEffect( ec );

					break;
				}
			}
		}

		/// <summary>
		/// Spawned as a child with its local transform kept (worldPositionStays false);
		/// DidInstantiate fires only when an object is actually created.
		/// </summary>
		private void InstantiateEffect( EffectContext effectContext ) {
			if ( !effectContext.ReuseEffectInstance && effectContext.EffectObject != null ) {
				DestroyEffect( effectContext );
			}

			if ( effectContext.EffectObject != null ) {
				return;
			}

			effectContext.EffectObject = Instantiate( effectContext.Prefab, transform, false );
			effectContext.Effect = effectContext.EffectObject.GetComponent<BaseEffectBehaviour>();
			RaiseEvent( DidInstantiate, effectContext );
		}

		private void DestroyEffect( EffectContext effectContext ) {
			// Raised before destruction so handlers can still use the object.
			RaiseEvent( WillDestroy, effectContext );
			Destroy( effectContext.EffectObject );
			effectContext.EffectObject = null;
			effectContext.Effect = null;
		}

		private void EnableEffect( EffectContext effectContext ) {
			// Skipped silently when nothing is spawned. DidEnable is raised after enabling, while
			// WillDisable is raised before disabling.
			if ( effectContext.Effect == null ) {
				return;
			}

			effectContext.Effect.Enable();
			RaiseEvent( DidEnable, effectContext );
		}

		private void DisableEffect( EffectContext effectContext ) {
			if ( effectContext.Effect == null ) {
				return;
			}

			RaiseEvent( WillDisable, effectContext );
			effectContext.Effect.Disable();
		}

		private void RaiseEvent( EventHandler<EffectEventArgs> @event, EffectContext effectContext ) {
			// The null-conditional call skips events that have no subscribers.
			@event?.Invoke( this, new EffectEventArgs( effectContext ) );
		}

		[System.Diagnostics.Conditional( "UNITY_ASSERTIONS" )]
		private void AssertIsIndexValid( int i ) {
		}
 
		[System.Diagnostics.Conditional( "UNITY_ASSERTIONS" )]
		private void AssertIsKeyValid( string key ) {
		}
	}
}
