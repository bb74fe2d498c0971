/// <summary>
/// Four values with None at zero, so an unset field holds None.
/// </summary>
public enum ExplanationUI
{
    None,
    Intro,
    Obstacle,
    Tutorial
}
