/*
 * Drives the skin of a special key tile. MakeTileSpecial marks the tile as special, sets its ice
 * and annihilation counters, optionally adds a border, and then keeps only the tile and key
 * objects for the current key part number, destroying all the others. If the tile explodes as part
 * of a match, the kept key is moved into a new wrapper under the exploded-pieces root, its
 * colliders are turned on, and an ObjectToUiThrower throws it. UpdateMaterial and SetupCloneFrom
 * both index the part arrays by _usedPartIndex, so it must be set first, by SetupKey or by copying
 * from another skin.
 */
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;

public class KeySkin : MainGameplayTileSkin
{
    #region Serailized Fields

    [SerializeField] private GameObject _specialParticles;
    /// <summary>
    /// Parallel arrays: the tile part and key part at the same index belong to one key part number,
    /// so both must have the same length.
    /// </summary>
    [SerializeField] private GameObject[] _tileParts;
    [SerializeField] private GameObject[] _keyParts;

    #endregion

    #region Cache variables

    private Transform _key;
    private GameObject _specialParticlesObject;
    /// <summary>
    /// Stays -1 until SetupKey reads it from the current level or SetupCloneFrom copies it.
    /// </summary>
    private int _usedPartIndex = -1;

    #endregion

    /// <summary>
    /// The prefab is stored so that the thrown key and any clones can refer back to it. SetupKey
    /// runs last, after the counters and border are set.
    /// </summary>
    public void MakeTileSpecial(GameObject originPrefab, TileBorder tileBorderPrefab, TileRotation rotation)
    {
        _originPrefab = originPrefab;
        
        _tile.Bonus = Bonus.Special;
        _tile.IceCounter = GameScene.Instance.GameplaySettings.Ice_InitialCounter;
        _tile.AnnihilationCounter = GameScene.Instance.GameplaySettings.AnnihilationCounter;

        if (tileBorderPrefab != null)
        {
            SetTileBorder(tileBorderPrefab, rotation);
        }

        SetupKey();
    }

    #region Key setup

    private void SetupKey()
    {
        // This is the only part index that survives. Every other tile part and key part object is
        // destroyed.
        _usedPartIndex = GameScene.Instance.LevelController.CurrentLevel.GetCurrentKeyPartNumber();

        // Worked example with 4 parts and index 1: the first loop destroys parts 3 and 2, then
        // stops with i equal to 1. The kept part is activated, and the second loop goes on from
        // there and destroys part 0.
        var i = _tileParts.Length;
        while (--i > _usedPartIndex)
        {
            Destroy(_tileParts[i]);
            Destroy(_keyParts[i]);
        }

        _tileParts[_usedPartIndex].SetActive(true);
        var key = _keyParts[_usedPartIndex];
        key.SetActive(true);
        _key = key.transform;

        while (--i >= 0)
        {
            Destroy(_tileParts[i]);
            Destroy(_keyParts[i]);
        }
    }

    #endregion

    #region Key special particles

    private void CreateSpecialParticles()
    {
        _specialParticlesObject = Instantiate(_specialParticles);
        _specialParticlesObject.transform.SetParent(_effects.transform, false);
    }

    private void DestroySpecialParticlesIfNeeded()
    {
        if (_specialParticlesObject != null)
        {
            Destroy(_specialParticlesObject);
        }
    }
    #endregion

    #region Exploding logic

    /// <summary>
    /// The key is collected only on a match. It is moved out of this skin into its own wrapper
    /// before the base explosion runs.
    /// </summary>
    public override void RegularExplode(bool isInFigure, bool isInMatch)
    {
        if (isInMatch)
        {
            CollectKey(_key, GameScene.Instance.LevelController.CurrentLevel.GetLastCollectedKeyPartInfo());
        }

        base.RegularExplode(isInFigure, isInMatch);
    }

    protected override FracturedExplosion PrepareExplosion()
    {
        DestroySpecialParticlesIfNeeded();

        // Fills the shared temporary list GameScene.Instance.Temp.ColliderList with the colliders
        // of the fractured model, including inactive ones, and enables each of them. CollectKey
        // reuses the same list.
        _fractured.GetComponentsInChildren(true, GameScene.Instance.Temp.ColliderList);
        var i = GameScene.Instance.Temp.ColliderList.Count;
        while (--i >= 0)
        {
            GameScene.Instance.Temp.ColliderList[i].enabled = true;
        }

        return base.PrepareExplosion();
    }

    #endregion

    #region Key

    private void CollectKey(Transform key, Level.KeyPartInfo keyPartInfo)
    {
        // The wrapper is parented without keeping world position and then placed at the key's
        // world position. SetParent with one argument keeps the key's world pose, so the key stays
        // where it was inside the wrapper.
        var wrapper = new GameObject("Key Wrapper");
        wrapper.transform.SetParent(GameScene.Instance.ExplodedPiecesRoot, false);
        wrapper.transform.position = key.transform.position;
        key.SetParent(wrapper.transform);
        key.GetComponentsInChildren(true, GameScene.Instance.Temp.ColliderList);

        var i = GameScene.Instance.Temp.ColliderList.Count;
        while (--i >= 0)
        {
            GameScene.Instance.Temp.ColliderList[i].enabled = true;
        }

        var thrower = wrapper.AddComponent<ObjectToUiThrower>();
        thrower.Throw(_originPrefab, keyPartInfo);
    }

    /// <summary>
    /// Makes a display copy of the key. Every tile part is hidden and every key part is shown, so
    /// the whole key appears.
    /// </summary>
    public static KeySkin NewKey(GameObject originPrefab, Transform parent, int enabledPartsCount = int.MaxValue)
    {
        var gameObject = Instantiate(originPrefab, parent, false);
        var skin = gameObject.GetComponent<KeySkin>();
        
        skin._tile.Bonus = Bonus.Special;
        
        var i = skin._tileParts.Length;
        while (--i >= 0)
        {
            skin._tileParts[i].SetActive(false);
            skin._keyParts[i].SetActive(true);
        }
        
        return skin;
    }

    /// <summary>
    /// Clones the key under the same parent with the same local pose and throws the clone, using
    /// the expected key part info. The original key stays on the tile.
    /// </summary>
    public void ThrowKeyCopyForTest()
    {
        var copy = Instantiate(_key, _key.parent, false);
        copy.transform.localPosition = _key.localPosition;
        copy.transform.localRotation = _key.localRotation;
        copy.transform.localScale = _key.localScale;

        CollectKey(copy, GameScene.Instance.LevelController.CurrentLevel.GetExpectedKeyPartInfo());
    }

    #endregion

    protected override void UpdateMaterial()
    {
        Material material = null;
        // Only the three tile types have a material here. Any other type returns and leaves the
        // materials unchanged.
        switch (_tile.Type)
        {
            case TileType.First:
                material = GameScene.Instance.ThemeController.Tile1Material;
                break;

            case TileType.Second:
                material = GameScene.Instance.ThemeController.Tile2Material;
                break;

            case TileType.Third:
                material = GameScene.Instance.ThemeController.Tile3Material;
                break;

            default:
                return;
        }

        // Only the mesh renderers under the kept tile part receive the material, inactive ones
        // included.
        SetMaterialsForMeshRenderers(
            _tileParts[_usedPartIndex].GetComponentsInChildren<MeshRenderer>(true), 
            new[]{material});
    }

    public override void SetupCloneFrom(MainGameplayTileSkin other)
    {
        base.SetupCloneFrom(other);

        // The cast throws if other is not a KeySkin. _key is then pointed at this instance's own
        // key part at the copied index, not at the other skin's key.
        var skin = (KeySkin)other;
        _originPrefab = skin._originPrefab;
        _usedPartIndex = skin._usedPartIndex;
        _key = _keyParts[_usedPartIndex].transform;
    }
}
