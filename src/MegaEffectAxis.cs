/// <summary>
/// XY is a distinct value two, not the union of X and Y.
/// </summary>
public enum MegaEffectAxis
{
    X,
    Y,
    XY,
}
