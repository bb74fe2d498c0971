/// <summary>
/// Four paint operations numbered zero to three, with Add as the default.
/// </summary>
public enum MegaPaintMode
{
    Add,
    Subtract,
    Set,
    Multiply,
}
