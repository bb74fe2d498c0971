/// <summary>
/// Channels in RGBA order, zero to three, which match the component indices of Color.
/// </summary>
public enum MegaChannel
{
	Red,
	Green,
	Blue,
	Alpha
}
