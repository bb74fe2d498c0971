/*
 * Base skin for a cell feature. Create spawns the portal-in or portal-out prefab under the cell
 * and links it back to the cell, and returns null for any other type.
 */
using UnityEngine;


public class CellSkin : MainGameplayTileSkin {
	public Cell Cell;

	public static CellSkin Create( Cell cell, CellType cellType ) {
		CellSkin instance;

		switch ( cellType ) {
			case CellType.PortalIn: {
				instance = Instantiate( cell.MyDesk.PortalInPrefab, cell.MyTransform, false );

				break;
			}

			case CellType.PortalOut: {
				instance = Instantiate( cell.MyDesk.PortalOutPrefab, cell.MyTransform, false );

				break;
			}

			default: {
				return null;
			}
		}

		instance.Cell = cell;
		return instance;
	}
	
	/// <summary>
	/// The portal-in skin overrides this to hide its tile from the matcher while teleporting.
	/// </summary>
	public virtual bool AllowMatchTileIfPresented { get { return true; } }

	public override void UpdateMoveDistance( float moveDistance ) {
		// to override
	}
}
