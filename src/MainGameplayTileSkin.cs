/*
 * Renders one tile and turns it into a fractured explosion. Awake caches the Tile, subscribes to
 * its TypeChanged so the theme material follows the type, and finds the effects Animator and its
 * "Highlight" layer; OnDestroy undoes both subscriptions. HighlightIntensity drives the highlight
 * animation and a shader float, and lifecycle moments are forwarded to inspector UnityEvents. All
 * four explode methods go through PrepareExplosion, which swaps the whole mesh for the broken one
 * and adds a FracturedExplosion; the caller then picks that explosion's theme settings. Subclasses
 * override IsMoveable, AfterMove, UpdateMaterial and PrepareExplosion, and SetupCloneFrom copies
 * border and effect state onto a tile made by Tile.Clone.
 */
using System;
using System.Collections;
using Fentalia;
using Klak.Motion;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class MainGameplayTileSkin : MonoBehaviour
{
    [SerializeField]
    protected GameObject _group;
    
    [Space]
    [SerializeField]
    protected GameObject _unfractured;
    [SerializeField]
    protected GameObject _fractured;
    
    [Space]
    [SerializeField]
    protected GameObjectEffects _effects;

    [SerializeField]
    UnityEvent _didShow;
    [SerializeField]
    UnityEvent _willHide;
    [SerializeField]
    UnityEvent _willExplode;
    [SerializeField]
    UnityEvent _didCatchByTrap;
        
    [SerializeField]
    UnityEvent _onTutorialHighlight;
    [SerializeField]
    UnityEvent _offTutorialHighlight;

    [Space]
    [Header("Portal")]
    public UnityEvent PortalInStart;
    public UnityEvent PortalInEnd;
    public UnityEvent PortalInCancel;
    public UnityFloatEvent PortalInMove;
    public UnityEvent PortalOutStart;
    public UnityEvent PortalOutEnd;
    public UnityEvent PortalOutCancel;
    public UnityFloatEvent PortalOutMove;

    [NonSerialized]
    public Animator EffectsAnimator;

    /// <summary>
    /// SetupCloneFrom clears this flag. Tile.Clone calls it right after Instantiate, before Start
    /// runs, so a clone keeps the copied rotation instead of getting a new random one.
    /// </summary>
    private bool _rotateRandomlyAtStart = true;
    
    private Transform _groupTransform;
    protected Tile _tile;
    private bool _isHighlighting;
    private float _highlightIntensity;
    
    protected HighlightAnimatorData _highlightAnimatorData;
    protected GameObject _originPrefab;
    private Transform _myTransform;

    private bool _isTutorialHighlight;

    public float HighlightIntensity
    {
        get { return _highlightIntensity; }
        // The animator state changes only when the value crosses zero, and repeated nonzero values
        // just update the shader float. A transition needs EffectsAnimator and
        // _highlightAnimatorData, which InitAnimator sets only when _effects has an Animator.
        set
        {
            _highlightIntensity = value;
            if (MathTools.FuzzyIsZero(value))
            {
                if (_isHighlighting)
                {
                    _isHighlighting = false;
                    EffectsAnimator.Play(_highlightAnimatorData.Normal, _highlightAnimatorData.Layer);
                    _effects.SetFloat0(0, 0);
                }
            }
            else
            {
                if (!_isHighlighting)
                {
                    _isHighlighting = true;
                    EffectsAnimator.Play(_highlightAnimatorData.Highlighted, _highlightAnimatorData.Layer);
                }
                _effects.SetFloat0(0, value);
            }
        }
    }

    public bool IsTutorialHighlight
    {
        get { return _isTutorialHighlight; }
    }

    /// <summary>
    /// Holds the highlight layer index and the hashed state names, so Play does not hash the
    /// strings on every change.
    /// </summary>
    public class HighlightAnimatorData
    {
        public readonly int Layer;
        public readonly int Highlighted;
        public readonly int Normal;

        public HighlightAnimatorData(int layer)
        {
            Layer       = layer;
            Highlighted = Animator.StringToHash("Highlighted");
            Normal      = Animator.StringToHash("Normal");
        }
    }

    public GameObject Unfractured
    {
        get { return _unfractured; }
    }

    protected virtual void Awake()
    {
        _tile = GetComponent<Tile>();
        
        if (_tile != null)
            _tile.TypeChanged += TileOnTypeChanged;
        
        _myTransform = transform;

        if (_group != null)
            _groupTransform = _group.transform;

        InitAnimator();
        // SetupCloneFrom pairs this array by index with the original's array, so it relies on the
        // clone's hierarchy having the same order.
        _allEffects = GetComponentsInChildren<GameObjectEffects>();
    }

    protected virtual void Start()
    {
        if (_rotateRandomlyAtStart)
            RotateRandomly(_tile != null);
    }

    private void OnDestroy()
    {
        if (_tile != null)
            _tile.TypeChanged -= TileOnTypeChanged;
        
        UninitAnimator();
    }

    private void TileOnTypeChanged(object sender, EventArgs eventArgs)
    {
        UpdateTileType();
    }

    /// <summary>
    /// When the effect at index 0 is instantiated again, the current intensity is reapplied, so the
    /// new instance matches the highlight state.
    /// </summary>
    private void EffectsOnDidInstantiate(object sender, GameObjectEffects.EffectEventArgs effectEventArgs)
    {
        if (0 == effectEventArgs.EffectContext.Index)
            _effects.SetFloat0(0, _highlightIntensity);
    }

    /// <summary>
    /// Stones with a direction get a fixed angle: 180 for vertical and 270 for horizontal. Other
    /// tiles get a random quarter turn; for example, 0.6 gives 180 and anything below 0.25 gives 0.
    /// The type is checked only when a Tile exists, and the turn adds to the current local z
    /// rotation.
    /// </summary>
    private void RotateRandomly(bool checkTileType = false)
    {
        var randomValue = Random.Range(0f, 1f);

        var degree = 0f;
        if (checkTileType && _tile.Type == TileType.VerticalStone)
            degree = 180;
        else if (checkTileType && _tile.Type == TileType.HorizontalStone)
            degree = 270;
        else  if (randomValue >= 0.75f)
            degree = 270;
        else if (randomValue >= 0.5f)
            degree = 180;
        else if (randomValue >= 0.25f)
            degree = 90;

        _myTransform.Rotate(0, 0, degree);
    }

    private void InitAnimator()
    {
        // Without _effects, EffectsAnimator stays null and no highlight data is created.
        if (_effects == null)
            return;

        _effects.DidInstantiate += EffectsOnDidInstantiate;

        EffectsAnimator = _effects.GetComponent<Animator>();

        if (EffectsAnimator != null)
        {
            var layerIndex = EffectsAnimator.GetLayerIndex("Highlight");
            _highlightAnimatorData = new HighlightAnimatorData(layerIndex);
        }
    }

    private void UninitAnimator()
    {
        if (_effects == null)
            return;

        _effects.DidInstantiate -= EffectsOnDidInstantiate;
    }

    public void UpdateTileType()
    {
        UpdateMaterial();
    }
    
    /// <summary>
    /// Only the First, Second and Third types map to a theme material; any other type returns and
    /// leaves the renderers as they are. Only active MeshRenderers under _group are changed, and
    /// one material replaces every slot.
    /// </summary>
    protected virtual void UpdateMaterial()
    {
        if (_tile == null)
            return;

        var theme = GameScene.Instance.ThemeController;

        Material material;
        switch (_tile.Type)
        {
            case TileType.First:
                material = theme.Tile1Material;
                break;
            
            case TileType.Second:
                material = theme.Tile2Material;
                break;
            
            case TileType.Third:
                material = theme.Tile3Material;
                break;
            
            default:
                return;
        }

        SetMaterialsForMeshRenderers(_group.GetComponentsInChildren<MeshRenderer>(false), new[] { material });
    }

    public void SetTileBorder(TileBorder tileBorderPrefab, TileRotation rotation)
    {
        _tile.Border = TileBorder.New(tileBorderPrefab, _groupTransform, rotation);
    }

    /// <summary>
    /// Turns off the oscillators and Brownian motion, then tweens the group back to local zero
    /// position and rotation over 0.5 s. StartCurveAnimations turns the two oscillators back on but
    /// not BrownianMotion.
    /// </summary>
    public void StopCurveAnimations()
    {
        var po = _groupTransform.GetComponent<PositionOscillator>();
        if (po != null)
            po.enabled = false;
        var ro = _groupTransform.GetComponent<RotationOscillator>();
        if (ro != null)
            ro.enabled = false;
        var bm = _groupTransform.GetComponent<BrownianMotion>();
        if (bm != null)
            bm.enabled = false;

        var hashtable = iTween.Hash(
            "islocal", true,
            "time", 0.5f,
            "position", Vector3.zero);
        iTween.MoveTo(_groupTransform.gameObject, hashtable);

        hashtable = iTween.Hash(
            "islocal", true,
            "time", 0.5f,
            "rotation", Vector3.zero);
        iTween.RotateTo(_groupTransform.gameObject, hashtable);
    }

    public void StartCurveAnimations()
    {
        var po = _groupTransform.GetComponent<PositionOscillator>();
        if (po != null)
            po.enabled = true;
        var ro = _groupTransform.GetComponent<RotationOscillator>();
        if (ro != null)
            ro.enabled = true;
    }

    public static void SetMaterialsForMeshRenderers(MeshRenderer[] meshRenderers, Material[] materials)
    {
        for (int i = meshRenderers.Length; --i >= 0; )
            meshRenderers[i].materials = materials;
    }

    public virtual void RegularExplode(bool isInFigure, bool isInMatch)
    {
        HighlightIntensity = 0;

        CoroutineTools.StartChainedCoroutine(this, new IEnumerator[0]);

        var theme = GameScene.Instance.ThemeController;
        var fe    = PrepareExplosion();
        // A tile inside a figure uses the theme's Combo settings, and any other tile uses the
        // regular explosion settings.
        fe.Settings = isInFigure ? theme.SelectedTheme.Combo : 
                                   theme.SelectedTheme.ExplosionSettings;
    }

    public void WasteExplode(MoveDirection moveDirection)
    {
        var theme = GameScene.Instance.ThemeController;
        var fe    = PrepareExplosion();
        // The settings are indexed by the integer value of the move direction, so the theme array
        // needs an entry for each direction value that can occur.
        fe.Settings = theme.SelectedTheme.WasteTileSettings[(int) moveDirection];
    }
    
    public void RenewExplode()
    {
        DisableBrownianMotion();

        var theme = GameScene.Instance.ThemeController;
        var fe    = PrepareExplosion();

        fe.Settings = theme.SelectedTheme.RenewDesk;
    }

    public void GameOverExplode()
    {
        DisableBrownianMotion();

        var theme = GameScene.Instance.ThemeController;
        var fe    = PrepareExplosion();

        fe.Settings = theme.SelectedTheme.GameOver;
    }

    /// <summary>
    /// Affects only phantom stones and includes inactive children, so their drifting stops before
    /// the explosion.
    /// </summary>
    private void DisableBrownianMotion()
    {
        var isPhantomStone = _tile != null && _tile.Type == TileType.PhantomStone;
        if (isPhantomStone)
        {
            var brownianMotions = GetComponentsInChildren<BrownianMotion>(true);
            foreach (var bm in brownianMotions)
                bm.enabled = false;
        }
    }
    
    /// <summary>
    /// The order matters. The highlight is cleared and _willExplode fires before the mesh swap. The
    /// whole mesh is detached before Destroy, because Destroy waits until the end of the frame, and
    /// detaching removes it from the hierarchy at once so UpdateMaterial does not find it. The
    /// broken mesh is activated before UpdateMaterial so its renderers can get the material. The
    /// caller must set Settings on the returned component.
    /// </summary>
    protected virtual FracturedExplosion PrepareExplosion()
    {
        HighlightIntensity = 0;

        _willExplode.Invoke();

        if (_unfractured != null)
        {
            _unfractured.transform.SetParent(null, false);
            Destroy(_unfractured);
            _unfractured = null;
        }

        if (_fractured != null)
            _fractured.SetActive(true);

        UpdateMaterial();

        GameScene.Instance.SoundManager.PlaySound("TileBreaking");

        Extrude();

        // This uses SetParent's default of keeping the world position, so the extruded tile stays
        // where it is while leaving the desk hierarchy.
        _myTransform.SetParent(GameScene.Instance.ExplodedPiecesRoot);
        var fe = gameObject.AddComponent<FracturedExplosion>();
        // The added component is set to remove itself and this tile's GameObject when the
        // explosion is over.
        fe.AutoRemoveAfterDisappearing = true;
        fe.RemoveMyGameObjectToo = true;
        return fe;
    }

    private void Extrude()
    {
        var localPosition = transform.localPosition;
        localPosition.z -= GameScene.Instance.GameplaySettings.TileExtrusionBeforeExplosion;
        _myTransform.localPosition = localPosition;
    }

    public virtual bool IsMoveable
    {
        get { return true; }
    }

    public virtual AfterMoveResult AfterMove()
    {
        return AfterMoveResult.None;
    }

    /// <summary>
    /// Needs a Tile. The match highlight follows the move distance only while the tile is flagged
    /// for match highlighting, and the border is updated whenever one exists.
    /// </summary>
    public virtual void UpdateMoveDistance(float moveDistance)
    {
        if (_tile.IsInMatchHighlighting)
            HighlightIntensity = moveDistance;

        if (_tile.Border != null)
            _tile.Border.UpdateMoveDistance(moveDistance);
    }

    public void TileShown()
    {
        _didShow.Invoke();
    }

    public void TileWillHide()
    {
        _willHide.Invoke();
    }

    public void TileCaughtByTrap()
    {
        _didCatchByTrap.Invoke();
    }

    public void TurnOnTutorialHighlight()
    {
        _onTutorialHighlight.Invoke();
        _isTutorialHighlight = true;
    }

    public void TurnOffTutorialHighlight()
    {
        _offTutorialHighlight.Invoke();
        _isTutorialHighlight = false;
    }

    private GameObjectEffects[] _allEffects;

    /// <summary>
    /// The clone's border is found by the original border's sibling index under the group, which
    /// TileBorder.New uses as the parent. Effects are copied pairwise by array index.
    /// </summary>
    public virtual void SetupCloneFrom(MainGameplayTileSkin other)
    {
        _rotateRandomlyAtStart = false;

        if (other._tile.Border != null)
        {
            _tile.Border  = _groupTransform.GetChild(other._tile.Border.transform.GetSiblingIndex()).GetComponent<TileBorder>();
            _tile.Border.SetupCloneFrom(other._tile.Border);
        }

        if (_allEffects != null)
        {
            for (int i = 0; i < _allEffects.Length; i++)
                _allEffects[i].SetupCloneFrom(other._allEffects[i]);
        }
    }
}
