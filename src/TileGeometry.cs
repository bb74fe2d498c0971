/*
 * Stores a tile side length set in the inspector, 0.2 by default.
 */
using UnityEngine;

public class TileGeometry : MonoBehaviour
{
    [SerializeField]
    private float _sideSize = 0.2f;

    public float SideSize
    {
        get { return _sideSize; }
    }
}
