/// <summary>
/// Members are minus one to minus three, so zero, the default value, matches no name.
/// </summary>
public enum DialogInterface
{
    Positive = -1,
    Negative = -2,
    Neutral = -3
}
