/// <summary>
/// Five presets with Custom last at four; Ice at zero is the default.
/// </summary>
public enum MegaMeltMat
{
    Ice,
    Glass,
    Jelly,
    Plastic,
    Custom
}
