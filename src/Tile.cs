/*
 * Holds one game piece: its type, counters and links to its skin, cell and desk. Setting Type
 * raises TypeChanged only on a real change, and the skin listens to that to refresh its material.
 * Each explode method hands off to the skin when there is one; otherwise it destroys the
 * GameObject. IsMoveable combines the blocking rules for a given direction, and Clone copies the
 * state that Instantiate does not carry over.
 */
using System;
using Fentalia;
using UnityEngine;
using Random = UnityEngine.Random;

public class Tile : MonoBehaviour
{
    public Bonus Bonus;
    
    [NonSerialized] public Transform MyTransform;
    [NonSerialized] public MainGameplayTileSkin Skin;
    [NonSerialized] public PuzzleElement PuzzleElement;
    [NonSerialized] public TileBorder Border;
    [NonSerialized] public Cell Cell;

    [NonSerialized] public int IceCounter;
    [NonSerialized] public int AnnihilationCounter;
    [NonSerialized] public bool IsInMatchHighlighting;
    
    [NonSerialized] public DeskController MyDesk;
    
    private TileType _type;

    public event EventHandler TypeChanged;

    public TileType Type
    {
        get { return _type; }
        set
        {
            // Assigning the same type fires no event and so leaves the material as it is.
            if (_type == value)
                return;

            _type = value;
            EventTools.Notify(TypeChanged, this);
        }
    }

    public bool IsMatchable
    {
        // Depends on the enum order: only types strictly between None and BarrierStone can match.
        get { return TileType.None < _type && _type < TileType.BarrierStone; }
    }

    private void Awake()
    {
        MyTransform    = transform;
        Skin           = GetComponent<MainGameplayTileSkin>();
        PuzzleElement  = GetComponent<PuzzleElement>();
    }

    public void RegularExplode(bool isInFigure, bool isInMatch)
    {
        if (Skin != null)
        {
            Skin.RegularExplode(isInFigure, isInMatch);
            return;
        }

        Destroy(gameObject);
    }

    public void WasteExplode(MoveDirection moveDirection)
    {
        if (Skin != null)
        {
            Skin.WasteExplode(moveDirection);
            return;
        }

        Destroy(gameObject);
    }
    
    public void RenewExplode()
    {
        if (Skin != null)
        {
            Skin.RenewExplode();
            return;
        }

        Destroy(gameObject);
    }
    
    public void GameOverExplode()
    {
        if (Skin != null)
        {
            Skin.GameOverExplode();
            return;
        }

        Destroy(gameObject);
    }
    
    /// <summary>
    /// Uses Destroy, so the object is removed at the end of the frame.
    /// </summary>
    public void DestroyImmediate()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Any single condition blocks the move. A VerticalStone can't move Left or Right but can move
    /// Up, unless ice, its skin or a catching trap also blocks it. Cell must be set.
    /// </summary>
    public bool IsMoveable(MoveDirection md)
    {
        var isBarrierOrPhantomStone = Type == TileType.BarrierStone || Type == TileType.PhantomStone;
        var isStupidVerticalStone = (Type == TileType.VerticalStone || Type == TileType.VerticalSubStone) && (md == MoveDirection.Left || md == MoveDirection.Right);
        var isStupidHorizontalStone = (Type == TileType.HorizontalStone || Type == TileType.HorizontalSubStone) && (md == MoveDirection.Up || md == MoveDirection.Down);
        var isIceFrozen = 0 != IceCounter && GameScene.Instance.GameplaySettings.Ice_Freeze;
        var isSkinUnmoveable = Skin != null && !Skin.IsMoveable;
        var isTrapWithCatch = Cell.Type == CellType.Trap && Cell.IsTrapCatchingTileType(this.Type);
        
        return false == (isBarrierOrPhantomStone || isStupidVerticalStone || isStupidHorizontalStone || isIceFrozen || isSkinUnmoveable || isTrapWithCatch);
    }

    public Tile Clone()
    {
        // The flag stays set during Instantiate and is reset afterwards.
        PrefabChildren.DontCreateWhileCloning = true;

        var newTile = Instantiate(this, MyTransform.parent, false);
        newTile.gameObject.name           = gameObject.name;
        newTile.Bonus                     = Bonus;
        if (newTile.Skin != null)
            newTile.Skin.SetupCloneFrom(Skin);
        // _type is private and not serialized, so it starts at its default in the copy. Assigning
        // it here fires TypeChanged, which lets the clone's skin apply its material.
        newTile.Type                      = _type;
        newTile.IceCounter                = IceCounter;
        newTile.AnnihilationCounter       = AnnihilationCounter;
        newTile.IsInMatchHighlighting     = IsInMatchHighlighting;
        newTile.MyDesk                    = MyDesk;

        PrefabChildren.DontCreateWhileCloning = false;
        return newTile;
    }
}
