/// <summary>
/// Three behaviour choices, with Attract at zero as the default.
/// </summary>
public enum MegaAttractType
{
    Attract,
    Repulse,
    Rotate,
}
