/// <summary>
/// None is zero, Linear one and Bez two.
/// </summary>
public enum MegaInterpMethod
{
    None,
    Linear,
    Bez
}
