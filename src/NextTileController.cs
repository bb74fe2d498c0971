/*
 * Shows a preview of the next tile type. SetNextTileType stores the type and plays the
 * RotateNextTile animation. The mesh and material change only in UpdateMaterial, reached through
 * OnDidHalfRotation, so the swap happens midway through the turn.
 */
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;

public class NextTileController : MonoBehaviour
{
    [SerializeField]
    private Mesh _clean;
    [SerializeField]
    private Mesh _blind1;
    [SerializeField]
    private Mesh _blind2;
    [SerializeField]
    private Mesh _blind3;

    private Animator _animator;
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    private int _rotateNextTile;

    private TileType _nextTileType;

    public void SetNextTileType(TileType nextTileType)
    {
        _nextTileType = nextTileType;
        // Without an Animator, the type is stored but the visuals aren't refreshed here.
        if (_animator != null)
        {
            _animator.Play(_rotateNextTile);
        }
    }

    public void UpdateMaterial()
    {
        // With the clean-tiles setting, every type uses one mesh. Otherwise the first three types
        // each get their own mesh, and any other type keeps the current one. The material is
        // replaced for every type.
        if (SceneSingleton<GameScene>.Instance.SettingsController.IsCleanTiles)
        {
            _meshFilter.mesh = _clean;
        }
        else
        {
            switch (_nextTileType)
                {
                    case TileType.First:
                        _meshFilter.mesh = _blind1;
                        break;

                    case TileType.Second:
                        _meshFilter.mesh = _blind2;
                        break;

                    case TileType.Third:
                        _meshFilter.mesh = _blind3;
                        break;
                }
        }

        _meshRenderer.materials = new[] {SceneSingleton<GameScene>.Instance.ThemeController.MaterialFromTileType(_nextTileType)};
    }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _rotateNextTile = Animator.StringToHash("RotateNextTile");

        Transform child = transform.GetChild(0);
        _meshFilter = child.GetComponent<MeshFilter>();
        _meshRenderer = child.GetComponent<MeshRenderer>();

        // Refreshes straight away only if a type other than None was set before Awake.
        if (_nextTileType != TileType.None)
        {
            UpdateMaterial();
        }
    }

    [UsedImplicitly]
    private void OnDidHalfRotation()
    {
        UpdateMaterial();
    }
}
