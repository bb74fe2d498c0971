/// <summary>
/// Replace at zero is the default, and Additive is one.
/// </summary>
public enum MegaBlendAnimMode
{
    Replace,
    Additive
}
