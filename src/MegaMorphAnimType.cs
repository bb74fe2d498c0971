/// <summary>
/// Two curve kinds, with Bezier at zero as the default.
/// </summary>
public enum MegaMorphAnimType
{
    Bezier,
    Hermite
}
