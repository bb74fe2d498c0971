/// <summary>
/// Loop, Clamp and PingPong take zero to two, the same numbering as MegaCacheRepeatMode.
/// </summary>
public enum MegaRepeatMode
{
    Loop,
    Clamp,
    PingPong,
}
