/// <summary>
/// Four integration schemes numbered zero to three, with Euler as the default.
/// </summary>
public enum MegaIntegrator
{
    Euler,
    Verlet,
    VerletTimeCorrected,
    MidPoint
}
