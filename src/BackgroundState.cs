/// <summary>
/// Theme state numbers of the backgrounds, for ThemeController.RunStateTransition.
/// </summary>
public static class BackgroundState
{
	/// <summary>
	/// The room's look, the state the flash transitions run to.
	/// </summary>
	public const int Room = ThemeController.FlashStateNumber;
}
