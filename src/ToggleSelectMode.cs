/// <summary>
/// Toggle selection is shown by color, by visibility, or by inverted visibility.
/// </summary>
public enum ToggleSelectMode
{
	Color,
	Visibility,
	VisibilityInverted
}
