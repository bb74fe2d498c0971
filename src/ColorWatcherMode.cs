/// <summary>
/// Game is an alias of Theme at zero, Room is one and Desk is two.
/// </summary>
public enum ColorWatcherMode
{
	Theme,
	Game = Theme,
	Room,
	Desk
}
