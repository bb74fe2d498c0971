/// <summary>
/// Two volume shapes, with Box at zero as the default.
/// </summary>
public enum MegaVolumeType
{
    Box,
    Sphere
}
