/*
 * Four command values, with Close as 0, the default for an unset Command.
 */
namespace Fentalia.RemoteProject
{
	public enum Command
	{
		Close,
		Sync,
		ActivateGameObject,
		EnableBehaviour
	}
}
