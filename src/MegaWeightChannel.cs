/// <summary>
/// Uses the same RGBA numbering as MegaChannel, zero to three, with None at four, so the default is
/// Red and not None.
/// </summary>
public enum MegaWeightChannel
{
    Red,
    Green,
    Blue,
    Alpha,
    None
}
