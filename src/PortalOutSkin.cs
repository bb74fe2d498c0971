/*
 * Exit portal that stores the back-link to its entry portal.
 */
using UnityEngine;


public class PortalOutSkin : PortalSkin {
	private PortalInSkin _portalInSkin;
	
	public void LinkToPortalIn( PortalInSkin portalInSkin ) {
		_portalInSkin = portalInSkin;
	}
}
