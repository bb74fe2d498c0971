/*
 * Tile skin that exposes a Bumped event for inspector hookups.
 */
using UnityEngine;
using UnityEngine.Events;

public class ImpudentSkin : MainGameplayTileSkin {
	[Space]
	[Header( "Impudent" )]
	public UnityEvent Bumped;
}
