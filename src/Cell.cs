/*
 * Board square that holds an optional tile and one cell feature: a trap, an energy slot, a portal
 * skin or a barrier. Assigning Type tears down the old feature's object and spawns the new one
 * from MyDesk's prefabs under MyTransform, so both must be set first. During a move, SetTile
 * records pending trap-catch and energy key-in or key-out events, UpdateMoveDistance passes move
 * progress to the feature and tile skins, and AfterMove fires the pending event and resets the
 * flags. Queries such as CanAcceptTile, IsEmpty and TileTypeForMatcher let the board and matcher
 * read the cell's state.
 */
using UnityEngine;

public class Cell : MonoBehaviour {
	private const float _pliersExplosionForce = 10f;

	[System.NonSerialized] public int Row;
	[System.NonSerialized] public int Col;
	[System.NonSerialized] public int Index;
	/// <summary>
	/// Sized in Awake to MoveDirection.Count entries, indexed by a direction's integer value.
	/// </summary>
	[System.NonSerialized] public int[] MdRow;
	[System.NonSerialized] public int[] MdCol;
	[System.NonSerialized] public int[] MdIndex;
	[System.NonSerialized] public Tile Tile;
	[System.NonSerialized] public GameObject Background;
	[System.NonSerialized] public Fentalia.SimpleElement SimpleElement;
	[System.NonSerialized] public Transform MyTransform;
	[System.NonSerialized] public TrapSkin Trap;
	[System.NonSerialized] public EnergySkin Energy;
	[System.NonSerialized] public DeskController MyDesk;
	private CellType _type;
	/// <summary>
	/// Pending events armed by SetTile and used up by AfterMove, which fires at most one of them
	/// per call: trap catch first, then key-in, then key-out.
	/// </summary>
	private bool _isNeedInvokeTrapCaughtEvent;
	private bool _isNeedInvokeEnergyKeyInEvent;
	private bool _isNeedInvokeEnergyKeyOutEvent;
	private CellSkin _skin;
	public CellType Type {
		get { return _type; }
 
		// Setting the current value does nothing, so an existing feature is not rebuilt.
		set {
			if ( _type == value ) {
				return;
			}

			// Teardown depends on the old type: trap and energy objects play their game-over
			// explosion, and any other type destroys the skin object if there is one.
			switch ( _type ) {
				case CellType.Trap: {
					Trap.GameOverExplode();
					Trap = null;

					break;
				}

				case CellType.Energy: {
					Energy.GameOverExplode();
					Energy = null;

					break;
				}

				default: {
					if ( _skin != null ) {
						Destroy( _skin.gameObject );
						_skin = null;
					}

					break;
				}
			}

			_type = value;

			// Barrier takes the default branch, where CellSkin.Create returns null, so _skin stays
			// null and a barrier has no object of its own.
			switch ( _type ) {
				case CellType.None: {
					// do nothing
					break;
				}

				case CellType.Trap: {
					Trap = Instantiate( MyDesk.TrapPrefab, MyTransform, false );

					break;
				}

				case CellType.Energy: {
					Energy = Instantiate( MyDesk.EnergyPrefab, MyTransform, false );

					break;
				}

				default: {
					_skin = CellSkin.Create( this, _type );

					break;
				}
			}
		}
	}

	public bool HasMatchableTile { get { return Tile != null && Tile.IsMatchable; } }
	/// <summary>
	/// Traps, energy slots and portals still accept tiles; only a barrier or an occupant blocks.
	/// </summary>
	public bool CanAcceptTile { get { var noTile = Tile == null; var isNotBarrier = !(Type == CellType.Barrier); return noTile && isNotBarrier; } }
	public bool DoesNotAcceptTileEver { get { return Type == CellType.Barrier; } }
	/// <summary>
	/// Stricter than CanAcceptTile: a trap cell or a cell with a portal skin is never empty, but an
	/// energy cell without a tile is, because energy uses the Energy field and not _skin.
	/// </summary>
	public bool IsEmpty { get { return Tile == null && Type != CellType.Trap && Type != CellType.Barrier && _skin == null; } }
	/// <summary>
	/// Setting false clears any feature, not only a barrier; a trap cell set to false becomes None.
	/// </summary>
	public bool IsBarrier { get { return _type == CellType.Barrier; } set { Type = value ? CellType.Barrier : CellType.None; } }
	public CellSkin Skin { get { return _skin; } }

	public TileType TileTypeForMatcher {
		get {
			// Types from Boulder upward never match; these are also the types a trap will not
			// catch.
			if ( Tile == null || Tile.Type >= TileType.Boulder ) {
				return TileType.None;
			}

			// There can be portal out and the tile of this cell, but it cannot be matched.
			if ( _skin != null && !_skin.AllowMatchTileIfPresented ) {
				return TileType.None;
			}

			return Tile.Type;
		}
	}
	
	public bool HasMoveableTile( MoveDirection md ) {
		if ( Tile == null ) {
			return false;
		}
		
		return Tile.IsMoveable( md );
	}
	
	/// <summary>
	/// Returns false for an empty cell, whereas !HasMoveableTile would return true.
	/// </summary>
	public bool HasStaticTile( MoveDirection md ) {
		return Tile != null && !Tile.IsMoveable( md );
	}
	
	/// <summary>
	/// A non-null tile arms pending events for the next AfterMove, while null fires the trap
	/// release at once or arms energy key-out. isReturningTiles cancels the visual will-flags, and
	/// remove stops key-out when the tile is being removed.
	/// </summary>
	public void SetTile( Tile tile, bool isReturningTiles = false, bool remove = false ) {
		if ( tile != null ) {
			tile.Cell = this;
			
			// Only a tile that has a skin and a catchable type arms the trap.
			if ( Type == CellType.Trap && tile.Skin != null && IsTrapCatchingTileType( tile.Type ) ) {
				SetWillCatch( true );
			}
			else if ( Type == CellType.Energy && tile.Border != null && tile.Border.Type == BorderType.O ) {
				_isNeedInvokeEnergyKeyInEvent = true;
				SetEnergyWillKeyIn( true, tile );
			}
		}
		else if ( Type == CellType.Trap && Tile != null && Tile.Skin != null && !isReturningTiles && IsTrapCatchingTileType( Tile.Type ) ) {
			Trap.InvokeReleasedEvent();
		}
		else if ( Type == CellType.Energy && Tile != null && Tile.Skin != null && !isReturningTiles && Tile.Border != null
		&& Tile.Border.Type == BorderType.O && !remove ) {
			_isNeedInvokeEnergyKeyOutEvent = true;
			SetEnergyWillKeyOut( true );
		}

		if ( isReturningTiles ) {
			SetEnergyWillKeyIn( false );
			SetEnergyWillKeyOut( false );
			SetWillCatch( false );
		}

		// Assigned last so that the checks above can tell the incoming tile from the outgoing one.
		Tile = tile;
	}
	
	/// <summary>
	/// Depends on enum order: every type declared before Boulder is catchable.
	/// </summary>
	public static bool IsTrapCatchingTileType( TileType tileType ) {
		return tileType < TileType.Boulder;
	}
	
	/// <summary>
	/// The Type guard lets AfterMove's unconditional reset run on non-trap cells without touching
	/// the null Trap.
	/// </summary>
	private void SetWillCatch( bool willCatch ) {
		_isNeedInvokeTrapCaughtEvent = willCatch;
		
		if ( Type == CellType.Trap ) {
			Trap.IsWillCatch = willCatch;
		}
	}
	
	/// <summary>
	/// With no tile argument it uses the current Tile's border; SetTile passes the incoming tile
	/// because Tile has not been updated yet.
	/// </summary>
	private void SetEnergyWillKeyIn( bool willKeyIn, Tile tile = null ) {
		if ( Energy != null ) {
			Energy.IsWillKeyIn = willKeyIn;
		}

		if ( tile == null ) {
			tile = Tile;
		}
		
		if ( tile != null && tile.Border != null ) {
			tile.Border.IsWillKeyIn = willKeyIn;
		}
	}

	private void SetEnergyWillKeyOut( bool willKeyOut ) {
		if ( Energy != null ) {
			Energy.IsWillKeyOut = willKeyOut;
		}
		
		if ( Tile != null && Tile.Border != null ) {
			Tile.Border.IsWillKeyOut = willKeyOut;
		}
	}
	
	/// <summary>
	/// A tile highlighted as part of a match cancels the pending catch.
	/// </summary>
	public void DontCatchMatchingTiles() {
		if ( Type == CellType.Trap && Tile != null && Tile.IsInMatchHighlighting ) {
			SetWillCatch( false );
		}
	}
	
	/// <summary>
	/// isSilent suppresses the trap and key-in sounds. The will-flags are reset after the branches,
	/// so the next move starts with nothing pending.
	/// </summary>
	public void AfterMove( bool isSilent = false ) {
		if ( _isNeedInvokeTrapCaughtEvent ) {
			_isNeedInvokeTrapCaughtEvent = false;

			if ( Tile != null && Tile.Skin != null ) {
				Tile.Skin.TileCaughtByTrap();
			}

			Trap.InvokeCaughtEvent( isSilent );
		}
		else if ( _isNeedInvokeEnergyKeyInEvent ) {
			_isNeedInvokeEnergyKeyInEvent = false;

			Energy.InvokeKeyIn( isSilent );
			
			if ( Tile != null && Tile.Border != null ) {
				Tile.Border.InvokeKeyIn();
			}
		}
		else if ( _isNeedInvokeEnergyKeyOutEvent ) {
			_isNeedInvokeEnergyKeyOutEvent = false;
			
			if ( Energy != null ) {
				Energy.InvokeKeyOut();
			}
			
			if ( Tile != null && Tile.Border != null ) {
				Tile.Border.InvokeKeyOut();
			}
		}
		
		SetWillCatch( false );
		SetEnergyWillKeyIn( false );
		SetEnergyWillKeyOut( false );
	}

	/// <summary>
	/// Only one feature gets the progress, checked in the order trap, energy, skin; the tile's skin
	/// gets it as well. The skins treat the value as a 0 to 1 fraction.
	/// </summary>
	public void UpdateMoveDistance( float moveDistance ) {
		if ( Trap != null ) {
			Trap.UpdateMoveDistance( moveDistance );
		}
		else if ( Energy != null ) {
			Energy.UpdateMoveDistance( moveDistance );
		}
		else if ( _skin != null ) {
			_skin.UpdateMoveDistance( moveDistance );
		}
		
		if ( Tile != null && Tile.Skin != null ) {
			Tile.Skin.UpdateMoveDistance( moveDistance );
		}
	}

	public void SetCellArtifactLocalPosition( Vector3 pos ) {
		if ( Type == CellType.Trap ) {
			Trap.transform.localPosition = pos;
		}
		else if ( Type == CellType.Energy ) {
			Energy.transform.localPosition = pos;
		}
		else if ( _skin != null ) {
			_skin.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Returns null for None and Barrier cells.
	/// </summary>
	public GameObject GetCellArtifactGameObject() {
		if ( Type == CellType.Trap ) {
			return Trap.gameObject;
		}
		else if ( Type == CellType.Energy ) {
			return Energy.gameObject;
		}
		else if ( _skin != null ) {
			return _skin.gameObject;
		}

		return null;
	}

	/// <summary>
	/// If c2 is empty, c1.SetTile(null) runs the trap-release and key-out path for c1's old tile
	/// before c2 receives it.
	/// </summary>
	public static void SwapTiles( Cell c1, Cell c2 ) {
		var tile = c1.Tile;
		c1.SetTile( c2.Tile );
		c2.SetTile( tile );
	}

	/// <summary>
	/// Caches transform, which the Type setter uses as the parent for spawned features.
	/// </summary>
	private void Awake() {
		MyTransform = transform;
		MdRow = new int[(int)MoveDirection.Count];
		MdCol = new int[(int)MoveDirection.Count];
		MdIndex = new int[(int)MoveDirection.Count];
	}
}
