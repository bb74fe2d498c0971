/// <summary>
/// Four border kinds numbered zero to three, and Count, four, closes the range.
/// </summary>
public enum BorderType
{
    II,
    L,
    C,
    O,
    Count
}
