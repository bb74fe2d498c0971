/// <summary>
/// Old is pinned to zero as the default, RayCast is one and NearPoint two.
/// </summary>
public enum MegaDeformType
{
    Old = 0,
    RayCast,
    NearPoint,
}
