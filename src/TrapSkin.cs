/*
 * Trap visuals: Catched and Released events, a caught flag, and a progress event that is fired
 * while a catch is pending.
 */
using UnityEngine;
using UnityEngine.Events;

public class TrapSkin : MainGameplayTileSkin {
	[Space]
	[Header( "Trap" )]
	public UnityEvent Catched;
	public UnityEvent Released;
	public Fentalia.UnityFloatEvent WillCatch;
	[HideInInspector]
	public bool IsWillCatch;
	private bool _isCaught;
 
	/// <summary>
	/// The empty override replaces the base class's Start.
	/// </summary>
	protected override void Start() {
		// to override and do nothing
	}

	public void InvokeCaughtEvent( bool isSilent = false ) {
		Catched.Invoke();
		if ( !isSilent ) {
			Fentalia.SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("TrapCatch");
		}
		_isCaught = true;
	}
	
	public void InvokeReleasedEvent() {
		Released.Invoke();
		_isCaught = false;
	}
	
	public override void UpdateMoveDistance( float moveDistance ) {
		// Only a pending catch, set through Cell.SetWillCatch, drives the progress event.
		if ( IsWillCatch ) {
			WillCatch.Invoke( moveDistance );
		}
	}
}
