/// <summary>
/// Custom at zero is followed by four presets, ending with SoftLatex at four.
/// </summary>
public enum MegaRubberType
{
    Custom,
    SoftRubber,
    HardRubber,
    Jelly,
	SoftLatex
}
