/*
 * Visuals for an energy slot: UnityEvents for key-in and key-out, plus a progress event that is
 * driven while a key-in or key-out is pending.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnergySkin : MainGameplayTileSkin {
	[Space]
	[Header( "Energy" )]
	[SerializeField]
	private UnityEvent _keyIn;
	[SerializeField]
	private UnityEvent _keyOut;
	[SerializeField]
	private Fentalia.UnityFloatEvent _willKeyIn;
	[HideInInspector]
	public bool IsWillKeyIn;
	[HideInInspector]
	public bool IsWillKeyOut;

	
	public void InvokeKeyIn( bool isSilent = false ) {
		_keyIn.Invoke();
		if ( !isSilent ) {
			Fentalia.SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("EnergyIn");
		}
	}
	
	public void InvokeKeyOut() {
		_keyOut.Invoke();
	}

	public override void UpdateMoveDistance( float moveDistance ) {
		if ( IsWillKeyIn ) {
			_willKeyIn.Invoke( moveDistance );
		}
		else if ( IsWillKeyOut ) {
			// Key-out reuses the key-in progress event in reverse: at moveDistance 0.25 it
			// receives 0.75.
			_willKeyIn.Invoke( 1f - moveDistance );
		}
	}
}
