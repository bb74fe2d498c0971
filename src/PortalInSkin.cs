/*
 * Entry portal that runs a teleport between its cell and the linked exit portal's cell.
 * StartTeleport, then UpdateMoveDistance during the move, then EndTelepot or CancelTelepot each
 * fire paired events on both portals and on the tiles in both cells. The link must first be made
 * through PortalSkin.LinkPortals.
 */
using UnityEngine;
using UnityEngine.Events;


public class PortalInSkin : PortalSkin {
	private PortalOutSkin _portalOutSkin;
	private bool _isTeleporting;
	
	/// <summary>
	/// While teleporting, the tile here is hidden from the matcher, because TileTypeForMatcher
	/// returns None.
	/// </summary>
	public override bool AllowMatchTileIfPresented { get { return !_isTeleporting; } }
	public bool IsTeleporting { get { return _isTeleporting; } }
	
	public void LinkToPortalOut( PortalOutSkin portalOutSkin ) {
		_portalOutSkin = portalOutSkin;
	}
	
	public void StartTeleport() {
		_isTeleporting = true;
		PortalInStart.Invoke();
		
		if ( Cell.Tile != null && Cell.Tile.Skin != null ) {
			Cell.Tile.Skin.PortalInStart.Invoke();
		}
		
		_portalOutSkin.PortalOutStart.Invoke();
		
		if ( _portalOutSkin.Cell.Tile != null && _portalOutSkin.Cell.Tile.Skin != null ) {
			_portalOutSkin.Cell.Tile.Skin.PortalOutStart.Invoke();
			
			// With scaling on, the arriving tile starts at zero scale and grows as
			// UpdateMoveDistance runs.
			if ( Cell.MyDesk.UseScaleInPortals ) {
				_portalOutSkin.Cell.Tile.MyTransform.localScale = new Vector3( 0, 0, 0 );
			}
		}
	}
	
	public void EndTelepot() {
		_isTeleporting = false;
		PortalInEnd.Invoke();
		
		if ( Cell.Tile != null && Cell.Tile.Skin != null ) {
			Cell.Tile.Skin.PortalInEnd.Invoke();
		}
		
		_portalOutSkin.PortalOutEnd.Invoke();
		
		if ( _portalOutSkin.Cell.Tile != null && _portalOutSkin.Cell.Tile.Skin != null ) {
			_portalOutSkin.Cell.Tile.Skin.PortalOutEnd.Invoke();
		}
	}
	
	public void CancelTelepot() {
		_isTeleporting = false;
		PortalInCancel.Invoke();

		if ( Cell.Tile != null && Cell.Tile.Skin != null ) {
			Cell.Tile.Skin.PortalInCancel.Invoke();
		}
		
		_portalOutSkin.PortalOutCancel.Invoke();
		
		if ( _portalOutSkin.Cell.Tile != null && _portalOutSkin.Cell.Tile.Skin != null ) {
			_portalOutSkin.Cell.Tile.Skin.PortalOutCancel.Invoke();
		}
	}

	/// <summary>
	/// Unlike the start, end and cancel methods, this assumes both cells hold a tile with a skin.
	/// At moveDistance 0.3 the entry side gets 0.3 and its tile is scaled to 0.7, while the exit
	/// side gets 0.7 and its tile is scaled to 0.3.
	/// </summary>
	public override void UpdateMoveDistance( float moveDistance ) {
		if ( !_isTeleporting ) {
			return;
		}
		
		PortalInMove.Invoke( moveDistance );
		Cell.Tile.Skin.PortalInMove.Invoke( moveDistance );
		float moveDistanceRev = 1f - moveDistance;
		_portalOutSkin.PortalOutMove.Invoke( moveDistanceRev );
		_portalOutSkin.Cell.Tile.Skin.PortalOutMove.Invoke( moveDistanceRev );

		if ( Cell.MyDesk.UseScaleInPortals ) {
			Cell.Tile.MyTransform.localScale = new Vector3( moveDistanceRev, moveDistanceRev, moveDistanceRev );
			_portalOutSkin.Cell.Tile.MyTransform.localScale = new Vector3( moveDistance, moveDistance, moveDistance );
		}
	}
}
