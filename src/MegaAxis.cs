/// <summary>
/// Axes zero to two, which match the component indices of Vector3.
/// </summary>
public enum MegaAxis
{
    X,
    Y,
    Z
}
