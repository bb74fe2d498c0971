/// <summary>
/// V, S and H are numbered zero to two, so V is the default.
/// </summary>
public enum ScreenType
{
	V,
	S,
	H
}
