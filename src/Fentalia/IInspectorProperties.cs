namespace Fentalia
{
	/// <summary>
	/// Marks objects whose [InspectorProperty] properties are shown and stored as settings.
	/// </summary>
	public interface IInspectorProperties
	{
	}
}
