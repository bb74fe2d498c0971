/*
 * A flag set of moves in which each bit is shifted by its MoveDirection value, so Up is two and
 * Left is sixteen.
 */
using System;

[Flags]
public enum MoveDirectionPolicy : uint
{
	None = 0,
	Up = 1u << (int)MoveDirection.Up,
	Right = 1u << (int)MoveDirection.Right,
	Down = 1u << (int)MoveDirection.Down,
	Left = 1u << (int)MoveDirection.Left,

	/// <summary>
	/// Clears only bit zero, so All also sets bits above the four directions.
	/// </summary>
	All = ~(1u << (int)MoveDirection.None)
}
