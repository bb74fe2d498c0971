/*
 * Shared base for portal skins; LinkPortals links a pair in both directions and does nothing if
 * either portal is null.
 */
using UnityEngine;


public class PortalSkin : CellSkin {
	public static void LinkPortals( PortalInSkin portalInSkin, PortalOutSkin portalOutSkin ) {
		if ( portalInSkin != null && portalOutSkin != null ) {
			portalInSkin.LinkToPortalOut( portalOutSkin );
			portalOutSkin.LinkToPortalIn( portalInSkin );
		}
	}
}
