/// <summary>
/// Two directions, with Forward pinned to zero so it is the default value.
/// </summary>
public enum AnimationDirection
{
    Forward = 0,
    Backward
}
