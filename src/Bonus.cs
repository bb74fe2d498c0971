/// <summary>
/// Two values: None at zero is the default, and Special is one.
/// </summary>
public enum Bonus
{
    None,
    Special
}
