/// <summary>
/// Normal aliases Color at zero, so both names compare equal, and Gradient is one.
/// </summary>
public enum ColorMode
{
	Color,
	Normal = Color,
	Gradient
}
