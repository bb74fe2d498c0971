/// <summary>
/// Three ascending levels numbered zero to two, then Undefined at three after them.
/// </summary>
public enum GraphicsQuality
{
    Normal,
    Good,
    Perfect,
    Undefined
}
