public enum ColorWatcherMode
{
	Theme,
	Room,
	Desk
}
