/// <summary>
/// Two easing curves, with Linear at zero as the default.
/// </summary>
public enum MegaShapeEase
{
    Linear,
    Sine
}
