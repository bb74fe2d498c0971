/// <summary>
/// Hide at zero is the default, and Show is one.
/// </summary>
public enum PlatformVisibilityMode
{
	Hide,
	Show
}
