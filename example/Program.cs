using System;

// The host's part: loads the game's main scene and runs it (see README).
internal static class Program
{
	private static int Main(string[] args)
	{
		Console.WriteLine("example: the host loop comes with the start class");
		return 0;
	}
}
