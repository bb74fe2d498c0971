/// <summary>
/// Store platform of the build; stored by name, Steam when none is stored.
/// </summary>
public enum MyRuntimePlatform
{
	Steam
}
