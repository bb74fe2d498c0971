public enum ColorMode
{
	Color,
	Gradient
}
