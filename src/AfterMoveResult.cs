/// <summary>
/// Two outcomes of a move, with None at zero as the default.
/// </summary>
public enum AfterMoveResult
{
    None,
    MoveToEmptyCell
}
