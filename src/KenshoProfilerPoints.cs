/// <summary>
/// Eight uint-backed ids, numbered zero to seven in the order they are declared.
/// </summary>
public enum KenshoProfilerPoints : uint
{
    GameActive,
    FrameUpdating,
    DeskController,
    ShowingDesk,
    HidingDesk,
    MovingByTouch,
    MovingByAnimation,
    Exploding
}
