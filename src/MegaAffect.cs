/// <summary>
/// Single axes come first, then pairs, then all three; None is last at seven, so the default is X.
/// </summary>
public enum MegaAffect
{
    X,
    Y,
    Z,
    XY,
    XZ,
    YZ,
    XYZ,
    None,
}
