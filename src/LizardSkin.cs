/*
 * Tile skin that switches between a moving phase and a staying phase. Each phase lasts a number of
 * moves taken from the gameplay settings, and the tile is moveable only while moving.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class LizardSkin : MainGameplayTileSkin {
	[Space]
	[Header( "Lizard" )]
	public UnityEvent StartedStaying;
	public UnityEvent StartedMoving;
	public Fentalia.UnityFloatEvent StayState;
	public Fentalia.UnityFloatEvent MoveState;
	[NonSerialized]
	public int LizardCounter;
	[NonSerialized]
	public bool IsLizardMoving;
	
	public override bool IsMoveable { get { return IsLizardMoving; } }
	
	public override AfterMoveResult AfterMove() {
		// Each call uses up one move; at zero the phase flips and the counter reloads with the new
		// phase's length. With a run count of 3, the lizard is moveable for three moves after
		// Awake and then switches to staying.
		if ( ( LizardCounter -= 1 ) <= 0 ) {
			IsLizardMoving = !IsLizardMoving;
			
			if ( IsLizardMoving ) {
				Fentalia.SceneSingleton<GameScene>.Instance.SoundManager.PlaySound( "LizardSpin" );
				StartedMoving.Invoke();
			}
			else {
				StartedStaying.Invoke();
			}
			
			LizardCounter = IsLizardMoving ? Fentalia.SceneSingleton<GameScene>.Instance.GameplaySettings.LizardRunMovesCount : Fentalia.SceneSingleton<GameScene>.Instance.GameplaySettings.LizardRelaxMovesCount;
		}

		InvokeStateEvent();
		return AfterMoveResult.None;
	}
	
	private void InvokeStateEvent() {
		// Progress within the phase: with 4 relax moves and 1 left, it is 1 - 1/4 = 0.75; right
		// after a flip the counter is full, so progress is 0.
		float normalizedProgress = IsLizardMoving ?
			1 - LizardCounter / (float)Fentalia.SceneSingleton<GameScene>.Instance.GameplaySettings.LizardRunMovesCount :
			1 - LizardCounter / (float)Fentalia.SceneSingleton<GameScene>.Instance.GameplaySettings.LizardRelaxMovesCount;
		
		if ( IsLizardMoving ) {
			MoveState.Invoke( normalizedProgress );
		}
		else {
			StayState.Invoke( normalizedProgress );
		}
	}
	
	protected override void Awake() {
		base.Awake();
		// Every lizard starts in the moving phase.
		IsLizardMoving = true;
		StartedMoving.Invoke();
		LizardCounter = Fentalia.SceneSingleton<GameScene>.Instance.GameplaySettings.LizardRunMovesCount;
	}
}
